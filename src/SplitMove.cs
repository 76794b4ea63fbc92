/*
 * Records splitting one hand. It carries the card in the old hand, the card in the new hand and
 * the resulting hand results. The constructor sets only the ids and the type.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class SplitMove : HandMove
{
    [JsonProperty] public Card oldHandCard;
    [JsonProperty] public Card newHandCard;
    [JsonProperty] public HandResult[] handResults;

    [JsonConstructor]
    private SplitMove() { }
    public SplitMove( int playerId, int handId ) : base( playerId, handId )
    {
        type = MoveType.Split;
    }
}
