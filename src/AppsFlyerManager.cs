/*
 * Bridges game events to the AppsFlyer SDK from a component that survives scene loads. Calls go
 * through a lazily built static implementation, and the getter only ever builds the Android one.
 * That implementation initializes the SDK, tracks launches and resumes, and reports store
 * purchases. Start first starts it, then registers NotificationManager observers that report
 * rewarded and interstitial ad revenue and selected level milestones. The static TrackRichEvent
 * lets other code send events through the same implementation without holding this component.
 */
using System.Collections.Generic;
using System.Globalization;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerManager : MonoBehaviour
{
    /// <summary>
    /// Passed to AppsFlyer.validateReceipt with each Google Play purchase below.
    /// </summary>
    const string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    static AppsFlyerImpl s_sharedManager = null;
    /// <summary>
    /// Created on first access, whether that comes from TrackRichEvent or from Start, and shared by
    /// every AppsFlyerManager, since the field is static.
    /// </summary>
    static AppsFlyerImpl sharedManager
    {
        get
        {
            if (s_sharedManager == null)
            {
                s_sharedManager = new AppsFlyerAndroid();
            }
            return s_sharedManager;
        }
    }

    public static void TrackRichEvent(string eventName, Dictionary<string, string> parameters)
    {
        sharedManager.TrackRichEvent(eventName, parameters);
    }

    void Start()
    {
        sharedManager.Start();
        NotificationManager.AddObserver("rewardedVideoCompleted", (n) =>
        {
            // The configured value is divided by 1000, so 15 becomes 0.015; the invariant culture
            // keeps a dot as the decimal separator on every device locale.
            float value = PlayFabManager.TitleData.configuration.adConfiguration.RewardedVideoValue / 1000f;
            var parameters = new Dictionary<string, string>()
            {
                { "af_currency", "USD" },
                { "af_revenue", value.ToString(CultureInfo.InvariantCulture) },
                { "af_quantity", "1" }
            };
            // Sent through AppsFlyer directly rather than through sharedManager.
            AppsFlyer.trackRichEvent("ad_rewardedVideo", parameters);
        });
        NotificationManager.AddObserver("interstitialAdCompleted", (n) =>
        {
            float value = PlayFabManager.TitleData.configuration.adConfiguration.InterstitialAdValue / 1000f;
            var parameters = new Dictionary<string, string>()
            {
                { "af_currency", "USD" },
                { "af_revenue", value.ToString(CultureInfo.InvariantCulture) },
                { "af_quantity", "1" }
            };
            AppsFlyer.trackRichEvent("ad_interstitial", parameters);
        });

  NotificationManager.AddObserver("ProgressionManager.LevelUpdatedNotification", (n) =>
    {
      // Only levels listed in appsFlyerLevels are reported, with the level appended to the event
      // name, so level 10 sends "ReachedLevel10" with no parameters.
      if (PlayFabManager.TitleData.defaults.levelEvents.appsFlyerLevels.Contains(ProgressionManager.Level))
      {
        AppsFlyer.trackRichEvent("ReachedLevel" + ProgressionManager.Level, new Dictionary<string, string>());
      }
    });

    }

    void OnApplicationPause(bool isPaused)
    {
        sharedManager.OnApplicationPause(isPaused);
    }

    /// <summary>
    /// Base with empty virtual members, so a subclass overrides only the calls it needs and the
    /// rest do nothing.
    /// </summary>
    abstract class AppsFlyerImpl
    {
        protected AppsFlyerImpl() {}
        public virtual void Start() {}
        public virtual void OnApplicationPause(bool isPaused) { }
        public virtual void TrackRichEvent(string eventName, Dictionary<string, string> parameters) { }

        /// <summary>
        /// Reports 70% of the price with three decimals, so 1.99 becomes "1.393", in every culture
        /// and with no group separators.
        /// </summary>
        protected string getRevString(decimal purchasePrice)
        {
            decimal revenue = purchasePrice * new decimal(0.7f);
            return revenue.ToString("F3", CultureInfo.InvariantCulture);
        }
    }

    class AppsFlyerEditor : AppsFlyerImpl
    {
        public AppsFlyerEditor() {}
    }

    class AppsFlyerAndroid : AppsFlyerImpl
    {
        public AppsFlyerAndroid() {}
        public override void Start() {
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            // For detailed logging
            if (Debug.isDebugBuild) AppsFlyer.setIsDebug(true);
            // For getting the conversion data, Deferred Deeplinks
            AppsFlyer.getConversionData();

            AppsFlyer.trackAppLaunch();
            // Both calls name the callback object and its success and failure methods that receive
            // receipt validation and conversion data results.
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");

            NotificationManager.AddObserver("StoreManagerProductPurchased", (n) =>
            {
                // The notification's payload must be a PurchaseEventArgs; the as cast gives null
                // for anything else.
                var purchaseEventArgs = n.data as PurchaseEventArgs;

                StoreReceipt storeReceipt = new StoreReceipt(purchaseEventArgs.purchasedProduct);
                // Google Play purchases go to receipt validation and Amazon ones to a plain
                // af_purchase event, both at 70% of the price via getRevString; on any other store
                // nothing is reported.
                if (SystemInfoManager.IsRunTimeGooglePlay) {
                    AppsFlyer.validateReceipt(GoogleLicenseKey, storeReceipt.Receipt, storeReceipt.Signature, getRevString(storeReceipt.purchasePrice), storeReceipt.currencyCode, new Dictionary<string, string>());
                } else if (SystemInfoManager.IsRuntimeAmazon) {
                    var parameters = new Dictionary<string, string>
                    {
                        { "af_currency", purchaseEventArgs.purchasedProduct.metadata.isoCurrencyCode },
                        { "af_revenue", getRevString(purchaseEventArgs.purchasedProduct.metadata.localizedPrice) },
                        { "af_quantity", "1" }
                    };
                    AppsFlyer.trackRichEvent("af_purchase", parameters);
                }
            });
        }

        public override void OnApplicationPause(bool isPaused)
        {
            // Only resuming counts as a new launch; pausing sends nothing.
            if (!isPaused)
            {
                AppsFlyer.trackAppLaunch();
            }
        }

        public override void TrackRichEvent(string eventName, Dictionary<string, string> parameters) {
            AppsFlyer.trackRichEvent(eventName, parameters);
        }
    }
}
