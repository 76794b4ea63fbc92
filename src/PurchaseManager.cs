using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

// Every purchase of the game goes through here: virtual currency through PlayFab, real money
// through the platform store. A success posts PurchaseCompletedNotification.
public static class PurchaseManager
{
	public const string SpecialOfferPurchaseNotification = "PurchaseManager.SpecialOfferPurchaseNotification";

	private const string PreviousPurchaseLoggedFlag = "hasLoggedPreviousPurchase";

	// Runs as the app starts; the store is asked for the real-money products once the first login
	// has brought the catalog.
	public static void Load()
	{
		PlayFabManager.onLogin += RequestProductData;
	}

	static void RequestProductData()
	{
		PlayFabManager.GetRealMoneyCatalogItems((items) => {
			StoreManager.sharedManager.requestProductData(items, (error, products) => {
				if (error != null) {
					Debug.LogErrorFormat("PurchaseManager: store products failed: {0}", error);
				}
			});
		});
	}

	// Buys at the price the store asks for the item.
	public static void Purchase(string catalogVersion, string storeId, string itemId, string source, string trigger, Action<PurchaseResult> handler)
	{
		PlayFabManager.GetStore(catalogVersion, storeId, (store, error) => {
			if (error != null) {
				handler(GetErrorResult(error));
				return;
			}

			StoreItem storeItem = store.GetItem(itemId);
			if (storeItem == null) {
				handler(new PurchaseResult { ErrorMessage = string.Format("Store {0} does not sell {1}", storeId, itemId), ErrorType = PurchaseResult.Error.Unknown });
				return;
			}

			Purchase(catalogVersion, storeId, storeItem, source, trigger, handler);
		});
	}

	public static void Purchase(string catalogVersion, string storeId, StoreItem storeItem, string source, string trigger, Action<PurchaseResult> handler)
	{
		PlayFabManager.PurchaseItem(storeItem.ItemId, catalogVersion, storeId, storeItem.CostForQuantity(1), (items, error) => {
			if (error != null) {
				handler(GetErrorResult(error));
				return;
			}

			PlayFabManager.GetCatalogItem(catalogVersion, storeItem.ItemId, (catalogItem) => {
				PurchaseCompletedNotification.Post(false, catalogItem, storeItem, source, trigger);
				handler(new PurchaseResult { isSuccess = true, bundleInfo = (catalogItem != null) ? catalogItem.Bundle : null });
			});
		});
	}

	public static void MakeRealMoneyPurchase(string storeId, StoreItem storeItem, string source, string trigger, Action<PurchaseResult> handler)
	{
		Debug.LogFormat("PurchaseManager: buying {0} from store {1}", storeItem.ItemId, storeId);
		PurchaseProduct(storeItem.ItemId, (result, catalogItem) => {
			if (result.isSuccess) {
				PurchaseCompletedNotification.Post(true, catalogItem, storeItem, source, trigger);
			}
			handler(result);
		});
	}

	public static void MakeSpecialOfferPurchase(string trigger, ItemInstance offer, OfferCustomData customData, Action<PurchaseResult> handler)
	{
		PurchaseProduct(customData.purchaseItem, (result, catalogItem) => {
			if (result.isSuccess) {
				AnalyticsManager.Log_Offer_Purchased(offer, customData, trigger);
				PurchaseCompletedNotification.Post(true, catalogItem, null, "SpecialOffer", trigger);
				// SpecialOfferManager uses the bought offer up on the server and drops it.
				NotificationManager.PostNotification(null, SpecialOfferPurchaseNotification, offer);
			}
			handler(result);
		});
	}

	// The store keeps its handler and may report later transactions to it, so only its first
	// answer counts for this purchase.
	static void PurchaseProduct(string itemId, Action<PurchaseResult, CatalogItem> handler)
	{
		bool answered = false;
		StoreManager.sharedManager.purchaseConsumableProduct(itemId, (storeResult) => {
			if (answered) {
				return;
			}
			answered = true;

			CatalogItem catalogItem = (storeResult.storeProduct != null) ? storeResult.storeProduct.catalogItem : null;
			var result = new PurchaseResult {
				ErrorMessage = storeResult.ErrorMessage,
				ErrorType = storeResult.isError ? PurchaseResult.Error.Unknown : PurchaseResult.Error.None,
				isCancelled = storeResult.isCancelled,
				inProgress = storeResult.isAsynchronous,
				isSuccess = storeResult.isSuccess && !storeResult.isAsynchronous
			};
			if (result.isSuccess && catalogItem != null) {
				result.bundleInfo = catalogItem.Bundle;
			}
			handler(result, catalogItem);
		});
	}

	// Same reading of the error as matchmaking's; a ban or a short balance overrides the HTTP code.
	static PurchaseResult GetErrorResult(PlayFabError error)
	{
		var errorType = PurchaseResult.Error.Unknown;
		if (error.Error == PlayFabErrorCode.AccountBanned) {
			errorType = PurchaseResult.Error.PfAccountBanned;
		} else if (error.Error == PlayFabErrorCode.InsufficientFunds) {
			errorType = PurchaseResult.Error.InsuffientFunds;
		} else if (error.HttpCode >= 500) {
			errorType = PurchaseResult.Error.HttpServerDown;
		} else if (error.HttpCode >= 400) {
			errorType = PurchaseResult.Error.HttpClientError;
		}

		return new PurchaseResult { ErrorMessage = error.ErrorMessage ?? error.Error.ToString(), ErrorType = errorType };
	}

	public static string GetItemPromoText(CatalogItem item)
	{
		if (item == null || string.IsNullOrEmpty(item.CustomData)) {
			return string.Empty;
		}

		CatalogItemCustomData customData = CatalogItemCustomData.Parse(item.CustomData);
		return (customData != null && customData.promo != null) ? customData.promo : string.Empty;
	}

	// The previous purchase goes out with the analytics once only.
	public static bool HasLoggedPreviousPurchase {
		get { return PlayFabManager.GetFlag(PreviousPurchaseLoggedFlag); }
	}

	// The item bought before the latest one, or null; asking marks it logged.
	public static string PreviousPurchaseId()
	{
		PlayFabManager.SetFlag(PreviousPurchaseLoggedFlag);
		var purchasedItems = PlayFabManager.PurchasedItems;
		return (purchasedItems.Count > 1) ? purchasedItems[purchasedItems.Count - 2] : null;
	}
}
