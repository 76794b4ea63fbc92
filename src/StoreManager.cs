/*
 * Wraps a platform store behind a static singleton: Load picks one concrete subclass whose Awake
 * registers it, and the static accessors then forward to that instance. A product request records
 * a completion handler and catalog items, and the subclass reports back through
 * SignalProductDataUpdated. That call hands over the product list, saves display prices to
 * PlayerPrefs and marks the manager Ready. Purchases follow the same pattern: the handler is
 * stored, the store is asked to buy, and results return through SignalPurchaseComplete.
 * StoreManagerDefault implements this on Unity IAP and validates each receipt with PlayFab before
 * confirming the purchase to the store.
 */
using System.Text;
using System.Collections.Generic;
using System;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine.Purchasing;
using UnityEngine;
using Newtonsoft.Json;
using System.Reflection;

/// <summary>
/// The StoreManager concretely interfaces with the platform's native or supporting store system to fetch the collection of StoreProducts
/// that are available to be purchased. It is also responsible for catching events from the native store system to mark specific products as available or not
/// and initiate the purchase system and subsequent validation of the purchased item.
/// </summary>
public abstract class StoreManager : MonoBehaviour
{
    public const string FreeStoreAdWatched = "FreeStoreAdWatched";
    public const string StoreManagerProductsUpdatedNotification = "StoreManagerProductsUpdated";
    public const string ProductPurchasedNotification = "StoreManagerProductPurchased";

    /// <summary>
    /// Set by the Awake of whichever subclass is added. Every static accessor reads through it, so
    /// Load must have run first.
    /// </summary>
    static StoreManager s_sharedManager = null;

    public enum State
    {
        Initialized,
        Loading,
        Ready,
        Purchasing
    };
    /// <summary>
    /// Starts at Initialized, and SignalProductDataUpdated moves it to Ready.
    /// </summary>
    protected State currentState = State.Initialized;

    public bool debugMode = false;

    /// <summary>
    /// Single use: it is cleared once the product list has been delivered.
    /// </summary>
    Action<string, List<StoreProduct>> productListReceivedAction;
    /// <summary>
    /// Replaced by each purchase call, so results go to the most recent handler.
    /// </summary>
    Action<StorePurchaseResult> purchaseCompletionAction;
    protected Action<StorePurchaseResult> purchaseRestorationAction;
    /// <summary>
    /// Grows with each requestProductData call and is used to pair store products with their
    /// catalog items.
    /// </summary>
    protected List<CatalogItem> catalogItems = new List<CatalogItem>();
    protected List<StoreProduct> storeProducts = null;
    protected List<StoreProduct> purchasedProducts = null;

    public StoreManager() {
        storeProducts = new List<StoreProduct> ();
        purchasedProducts = new List<StoreProduct> ();
    }

    /// <summary>
    /// Property to access the static singleton instance of the StoreManager class.
    /// </summary>
    /// <value>The shared manager.</value>
    public static StoreManager sharedManager { get { return s_sharedManager; } }

    /// <summary>
    /// Creates and attaches a StoreManager class to a GameObject.
    /// This is currently required as it initializes the static singleton member by way of the GameObject's Awake method.
    /// </summary>
    public static void Load()
    {
        if (s_sharedManager == null)
        {
            GameObject storeManagerObject = new GameObject("StoreManager");

            // WebGL players outside the editor get the Facebook store component.
            if (!Application.isEditor && Application.platform == RuntimePlatform.WebGLPlayer)
            {
                storeManagerObject.AddComponent<StoreManagerFacebook>();
            }

            if (Debug.isDebugBuild &&
                SystemInfoManager.IsGooglePlay)
            {
                // Debug builds on Google Play get the test store component.
                storeManagerObject.AddComponent<StoreManagerTest>();                
            }

            // Relies on AddComponent running the new component's Awake at once, which sets
            // s_sharedManager. The default Unity IAP store is added only when neither branch above
            // produced a manager.
            if (s_sharedManager == null)
            {
                storeManagerObject.AddComponent<StoreManagerDefault>();
            }

            Debug.Log("Store Manager initialized: " + s_sharedManager.GetType().Name);

            // The products are asked for once the player has logged in.
            PurchaseManager.Load();
        }
        else
        {
            Debug.LogWarning("Store Manager is already initialized");
        }
    }

    static Dictionary<string, string> s_cachedPrices = null;

    /// <summary>
    /// Lazily deserialized from PlayerPrefs on first read. Assigning a dictionary rewrites the
    /// stored JSON, so in-place edits persist only when assigned back, as SignalProductDataUpdated
    /// does.
    /// </summary>
    static Dictionary<string, string> cachedPrices {
        get {
            if (s_cachedPrices == null) {
                if (PlayerPrefs.HasKey ("sm:cachedPrices")) {
                    var json = PlayerPrefs.GetString ("sm:cachedPrices");
                    s_cachedPrices = JsonConvert.DeserializeObject<Dictionary<string, string>> (json);
                } else {
                    s_cachedPrices = new Dictionary<string, string> ();
                }
            }

            return s_cachedPrices;
        }
        set {
            s_cachedPrices = value;
            string json = JsonConvert.SerializeObject (value);
            PlayerPrefs.SetString ("sm:cachedPrices", json);
        }
    }

    /// <summary>
    /// Returns the last known price string for the item, or "?" if it was never seen. It survives
    /// restarts through PlayerPrefs, so it works before the store is ready.
    /// </summary>
    public static string GetCachedPrice(string itemId) {
        string amount = "?";
        if (!cachedPrices.TryGetValue (itemId, out amount)) {
            // On a miss TryGetValue sets the out value to null, so the placeholder is restored.
            amount = "?";
        }
        return amount;
    }

    public static State CurrentState { get { return sharedManager.currentState; } }

    void Awake()
    {
        // Registers this instance as the singleton; the last instance to wake replaces any earlier
        // one.
        s_sharedManager = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Property to indicate that the store is available for use.
    /// </summary>
    /// <value><c>true</c> if this instance is store available; otherwise, <c>false</c>.</value>
    public static bool IsStoreAvailable { get { return sharedManager.IsAvailable; } }

    /// <summary>
    /// Property that indicates that the StoreManager has communicated with the native store and has a list of StoreProducts.
    /// </summary>
    /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
    public static bool IsReady { get { return sharedManager.currentState == State.Ready; } }

    public static bool IsPurchased (string productId) {
        foreach (var p in sharedManager.purchasedProducts) {
            if (p.productId == productId) {
                return true;
            }
        }

        return false;
    } 

    public static StoreProduct GetStoreProduct(string itemId)
    {
        return sharedManager.StoreProductWithItemId (itemId);
    }

    /// <summary>
    /// Matches on the catalog item's ItemId, not the store productId. It logs and returns null when
    /// nothing matches, so callers must check for null.
    /// </summary>
    public StoreProduct StoreProductWithItemId(string itemId)
    {
        foreach ( StoreProduct product in storeProducts ) {      
            if (product.catalogItem.ItemId == itemId)
            {
                return product;
            }
        }

        Debug.LogErrorFormat ("StoreManager.StoreProductWithItemId: Could not find product with itemId = {0}", itemId);
        return null;
    }

    /// <summary>
    /// Linear search by ItemId; logs and returns null when the item was never requested.
    /// </summary>
    protected CatalogItem GetCatalogItemWithItemId(string itemId) {
        for (int i = 0; i < catalogItems.Count; ++i) {
            if (catalogItems [i].ItemId == itemId) {
                return catalogItems [i];
            }
        }

        Debug.LogError ("Could not find catalog item: " + itemId);
        return null;
    }

    /// <summary>
    /// The base records the handler and appends the items. Subclasses call this first, then start
    /// their store and finish through SignalProductDataUpdated.
    /// </summary>
    public virtual void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
    {
        productListReceivedAction = completionHandler;
        catalogItems.AddRange (iaps);
    }

    /// <summary>
    /// Purchases the specified product.
    /// </summary>
    /// <param name="purchaseId">Product identifier.</param>
    public virtual void purchaseConsumableProduct(string purchaseId, Action<StorePurchaseResult> completionHandler)
    {
        // The base only records the handler; the subclass must start the purchase and report
        // through SignalPurchaseComplete.
        purchaseCompletionAction = completionHandler;
    }

    /// <summary>
    /// Returns the list of StoreProducts supported by the native store.
    /// </summary>
    /// <value>The products.</value>
    public List<StoreProduct> products { get { return storeProducts; } }

    /// <summary>
    /// The base always reports the store as available; StoreManagerDefault overrides this with its
    /// initialization check.
    /// </summary>
    protected virtual bool IsAvailable { get { return true; } }

    protected void SignalProductDataUpdated(string error = null)
    {
        // The handler receives the error, which is null on success, and the current product list.
        if (productListReceivedAction != null)
        {
            productListReceivedAction (error, storeProducts);
        }

        // Prices are merged rather than replaced. For example, cached {a:"$1", c:"$5"} plus
        // products a:"$2" and b:"$3" becomes {a:"$2", b:"$3", c:"$5"}.
        if (storeProducts != null && storeProducts.Count > 0) {
            var currentCachedPrices = cachedPrices;
            foreach (var item in storeProducts) {
                currentCachedPrices [item.catalogItem.ItemId] = item.priceString;
            }

            cachedPrices = currentCachedPrices;
        }

        // Set even when an error was passed, so IsReady means the request finished, not that it
        // succeeded.
        currentState = State.Ready;
        NotificationManager.PostNotification(this, StoreManagerProductsUpdatedNotification);
        // Cleared so a repeated signal does not call the same handler again.
        productListReceivedAction = null;
    }

    /// <summary>
    /// Logs the outcome, then forwards the result to the stored purchase handler.
    /// </summary>
    protected void SignalPurchaseComplete(StorePurchaseResult result)
    {
        if (result.isError) {
            if (result.storeProduct != null) {
                Debug.LogError (string.Format ("SignalPurchaseComplete: {0} ==> {1}", result.storeProduct.productId, result.ErrorMessage));
            } else {
                Debug.LogError (string.Format ("SignalPurchaseComplete: {0}", result.ErrorMessage));
            }
        } else {
            if (result.storeProduct != null) {
                Debug.Log (string.Format ("SignalPurchaseComplete: {0}", result.storeProduct.productId));
            }
        }

        if (purchaseCompletionAction != null)
        {
            purchaseCompletionAction (result);
        }
    }

    public abstract void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler);


    protected void DebugLog(string message, params object[] args)
    {
        if (debugMode)
        {
            // Formats only when arguments are given, so a message with literal braces and no
            // arguments is logged as is.
            if (args != null && args.Length > 0) {
                Debug.Log ("SM: " + string.Format (message, args));
            } else {
                Debug.Log ("SM: " + message);
            }
        }
    }
}

/// <summary>
/// Unity IAP implementation. Its IStoreListener callbacks deliver initialization, purchase and
/// failure results back into the base class signals.
/// </summary>
public class StoreManagerDefault : StoreManager, IStoreListener
{
    private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider;  // The store-specific Purchasing subsystems.

    /// <summary>
    /// Both fields are assigned together in OnInitialized, so either one being null means
    /// initialization has not completed.
    /// </summary>
    bool IsInitialized { get { return m_StoreController != null && m_StoreExtensionProvider != null; } }
    protected override bool IsAvailable { get { return IsInitialized; } }

    /// <summary>
    /// Chooses the purchasing module for the runtime store, registers every catalog item as
    /// Consumable, and starts Unity IAP. OnInitialized or OnInitializeFailed then completes the
    /// request.
    /// </summary>
    public override void requestProductData(CatalogItem[] iaps, Action<string, List<StoreProduct>> completionHandler)
    {
        base.requestProductData (iaps, completionHandler);

        ConfigurationBuilder builder = null;

        /* NOTE: the constructor wants a string for backwards compatibility...ignore this,
         * we are passing Android specifically here.
         */
        if (SystemInfoManager.IsRunTimeGooglePlay)
        {            
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(AppStore.GooglePlay));
        }
        else if (SystemInfoManager.IsRuntimeAmazon)
        {
            Debug.Log ("Initializing Amazon App Store");
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance (AppStore.AmazonAppStore));            
        }
        else
        {
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());            
        }

        foreach (var catalogItem in iaps) {
            IDs ids = new IDs ();
            // Maps the current platform's store name to the same ItemId; on any other platform ids
            // stays empty.
            if (SystemInfoManager.IsRuntimeIOS)
            {
                ids.Add(catalogItem.ItemId, new string[] { AppleAppStore.Name });
            }
            else if (SystemInfoManager.IsRunTimeGooglePlay)
            {
                ids.Add(catalogItem.ItemId, new string[] { GooglePlay.Name });
            }
            else if (SystemInfoManager.IsRuntimeAmazon)
            {
                ids.Add(catalogItem.ItemId, new string[] { AmazonApps.Name });
            }

            builder.AddProduct(catalogItem.ItemId, ProductType.Consumable, ids);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Purchases the specified product.
    /// </summary>
    /// <param name="itemId">Product identifier.</param>
    public override void purchaseConsumableProduct(string itemId, Action<StorePurchaseResult> completionHandler)
    {
        var sp = StoreManager.GetStoreProduct (itemId);
        if (sp == null) {
            // A missing product is reported straight to the given handler without replacing the
            // stored one, and no purchase starts.
            completionHandler.Invoke (new StorePurchaseResult () {
                ErrorMessage = "Missing product"
            });
            return;
        }

        base.purchaseConsumableProduct (itemId, completionHandler);
        // The result arrives later through ProcessPurchase or OnPurchaseFailed.
        m_StoreController.InitiatePurchase(sp.product);
    }

    public override void restoreCompletedTransactions(Action<StorePurchaseResult> completionHandler)
    {
        // Restored transactions come back through ProcessPurchase.
        if (!IsInitialized) {
            Debug.Log ("RestorePurchases FAIL. Not initialized.");
            completionHandler (StorePurchaseResult.GetErrorResult ("RestorePurchases FAIL. Not initialized.", null));
            return;
        }

        // Only Apple platforms support restore here; the others report an error immediately.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // The bool only says whether the restore request succeeded; each restored item
                // goes through ProcessPurchase separately.
                completionHandler (result ? StorePurchaseResult.GetSuccessResult (null) : StorePurchaseResult.GetErrorResult ("RestorePurchases FAIL.", null));
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            completionHandler (StorePurchaseResult.GetErrorResult ("RestorePurchases FAIL. Not supported on this platform.", null));
        }

    }

    public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
    {
        Debug.Log ("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        foreach (var product in controller.products.all) {
            // Pairs each store product with its catalog item by definition id. The catalog item is
            // null, and an error is logged, when nothing matches.
            var storeProduct = new StoreProduct(GetCatalogItemWithItemId(product.definition.id), product);
            storeProducts.Add (storeProduct);
        }

        SignalProductDataUpdated (null);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // IsAvailable stays false; the product request ends with the error.
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
        SignalProductDataUpdated (error.ToString ());
    }

    /// <summary>
    /// Returns Pending at once so the store keeps the transaction open, and confirmation happens in
    /// the PlayFab validation callback. A validated receipt or an already-used receipt is confirmed
    /// and reported as success. Any other error is reported as failure and leaves the transaction
    /// unconfirmed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var sp = StoreProductWithItemId(args.purchasedProduct.definition.id);

        Debug.Log("ProcessPurchase: Product: " + args.purchasedProduct.definition.id);

        PlayFabManager.ValidateReceipt(args.purchasedProduct, delegate(PlayFabError error) {
            if (error == null)
            {
                Debug.LogFormat("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id);
                m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
                SignalPurchaseComplete(new StorePurchaseResult() { storeProduct = sp, isSuccess = true });
            }
            else if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
            {
                // Ask store to consume receipt if error is that user has already purchased this item.
                Debug.LogFormat("ProcessPurchase: Consuming pending purchase. Product: '{0}'", args.purchasedProduct.definition.id);
                m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
                SignalPurchaseComplete(new StorePurchaseResult() { storeProduct = sp, isSuccess = true });
            }
            else
            {
                var msg = string.Format("ProcessPurchase: FAILED. {0}: {1} ({2})", error.Error, error.ErrorMessage, args.purchasedProduct.definition.id);
                Debug.LogError(msg);
                SignalPurchaseComplete( new StorePurchaseResult() { ErrorMessage = msg});
            }

            {
                // Posted for every outcome, success or failure, carrying the raw purchase event
                // arguments.
                NotificationManager.PostNotification(this, ProductPurchasedNotification, args);
            };
        });
            
        // NOTE: there is a big chance this could be in a non-committed state. However, there is no
        // way for us to deliver the product then also and that should be handle via a processes cleanup routine
        // checking for validaated,  but unfulfilled, receipts.
        return PurchaseProcessingResult.Pending;
    }
       
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        var msg = string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
        Debug.LogError(msg);
        var sp = StoreManager.GetStoreProduct (product.definition.id);
        // Unknown is treated the same as a user cancellation; every other reason becomes an error
        // named by its enum value.
        if (failureReason == PurchaseFailureReason.Unknown || failureReason == PurchaseFailureReason.UserCancelled) {
            SignalPurchaseComplete(StorePurchaseResult.GetUserCancelledResult(sp));
        } else {
            SignalPurchaseComplete(StorePurchaseResult.GetErrorResult(failureReason.ToString(), sp));
        }
    }
}
