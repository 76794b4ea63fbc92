/*
 * Serializable outcome of one hand, with per-type flags and an extension that filters results by
 * player.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[JsonObject(MemberSerialization.OptIn)]
public class HandResult {

	[JsonProperty]
	public int playerId;
	
	[JsonProperty]
	public int handId;
	
	[JsonProperty]
	public int amount;
	
	[JsonProperty]
	public int bankroll;

	[JsonProperty]
	public HandResultType type;

	[JsonProperty]
	public bool isDouble;

	[JsonProperty]
	public Card cardToFlip; //only used in insurance
	
  [JsonProperty]
  public int finalHandCount;
  public HandResult() {}

	/// <summary>
	/// Each flag compares type with a different HandResultType, so at most one flag is true for a
	/// result.
	/// </summary>
	public bool isWin {
		get {
			return type == HandResultType.Win;
		}
	}
	
	public bool isPush {
		get {
			return type == HandResultType.Push;
		}
	}
	
	public bool isBlackjack {
		get {
			return type == HandResultType.Blackjack;
		}
	}
	
	public bool isLoss {
		get {
			return type == HandResultType.Loss;
		}
	}
	
	public bool isBust {
		get {
			return type == HandResultType.Bust;
		}
	}

	public bool isInsurance {
		get {
			return type == HandResultType.Insurance;
		}
	}

	public bool isEvenMoney {
		get {
			return type == HandResultType.EvenMoney;
		}
	}
}
public static class HandResultExtensions {
	/// <summary>
	/// Keeps the input order, returns an empty array when nothing matches, and throws if an element
	/// is null.
	/// </summary>
	public static HandResult[] ResultsForPlayerId(this HandResult[] results, int playerId) {
		List<HandResult> handResults = new List<HandResult>();
		for(int i=0;i<results.Length;i++) {
			if (results[i].playerId == playerId) {
				handResults.Add(results[i]);
			}
		}
		return handResults.ToArray();
	}
}
