/*
 * Holds the catalog item that a reward-collect call returns, read from JSON.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class CollectFacebookRewardResult {
	[JsonProperty]
	public PlayFab.ClientModels.CatalogItem reward;
}
