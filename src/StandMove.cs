/*
 * Records a stand on one hand, adding nothing beyond the hand id and the Stand type.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject( MemberSerialization.OptIn )]
public class StandMove : HandMove
{
    [JsonConstructor]
    private StandMove() { }
    public StandMove( int playerId, int handId ) : base( playerId, handId )
    {
        type = MoveType.Stand;
    }
}
