using Newtonsoft.Json;

// The "aiConfig" title data: each computer player picks one profile of each kind.
[JsonObject(MemberSerialization.OptIn)]
public class AIConfiguration
{
    [JsonProperty]
    public PlayProfile[] play;

    [JsonProperty]
    public DelayProfile[] delay;

    [JsonProperty]
    public BetProfile[] bet;
}
