/*
 * Carries the end-of-round outcome as a Move serialized by Json.NET in opt-in mode: removed cards,
 * hand results, eliminated player ids, and flags for game over, elimination round, shuffle, and
 * dealer bust or blackjack.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class EndRoundMove : Move
{
    [JsonProperty] public Card[] removedCards;
    [JsonProperty] public HandResult[] handResults;
    [JsonProperty] public int[] eliminatedPlayerIds;
    [JsonProperty] public bool isGameOver;
    [JsonProperty] public bool isEliminationRound;
    [JsonProperty] public bool shuffle;
    [JsonProperty] public bool didDealerBust;
    [JsonProperty] public bool didDealerBlackjack;

    [JsonConstructor]
    private EndRoundMove() { }
    public EndRoundMove( int playerId ) : base( playerId )
    {
        type = MoveType.EndRound;
    }
}
