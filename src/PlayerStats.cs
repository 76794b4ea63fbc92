using Newtonsoft.Json;

// Running totals for one player over a game, reported to analytics when it ends.
[JsonObject(MemberSerialization.OptIn)]
public class PlayerStats
{
    [JsonProperty] public int blackjacksTotal;
    [JsonProperty] public int handsWonTotal;
    [JsonProperty] public int biggestHandWin;
    [JsonProperty] public int handsPlayedTotal;
}
