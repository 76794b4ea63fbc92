/*
 * Describes a buyin: id, name, prices keyed by currency code, multiplier, game mode and location.
 * It is built either from local arguments or from a PlayFab catalog item, whose custom data JSON
 * is read into BuyinData. Prices are read through the "SC" key, so costString and
 * softCurrencyPrice need that key.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ecometric definition of a buyin
/// Can be created with local data or from PlayFab.GetCatlog data
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BuyinDefinition
{
	[JsonConstructor]
	private BuyinDefinition() {}

	/// <summary>
	/// Local buyins carry a single "SC" price and by default cost zero in the "Practice" location
	/// with multiplier 1.
	/// </summary>
	public BuyinDefinition(string id = "", string name = "", string location = "Practice", uint cost = 0, float buyinMultiplier = 1.0f)
	{
		this.id = id;
		this.name = name;
		this.cost = new Dictionary<string, uint>() { { "SC", cost } };
		this.location = location;
		this.multiplier = buyinMultiplier;
	}

	public BuyinDefinition(CatalogItem catalogItem)
	{
		this.id = catalogItem.ItemId;
		this.name = catalogItem.DisplayName;
		this.cost = catalogItem.VirtualCurrencyPrices;

		// With no custom data the multiplier falls back to 1, while prizes stay 0 and game mode
		// and location stay null.
		if(string.IsNullOrEmpty(catalogItem.CustomData))
		{
			Debug.LogErrorFormat("Buyin '{0}' missing custom buyin data", catalogItem.ItemId);
			multiplier = 1;

			return;
		}

		var buyinData = JsonConvert.DeserializeObject<BuyinData>(catalogItem.CustomData);

		this.multiplier = buyinData.multiplier;
		this.maxPrize = buyinData.maxPrize;
		this.minPrize = buyinData.minPrize;
		this.gameMode = buyinData.gameMode;
		this.location = buyinData.location;
	}

	[JsonProperty]
	public string id;

	[JsonProperty]
	public Dictionary<string, uint> cost;

	[JsonProperty]
	public string name;

	[JsonProperty]
	public float multiplier;

	[JsonProperty]
	public string image;

	[JsonProperty]
	public string gameMode;

	[JsonProperty]
	public string location;

	/// <summary>
	/// "C0" is the currency format with no decimals in the current culture.
	/// </summary>
	public string costString { get { return cost["SC"].ToString("C0"); } }

    /// <summary>
    /// Without JsonProperty under opt-in serialization, the prize fields are neither written nor
    /// read by Json.NET.
    /// </summary>
    public int maxPrize;

    public int minPrize;

	public VirtualCurrencyPrice softCurrencyPrice
	{
		get
		{
			return VirtualCurrencyPrice.GetSoftCurrency((int)cost["SC"]);
		}
	}
}
