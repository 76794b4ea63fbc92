/*
 * Serializable dealer move that carries the opening cards of a round, dealt in two passes over the
 * seats, with every card face up except one.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[JsonObject(MemberSerialization.OptIn)]
public class DealMove : Move {

  [JsonProperty]
  public Card[] cards;

  [JsonProperty]
  public bool insuranceAvailable;

  [JsonProperty]
  public HandResult[] handResults;

  [JsonConstructor]
  private DealMove() {}

  public DealMove(int playerCount, Deck deck) : base(DealerPlayerId) {
    type = MoveType.Deal;
    // Cards sit in two passes of playerCount, so index playerCount is the first seat's second card
    // and is hidden: with 3 seats, indexes 3 to 5 are second cards and index 3 is face down.
    this.cards = new Card[2 * playerCount];
    for(int i=0;i<cards.Length;i++) {
      cards[i] = deck.DealCard();
      cards[i].state = CardState.FaceUp;
    }
    this.cards[playerCount].state = CardState.FaceDown;
  }
  /// <summary>
  /// Seats whose deck is null are skipped; the middle card of the list is hidden, which is the
  /// first seat's second card when every seat has a deck.
  /// </summary>
  public DealMove(int playerCount, Func<int,Deck> deckForPlayerId) {
    type = MoveType.Deal;
    List<Card> cardList = new List<Card>();
    for (int c = 0; c < 2; c++) {
      for (int i = 0; i < playerCount; i ++) {
        Deck deck = deckForPlayerId(i);
        if (deck != null) {
          Card card = deck.DealCard();
          card.state = CardState.FaceUp;
          cardList.Add(card);
        }
      }
    }
    int idx = cardList.Count / 2;
    cardList[idx].state = CardState.FaceDown;
    this.cards = cardList.ToArray();
  }
}
