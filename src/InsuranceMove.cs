/*
 * Records an insurance move. The constructor does not set amount, so it starts at zero.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject( MemberSerialization.OptIn )]
public class InsuranceMove : Move
{
    [JsonProperty] public int amount;

    [JsonConstructor]
    protected InsuranceMove() { }
    public InsuranceMove( int playerId ) : base( playerId )
    {
        type = MoveType.Insurance;
    }
}
