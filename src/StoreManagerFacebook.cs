/*
 * Runs Facebook canvas purchases against a PlayFab catalog. Product data comes from
 * FacebookManager and is wrapped as StoreProduct entries. A purchase runs as a coroutine through
 * four steps that share one PurchaseContext: PlayFab StartPurchase issues an order ID,
 * FB.Canvas.Pay takes the payment, PlayFab PayForPurchase ties the Facebook payment ID to the
 * order, and ConfirmPurchase completes it. A step runs only while no earlier step has failed or
 * been cancelled, and the context's final state picks which StorePurchaseResult is signalled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreManagerFacebook : StoreManager {
    public StoreManagerFacebook()
    : base()
    {
    }

    public override void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
    {
        // Only the error path calls completionHandler directly; on success the products are
        // appended and listeners are told through SignalProductDataUpdated.
        FacebookManager.FetchPurchaseData(iaps, delegate(string error, FacebookPurchase[] purchases) {
            if (error != null)
            {
                UnityEngine.Debug.LogError("SM: requestProductData: " + error);
                completionHandler(error, null);
            }
            else
            {
                // Convert and add all the products.
                Debug.Log("SM: iapService.AddGetProductDataResponseListener: " + purchases.Length);
                foreach (var product in purchases)
                {
                    storeProducts.Add(new StoreProduct(product));
                }

                SignalProductDataUpdated();
            }
        });

        // The base call runs right after the fetch is started, so it may run before the callback
        // above.
        base.requestProductData(iaps, completionHandler);
    }

    /// <summary>
    /// Shared state for one purchase, filled in step by step; Log serializes the whole context with
    /// Json.NET after each step.
    /// </summary>
    [JsonObject]
    class PurchaseContext {
        public StoreProduct storeProduct;
        public string playFabOrderId;
        public string facebookPaymentId;

        public PlayFabError playFabError;
        public FacebookError facebookError;
        public bool isCancelled;
        public bool isAsynchronous;

        public bool hasError {
            get {
                return playFabError != null || facebookError != null;
            }
        }

        /// <summary>
        /// A purchase ends early once either service reports an error or the user cancels; later
        /// steps check this and are skipped.
        /// </summary>
        public bool isDone {
            get {
                return isCancelled || hasError;
            }
        }

        public void Log() {
            Debug.Log("PurchaseContext: " + JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// Wraps PlayFab StartPurchase for one unit of the item, folding its success and error
    /// callbacks into one handler where exactly one argument is non-null.
    /// </summary>
    static void StartPurchase(string itemId, int price, string currency, Action<StartPurchaseResult, PlayFabError> handler)
    {
        // STEP 1: Start the purchase to get an order ID
        var request = new StartPurchaseRequest
        {
            Items = new List<ItemPurchaseRequest>
            {
                new ItemPurchaseRequest
                {
                    ItemId = itemId,
                    Quantity = 1,
                }
            }
        };
        PlayFabClientAPI.StartPurchase(request, result =>
        {
            handler(result, null);
        }, error => handler(null, error) );
    }

    /// <summary>
    /// Step 1 stores the new order ID in the context; playFabError is assigned either way, so it is
    /// null after success.
    /// </summary>
    static void StartPurchase(PurchaseContext context, int price, string currency, Action handler)
    {
        StartPurchase(context.storeProduct.catalogItem.ItemId, price, currency, (result, error) => 
        {
            if (error == null) {
                context.playFabOrderId = result.OrderId;
            } else {
                Debug.LogError("StartPurchase: " + error.ErrorMessage);
            }
            context.playFabError = error;
            handler();
        });
    }

    static void PayForPurchase(string orderId, string transactionId, string providerName, string currency, Action<PayForPurchaseResult, PlayFabError> handler)
    {
        var request = new PayForPurchaseRequest
        {
            ProviderName = providerName,
            OrderId = orderId,
            Currency = currency,
            ProviderTransactionId = transactionId,
        };
        PlayFabClientAPI.PayForPurchase(request, result =>
        {
            handler(result, null);
        }, error => handler(null, error));
    }


    /// <summary>
    /// Step 3 reports the Facebook payment ID as the provider transaction for the order, with
    /// provider name Facebook and currency RM. On success the order ID from the result replaces the
    /// stored one, and ConfirmPurchase uses that value.
    /// </summary>
    static void PayForPurchase(PurchaseContext context, Action handler)
    {
        PayForPurchase(context.playFabOrderId, context.facebookPaymentId, "Facebook", "RM", (result, error) => 
        {
            if (error != null) {
                Debug.LogError("PayForPurchase: " + error.ErrorMessage);
            } else {
                context.playFabOrderId = result.OrderId;
            }
            context.playFabError = error;
            handler();
        });
    }

    static void ConfirmPurchase(string orderId, Action<ConfirmPurchaseResult, PlayFabError> handler)
    {
        var request = new ConfirmPurchaseRequest
        {
            OrderId = orderId,
        };
        PlayFabClientAPI.ConfirmPurchase(request, result => 
        {
            handler(result, null);
        }, error => handler(null, error));
    }

    /// <summary>
    /// Step 4 records only the error; the confirm result itself is not read. The error details are
    /// logged as JSON next to the message.
    /// </summary>
    static void ConfirmPurchase(PurchaseContext context, Action handler)
    {
        ConfirmPurchase(context.playFabOrderId, (result, error) => 
        {
            if (error != null) {
                Debug.LogError("ConfirmPurchase: " + error.ErrorMessage + "\n" + JsonConvert.SerializeObject(error.ErrorDetails));
            }
            context.playFabError = error;
            handler();
        });
    }

    static void CanvasPay(PurchaseContext context, Action handler)
    {
        // Game time is frozen while the Facebook pay dialog is open and set back to 1 when its
        // callback arrives, whatever the outcome.
        Time.timeScale = 0f;
        FB.Canvas.Pay(context.storeProduct.productId, "purchaseitem", 1, null, null, null, null, null, result => 
        {
            Time.timeScale = 1f;
            Debug.Log("CanvasPay: " + result.RawResult);
            // Exactly one outcome is recorded: a cancel, a Facebook error, or a payment ID for
            // step 3.
            if (result.Cancelled)
            {
                context.isCancelled = true;
            }
            else if(result.Error != null)
            {
                context.facebookError = FacebookError.FromResult(result);
            }
            else
            {
                Debug.Log("SM: " + result.RawResult);
                var paymentResponse = FacebookPurchaseResponse.FromResult(result);
                Debug.Log("CanvasPay: Success");
                context.facebookPaymentId = paymentResponse.payment_id;
                // An initiated status marks the purchase asynchronous, so step 4 is skipped and an
                // async success is reported instead of a confirmed one.
                if (paymentResponse.status == FacebookPurchaseResponse.PurchaseStatus.initiated)
                {
                    context.isAsynchronous = true;
                }
            }
            handler();
        });
    }

    public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
    {
        // Facebook payments are consumed when made, so there is nothing to restore.
        completionHandler(StorePurchaseResult.GetUserCancelledResult(null));
    }

    public override void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
    {
        // The base call comes before the product lookup, so it runs even when the product is
        // missing; that case is reported through SignalPurchaseComplete rather than the handler
        // directly.
        base.purchaseConsumableProduct(purchaseId, completionHandler);

        var storeProduct = StoreManager.GetStoreProduct(purchaseId);
        if (storeProduct == null) {
            SignalPurchaseComplete(StorePurchaseResult.GetErrorResult("Missing product", null));
            return;
        }

        StartCoroutine(purchaseConsumableProduct(storeProduct, completionHandler));
    }

    /// <summary>
    /// Each step sets a local done flag from its callback and yields one frame at a time until it
    /// flips, so the steps run strictly in order.
    /// </summary>
    IEnumerator purchaseConsumableProduct(StoreProduct storeProduct, Action<StorePurchaseResult> completionHandler)
    {
        var context = new PurchaseContext {
            storeProduct = storeProduct,
        };

        // Step 1
        {
            bool done = false;
            StartPurchase(context, (int)(storeProduct.price * 100), storeProduct.currencyCode, () => {
                done = true;
            });
            while (!done) yield return null;
        }
        context.Log();

        // STEP 2
        if (!context.isDone) 
        {
            bool done = false;
            CanvasPay(context, () => {
                done = true;
            });
            while (!done) yield return null;
            context.Log();
        }

        // STEP 3
        if (!context.isDone) {
            bool done = false;
            PayForPurchase(context, () => {
                done = true;
            });
            while (!done) yield return null;
            context.Log();
        }

        // STEP 4
        if (!context.isDone && !context.isAsynchronous) {
            bool done = false;
            ConfirmPurchase(context, () => {
                done = true;
            });
            while (!done) yield return null;
            context.Log();
        }

        // RESULT
        if (context.hasError) 
        {
            if (context.facebookError != null)
            {
                // This one Facebook error code is reported as a user cancel instead of an error.
                if (context.facebookError.code == 1383010)
                {
                    Debug.Log("Cancelled");
                    SignalPurchaseComplete(StorePurchaseResult.GetUserCancelledResult(storeProduct));
                }
                else
                {
                    Debug.Log("Error: " + context.facebookError.message);
                    SignalPurchaseComplete(StorePurchaseResult.GetErrorResult(context.facebookError.message, storeProduct));
                }
            }
            else
            {
                Debug.Log("Error: " + context.playFabError.ErrorMessage);
                SignalPurchaseComplete(StorePurchaseResult.GetErrorResult(context.playFabError.ErrorMessage, storeProduct));
            }
        }
        else if (context.isCancelled)
        {
            SignalPurchaseComplete(StorePurchaseResult.GetUserCancelledResult(storeProduct));
        }
        else if (context.isAsynchronous)
        {
            SignalPurchaseComplete(StorePurchaseResult.GetAsyncSuccessResult(storeProduct));
        }
        else
        {
            // Only a confirmed, synchronous purchase calls SyncCurrency before signalling success.
            PlayFabManager.SyncCurrency();
            SignalPurchaseComplete(StorePurchaseResult.GetSuccessResult(storeProduct));
        }
    }

}
