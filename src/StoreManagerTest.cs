/*
 * Test store that builds products straight from PlayFab catalog items and completes each purchase
 * with a PlayFab PurchaseItem call at price 0 in currency UN.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public class StoreManagerTest : StoreManager
{
    public StoreManagerTest()
    : base()
    {
    }

    public override void requestProductData(CatalogItem[] iaps, Action<string, System.Collections.Generic.List<StoreProduct>> completionHandler)
    {
        // Products are added synchronously after the base call, so listeners are signalled before
        // this method returns.
        base.requestProductData(iaps, completionHandler);
        foreach (var item in iaps)
        {
            storeProducts.Add(new StoreProduct(item));
        }

        SignalProductDataUpdated();
    }

    public override void purchaseConsumableProduct(string itemId, Action<StorePurchaseResult> completionHandler)
    {
        StoreProduct storeProduct = StoreManager.GetStoreProduct(itemId);
        // A missing product answers the handler directly and returns before the base call.
        if (storeProduct == null)
        {
            completionHandler(new StorePurchaseResult{ ErrorMessage = "Missing product"});
            return;
        }

        base.purchaseConsumableProduct(itemId, completionHandler);

        var request = new PurchaseItemRequest
        {
            ItemId = storeProduct.catalogItem.ItemId,
            Price = 0,
            VirtualCurrency = "UN",
        };
        // Either PlayFab outcome is reported through SignalPurchaseComplete, not through the
        // handler passed in.
        PlayFabClientAPI.PurchaseItem(request, result => 
        {
            SignalPurchaseComplete(StorePurchaseResult.GetSuccessResult(storeProduct));
        }, error => 
        {
            SignalPurchaseComplete(StorePurchaseResult.GetErrorResult(error.ErrorMessage, storeProduct));
        });
    }

    public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
    {
        completionHandler(StorePurchaseResult.GetUserCancelledResult(null));
    }
}
