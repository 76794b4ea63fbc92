/*
 * Serializable result of closing the insurance phase: removed cards, eliminated players, per-hand
 * results, and whether the round or game ended.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class EndInsuranceMove : Move {

  [JsonProperty]
  public bool isRoundOver;

  [JsonProperty]
	public Card[] removedCards;

  [JsonProperty]
	public int[] eliminatedPlayerIds;

  [JsonProperty]
  public HandResult[] handResults;

  [JsonProperty]
  public bool isGameOver;

	public EndInsuranceMove(int playerId) : base(playerId){
		type = MoveType.EndInsurance;
	}
}
