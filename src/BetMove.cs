/*
 * Serializable move that records how much a player stakes in the betting phase.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class BetMove : Move {

	[JsonProperty]
	public int amount;

	[JsonConstructor]
	protected BetMove() {}
	
	public BetMove(int playerId) : base(playerId) {
		this.type = MoveType.Bet;
	}

}
