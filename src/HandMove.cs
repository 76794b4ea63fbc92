/*
 * Base for moves that act on one hand of a player. It adds the hand id to the serialized Move
 * fields, and subclasses set type.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public abstract class HandMove : Move
{
    [JsonProperty] public int handId;

    [JsonConstructor]
    protected HandMove() { }
    public HandMove( int playerId, int handId ) : base( playerId )
    {
        this.handId = handId;
    }
}
