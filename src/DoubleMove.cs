/*
 * Serializable double-down move: a hit on one hand, tagged Double, that also carries the bet
 * amount.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class DoubleMove : HitMove {

  [JsonProperty]
  public int betAmount;

  [JsonConstructor]
  protected DoubleMove() {}

  public DoubleMove(int playerId, int handId) : base(playerId, handId) {
    type = MoveType.Double;
  }
}
