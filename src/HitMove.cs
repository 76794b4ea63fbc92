/*
 * Records a hit on one hand. The constructor fills only the ids and type, so card and handResult
 * are assigned afterwards.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class HitMove : HandMove
{
    [JsonProperty] public Card card;
    [JsonProperty] public HandResult handResult;

    [JsonConstructor]
    protected HitMove() { }
    public HitMove( int playerId, int handId ) : base( playerId, handId )
    {
        type = MoveType.Hit;
    }

}
