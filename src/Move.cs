/*
 * Base record for game moves. Json.NET serializes only its [JsonProperty] members, and ToString
 * returns that JSON.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class Move
{
    /// <summary>
    /// Player.isDealer compares playerId against this value.
    /// </summary>
    public const int DealerPlayerId = 0;

    [JsonProperty] public int playerId;
    [JsonProperty] public MoveType type;
    [JsonProperty] public float delay;
    [JsonProperty] public bool isDefaultMove;

    [JsonConstructor]
    protected Move() { }
    public Move( int playerId )
    {
        this.playerId = playerId;
    }
    public override string ToString()
    {
        return JsonConvert.SerializeObject( this );
    }
}
