/*
 * Shape of a catalog item's custom data JSON; BuyinDefinition's catalog constructor copies every
 * field except image.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class BuyinData
{
    [JsonProperty]
    public float multiplier;

    [JsonProperty]
    public int maxPrize;

    [JsonProperty]
    public int minPrize;

    [JsonProperty]
    public string gameMode;

    [JsonProperty]
    public string image;

    [JsonProperty]
    public string location;
}
