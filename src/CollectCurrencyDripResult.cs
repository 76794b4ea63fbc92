/*
 * Two JSON result shapes for collecting a currency drip. Each carries an error string, one item
 * instance and a map of currency balances, and reports failure through IsError.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

[JsonObject(MemberSerialization.OptIn)]
public class CollectCurrencyDripResult {
	[JsonProperty]
	public string error;

	[JsonProperty]
	public ItemInstance NewCurrencyDrip;

	[JsonProperty]
	public Dictionary<string, uint> VirtualCurrencies;

	/// <summary>
	/// Failure depends only on error being non-null; the item and the balances are not consulted.
	/// </summary>
	public bool IsError { get { return error != null; } }
}

[JsonObject(MemberSerialization.OptIn)]
public class CollectCurrencyDripCVAResult {
	[JsonProperty]
	public string error;

	[JsonProperty]
	public ItemInstance UpdatedCurrencyDrip;

	[JsonProperty]
	public Dictionary<string, uint> VirtualCurrencies;

	public bool IsError { get { return error != null; } }
}
