using PlayFab.ClientModels;
using Newtonsoft.Json;
using PlayFab;

public static class PlayFabExtensions {
	//returns the body of the title new item as TitleNewsBody
	public static TitleNewsBody ParseBody(this PlayFab.ClientModels.TitleNewsItem item) {
		// A null Body makes JsonConvert throw, and a literal "null" body returns null rather than
		// an empty object.
		return Newtonsoft.Json.JsonConvert.DeserializeObject<TitleNewsBody> (item.Body);
	}

	//For now, until we support more than two virtual currencies, this method is just a central place to handle any changes that occur until we're supporting two currencies
	public static uint GetVirtualCurrency (this PlayFab.ClientModels.UnlockContainerItemResult result, string id) {
		uint amount = 0;
		// A null map or a missing id both read as 0, so callers can't tell "not granted" from
		// "granted zero".
		if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey(id)) {
			amount = result.VirtualCurrency [id];
		}
		return amount;
	}

	/// <summary>
	/// Only HC, SC and XP are read; any other currency in the result is dropped.
	/// </summary>
	public static Rewards GetRewards (this PlayFab.ClientModels.UnlockContainerItemResult result) {
		Rewards rewards = new Rewards ();
		rewards.HC = result.GetVirtualCurrency ("HC");
		rewards.SC = result.GetVirtualCurrency ("SC");
		rewards.XP = result.GetVirtualCurrency ("XP");
		return rewards;
	}

	//Inverse of "IsPurchaseReal"
	public static bool IsPurchaseVirtual (this PlayFab.ClientModels.StoreItem item) {
		return !item.IsPurchaseReal ();
	}

	//returns True if we must call VC.PurchaseItem and go through the iOS/Android stuff for this StoreItem
	public static bool IsPurchaseReal (this PlayFab.ClientModels.StoreItem item) {
		// The item must carry a VirtualCurrencyPrices map; a null map throws here instead of
		// reading as virtual.
		return item.VirtualCurrencyPrices.ContainsKey ("RM");
	}

	//returns the price in dollars of the given StoreItem
	public static float GetRealMoneyPrice (this PlayFab.ClientModels.StoreItem item) {
		// This throws KeyNotFoundException if the item has no "RM" price; check IsPurchaseReal
		// first.
		uint centPrice = item.VirtualCurrencyPrices ["RM"];
		// Prices are stored in cents, so 499 becomes 4.99. The float division can carry rounding
		// error.
		return ((float)centPrice) / 100;
	}

	//gets the real money price (in dollars since our StoreItems are encoded in cents) as a currency string
	public static string GetRealMoneyPriceString (this PlayFab.ClientModels.StoreItem item) {
		// "C" formats with the current culture's symbol and separators, not with the store's
		// currency.
		return item.GetRealMoneyPrice ().ToString ("C");
	}

	//returns a virtual currency price object that stores the cost of purchasing the item x times
	public static VirtualCurrencyPrice CostForQuantity (this PlayFab.ClientModels.StoreItem item, int quantity) {
		//most StoreItems are defined to have just one currency in their price
		string currencyType = item.GetVirtualCurrency ();
		// The unit price is cast from uint to int, so a large price times quantity can overflow
		// silently in unchecked code.
		int convertedCost = item.GetVirtualCurrencyPrice () * quantity;

		VirtualCurrencyPrice vcPrice = new VirtualCurrencyPrice ();
		vcPrice.amount = convertedCost;
		vcPrice.currency = currencyType;
		return vcPrice;
	}

	//only returns the first currency id; if we were to have multiple currencies in a StoreItem (or change it to only allow one) this would need to change
	public static string GetVirtualCurrency (this PlayFab.ClientModels.StoreItem item) {
		string[] costArr = new string[item.VirtualCurrencyPrices.Keys.Count];
		item.VirtualCurrencyPrices.Keys.CopyTo (costArr, 0);
		// Dictionary key order isn't defined, so with several currencies the choice is arbitrary.
		// An empty price map throws IndexOutOfRangeException.
		return costArr [0];
	}

	//returns the price of the item in the given currency, or 0 if it has none
	public static uint GetVirtualCurrency (this PlayFab.ClientModels.StoreItem item, string currencyId) {
		uint cost = 0;
		if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.ContainsKey (currencyId)) {
			cost = item.VirtualCurrencyPrices [currencyId];
		}
		return cost;
	}

	//only returns the magnitude of the first currency id; if we were to have multiple currencies in a StoreItem (or change it to only allow one) this would need to change
	public static int GetVirtualCurrencyPrice (this PlayFab.ClientModels.StoreItem item) {
		string currencyType = item.GetVirtualCurrency ();
		return (int) item.VirtualCurrencyPrices [currencyType];
	}

	//gives us access to the custom data for sets, contraband, packs, and GMTs
	public static PlayFab.UnlockCustomData UnlockCustomData(this PlayFab.ClientModels.StoreItem item) {
		// This assumes CustomData holds a JSON string; any other type fails the cast.
		return JsonConvert.DeserializeObject<PlayFab.UnlockCustomData>((string)item.CustomData);
	}
}
