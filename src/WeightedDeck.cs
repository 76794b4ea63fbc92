/*
 * An endless deck that makes a new card for each deal. The rank is drawn from per-rank weights,
 * and each of the four suits is equally likely. Because cards are drawn with replacement, Count
 * reports Int32.MaxValue.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn, MemberSerialization = MemberSerialization.OptIn)]
public class WeightedDeck : Deck {

  [JsonProperty]
  int totalWeight = 0;

  /// <summary>
  /// weights[i] is the relative chance of rank i + 1.
  /// </summary>
  [JsonProperty]
  int[] weights;

  public WeightedDeck(int[] weights) {
    Debug.LogFormat("New weighted deck created with weights: {0}", weights.ToJson());
    for (int i = 0; i < weights.Length; i++) {
      totalWeight += weights[i];
    }
    this.weights = weights;
  }


  /// <summary>
  /// Draws from 0 to totalWeight minus 1 and subtracts each weight in turn. With weights [1, 3], a
  /// draw of 0 gives rank 1 and a draw of 2 gives 2 - 1 = 1, then 1 - 3 = -2, so rank 2. If no draw
  /// goes negative, as when all weights are zero, it returns the highest rank.
  /// </summary>
  private int GetRank() {
    var randRank = UnityEngine.Random.Range(0, totalWeight);
    for (var i = 0; i < weights.Length; i++) {
      randRank -= weights[i];
      if (randRank < 0) { return i + 1; }
    }

    return weights.Length;
  }

  private CardSuit GetSuit() {
    return (CardSuit)UnityEngine.Random.Range(0, 4);
  }

public override Card DealCard() {
    var cardRank = GetRank();
    var cardSuit = GetSuit();

    // A new Card gets a fresh id, so repeated ranks and suits are still different cards by id.
    var card = new Card(cardRank, cardSuit);
    Debug.LogFormat("WeightedDeck: dealt card: {0}", card.ToJson());
    return card;
  }

  public override int Count {
    get {
      return Int32.MaxValue;
    }
  }
}
