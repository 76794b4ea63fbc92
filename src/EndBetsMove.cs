/*
 * Serializable marker move that closes the betting phase and carries no data.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class EndBetsMove : Move {

	public EndBetsMove() {
		type = MoveType.EndBets;
	}

}
