/*
 * JSON models for cloud script results and offer data. EventsToRecordResult builds itself from an
 * ExecuteCloudScriptResult by turning FunctionResult back into text and deserializing that text.
 * Json.NET fills the other classes from JSON keys that match their field names. Because
 * serialization is OptIn, only fields marked JsonProperty take part.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	[JsonObject(MemberSerialization.OptIn)]
	internal class OnSyncClientResult
	{
		[JsonProperty]
		public Dictionary<string, int> Statistics;

		[JsonProperty]
		public Dictionary<string, UserDataRecord> UserData;

		[JsonProperty]
		public ItemInstance[] UserInventory;

		[JsonProperty]
		public CatalogItem[] Catalog;

		[JsonProperty]
		public CatalogItem[] OffersCatalog;

		[JsonProperty]
		public Dictionary<string, int> UserVirtualCurrency;

		[JsonProperty]
		public string[] flags;

		[JsonProperty]
		public Dictionary<string, object> settings;

		[JsonProperty]
		public Sessions sessions;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class Sessions
	{
		/// <summary>
		/// Read from the JSON key sessionCount, not count.
		/// </summary>
		[JsonProperty("sessionCount")]
		public int count;

		/// <summary>
		/// If the key is missing, the field keeps DateTime's default value.
		/// </summary>
		[JsonProperty]
		public DateTime firstSession;

		[JsonProperty]
		public DateTime lastSession;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class EventsToRecordResult
	{
		[JsonProperty]
		public List<EventToRecord> events;

		public static EventsToRecordResult FromResult(ExecuteCloudScriptResult result)
		{
			// Relies on FunctionResult's ToString giving JSON text. A null FunctionResult throws
			// NullReferenceException before any parsing happens.
			return JsonConvert.DeserializeObject<EventsToRecordResult>(result.FunctionResult.ToString());
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class EventToRecord
	{
		[JsonProperty]
		public string eventName;

		/// <summary>
		/// Nullable, so an event sent without a value keeps null instead of zero.
		/// </summary>
		[JsonProperty]
		public float? value;

		[JsonProperty]
		public List<string> targets;

		[JsonProperty]
		public Dictionary<string, object> parameters;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class OfferCustomData
	{
		[JsonProperty]
		public string icon;

		[JsonProperty]
		public string assetBundleKey;

		[JsonProperty]
		public string dialogPrefab;

		[JsonProperty]
		public string skyscraper;

		[JsonProperty]
		public string skyscraperButtonKey;

		[JsonProperty]
		public string skyscraperHeaderKey;

		[JsonProperty]
		public string purchaseItem;

		[JsonProperty]
		public string bodyTextKey;

		[JsonProperty]
		public string buyButtonKey;

		[JsonProperty]
		public string bonusTextKey;

		[JsonProperty]
		public string bonusAmount;

		[JsonProperty]
		public string creativeId;

		/// <summary>
		/// Stays false when the JSON omits the key.
		/// </summary>
		[JsonProperty]
		public bool oneTime;

		[JsonProperty]
		public QuickStoreCustomData quickStore;

		public static OfferCustomData Parse(string json)
		{
			// The input must not be null: unlike CatalogItemCustomData.Parse, there is no null
			// guard before Json.NET.
			return JsonConvert.DeserializeObject<OfferCustomData>(json);
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class QuickStoreCustomData
	{
		[JsonProperty]
		public string title;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class OnConsumeOfferResult
	{
		[JsonProperty]
		public ItemInstance[] Inventory;

		[JsonProperty]
		public Dictionary<string, int> VirtualCurrency;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class OnLogLevelUpResult
	{
		/// <summary>
		/// Names a currency, with BalanceChange and Balance as integers read from keys of the same
		/// name.
		/// </summary>
		[JsonProperty]
		public string VirtualCurrency;

		[JsonProperty]
		public int BalanceChange;

		[JsonProperty]
		public int Balance;
	}

	/// <summary>
	/// Same three fields and keys as OnLogLevelUpResult, as a separate type.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	internal class OnLogCoinReward
	{
		[JsonProperty]
		public string VirtualCurrency;

		[JsonProperty]
		public int BalanceChange;

		[JsonProperty]
		public int Balance;
	}

}
