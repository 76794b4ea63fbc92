/*
 * JSON model of rewards, with conversion from currency maps. The dictionary overload copies the
 * SC, XP, HC and LV entries into fields. The CatalogItem overload picks that dictionary from the
 * item's bundle or its container.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

[JsonObject(MemberSerialization.OptIn)]
public class Rewards
{
	[JsonProperty]
	public string league;

	[JsonProperty]
	public string buyin;

	[JsonProperty]
	public uint XP;

	[JsonProperty]
	public uint LV;

	[JsonProperty]
	public uint SC;

	[JsonProperty]
	public uint HC;

	/// <summary>
	/// Has no JsonProperty, so OptIn serialization skips it, and Parse leaves it null.
	/// </summary>
	public string[] itemInstanceIds;

	public static Rewards Parse(Dictionary<string, uint> virtualCurrencies)
	{
		var result = new Rewards();
		// A missing code leaves its field at zero, and other keys are ignored. For example, {SC:
		// 100, XP: 5} gives SC 100, XP 5, HC 0 and LV 0.
		if (virtualCurrencies.ContainsKey("SC"))
			result.SC = virtualCurrencies["SC"];

		if (virtualCurrencies.ContainsKey("XP"))
			result.XP = virtualCurrencies["XP"];

		if (virtualCurrencies.ContainsKey("HC"))
			result.HC = virtualCurrencies["HC"];

		if (virtualCurrencies.ContainsKey("LV"))
			result.LV = virtualCurrencies["LV"];

		return result;
	}

	public static Rewards Parse(CatalogItem catalogItem)
	{
		if (catalogItem != null)
		{
			// A bundle takes priority over a container. A null item, or one with neither, yields
			// null. A null currency map inside either one makes the dictionary overload throw.
			if (catalogItem.Bundle != null)
			{
				return Parse(catalogItem.Bundle.BundledVirtualCurrencies);
			}
			else if (catalogItem.Container != null)
			{
				return Parse(catalogItem.Container.VirtualCurrencyContents);
			}
		}

		return null;
	}
}
