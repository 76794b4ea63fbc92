/*
 * Records one card being turned over for a hand. The constructor leaves isBlackjack false until it
 * is assigned.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class FlipCardMove : HandMove
{
    [JsonProperty] public bool isBlackjack;
    [JsonProperty] public Card card;

    [JsonConstructor]
    protected FlipCardMove() { }
    public FlipCardMove( int playerId, int handId, Card card ) : base( playerId, handId )
    {
        type = MoveType.FlipCard;
        this.card = card;
    }
}
