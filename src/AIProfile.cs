using Newtonsoft.Json;

// Base of the title-data profiles: an id and its weight in the random pick.
[JsonObject(MemberSerialization.OptIn)]
public class AIProfile
{
    [JsonProperty]
    public string id;

    [JsonProperty]
    public int weight;
}
