/*
 * Holds the buy-in item instances that a cancel call returns, read from JSON.
 */
using PlayFab.ClientModels;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class CancelBuyinsResult
{
    [JsonProperty]
    public ItemInstance[] cancelledBuyins;
}
