/*
 * A finite deck on a CardCollection that deals from the end. When empty, or when asked for an
 * index past the end, it appends a fresh 52-card deck and reshuffles.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn, MemberSerialization = MemberSerialization.OptIn)]
public class DeckCollection : Deck {

  [JsonProperty]
  public CardCollection cards = new CardCollection();

  public DeckCollection(int deckCount) {
    RefillDeck(deckCount);
  }

  /// <summary>
  /// Reversed because dealing takes the last card, so the first code in the string is dealt first.
  /// </summary>
  public DeckCollection(string cardString) {
    cards.AddPlayingCardsFromString(cardString, CardState.FaceDown);
    cards.Reverse();
  }

  /// <summary>
  /// Adds deckCount times 52 cards in order, Clubs to Spades and Ace to King, without shuffling.
  /// The debugForceSplit setting makes every card a 4.
  /// </summary>
  void RefillDeck(int deckCount) {
    var suits = new [] {CardSuit.Clubs, CardSuit.Diamonds, CardSuit.Hearts, CardSuit.Spades};
    for (int i = 0; i < deckCount; i++) {
      foreach(var suit in suits) {
        for (int r = 1; r <= 13; r++) {
          if (ApplicationSettings.settings.debugForceSplit) {
            cards.Add(new Card(4, suit)); // debugging generate all 4s to test deck dealing & splits
          } else {
            cards.Add(new Card(r, suit));
          }
        }
      }
    }
  }

  public override Card DealCard() {
    if (cards.Count == 0) {
      RefillDeck(1);
      Shuffle();
    }

    return DealCardAtIndex(Count-1);
  }

  /// <summary>
  /// Refills until the index exists. With 3 cards left and index 60, two refills give 55 and then
  /// 107 cards. Each refill also reshuffles the cards that were left.
  /// </summary>
  public Card DealCardAtIndex(int index) {
    while(cards.Count <= index) {
      RefillDeck(1);
      Shuffle();
    }

    var card = cards[index];
    cards.RemoveAt(index);
    return card;        
  }

  public override int Count {
    get {
      return cards.Count;
    }
  }

  public override void Shuffle() {
    cards.Shuffle();
  }
}
