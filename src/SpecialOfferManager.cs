/*
 * Tracks the player's PlayFab special-offer items, decides which single offer is current, and
 * shows its dialog under session and rate limits. A frame-counted poll and inventory and purchase
 * notifications call UpdateKnownOffers. It rebuilds the static active-offer array through
 * RefreshActiveOffers, compares it with offer IDs saved in LocalUserSettings, and posts created,
 * expired and changed notifications. Show, CanShowOffer and GetActiveOffer read that same static
 * array, so a refresh must run before they are used. Dialog asset bundles are loaded once per key
 * and cached, and each rate-limited showing is timestamped in OfferShowTimes for later limit
 * checks.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

public class SpecialOfferManager : MonoBehaviour
{
    public const string OfferCreatedNotification = "OfferCreatedNotification";
    public const string OfferExpiredNotification = "SpecialOfferExpired";
    public const string OfferChangedNotification = "SpecialOfferChanged";

    /// <summary>
    /// Static, so it outlives any instance. It is reset on every "sessionStarted" notification and
    /// set after a long-session show, which limits that trigger to one show per session.
    /// </summary>
    private static bool hasDisplayedSessionThresholdOffer = false;

    /// <summary>
    /// Replaced as a whole by RefreshActiveOffers and sorted so that index 0 is the offer
    /// GetActiveOffer returns.
    /// </summary>
    private static ItemInstance[] _ActiveOffers = null;

    /// <summary>
    /// Frame counter that throttles polling in Update.
    /// </summary>
    private int accumulator;

    /// <summary>
    /// Keyed by asset bundle key and kept for the lifetime of the app.
    /// </summary>
    static Dictionary<string, AssetBundle> cachedAssetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Unscaled-time stamps of rate-limited shows. They are only ever appended, so they stay in
    /// ascending order, which the forward scan in CanShowOffer relies on.
    /// </summary>
    static List<float> OfferShowTimes = new List<float>();

    void Awake()
    {
        // Keeps the object across scene loads so the observers and polling below keep running.
        DontDestroyOnLoad(this.gameObject);
        NotificationManager.AddObserver("sessionStarted", delegate {
            hasDisplayedSessionThresholdOffer = false;
        });
            
        NotificationManager.AddObserver(OfferChangedNotification, delegate {
            hasNewOffer = true;
        });

        // A purchased offer is removed without posting the expired notification, then the
        // known-offer list is resynced at once.
        NotificationManager.AddObserver("PurchaseManager.SpecialOfferPurchaseNotification", delegate (Notification n)
        {
            RemoveSpecialOffer (n.data as ItemInstance, false);
            UpdateKnownOffers ();
        });
    }

    public static bool hasNewOffer { get; private set; }

    /// <summary>
    /// Saved as a JSON string array in LocalUserSettings. Each get deserializes a fresh list, which
    /// is empty when the setting is empty or parses to null, so edits stick only when assigned back
    /// through the setter.
    /// </summary>
    List<string> knownOffers {
        get {
            string knownOffers = LocalUserSettings.knownOffers;
            var retval = new List<string> ();
            if (!string.IsNullOrEmpty (knownOffers)) {
                var jsonObject = JsonConvert.DeserializeObject<List<string>> (knownOffers);
                if (jsonObject != null) {
                    retval = jsonObject;
                }
            }

            return retval;
        }
        set {
            LocalUserSettings.knownOffers = JsonConvert.SerializeObject (value);
        }
    }

    /// <summary>
    /// Polls once per frame; the loop ends as soon as either login or store availability becomes
    /// true.
    /// </summary>
    IEnumerator Start ()
    {
        while (!PlayFabManager.IsLoggedIn && !StoreManager.IsStoreAvailable) {
            yield return null;
        }

        Initialize ();
    }

    void Initialize ()
    {
        UpdateKnownOffers ();

        NotificationManager.AddObserver ("pfm:inventoryUpdated", delegate {
            UpdateKnownOffers();
        });

        // When local notifications are being scheduled, queues a reminder for the current offer.
        // It is skipped with under 10 minutes left, gives a 10-minute warning when under 90
        // minutes remain, and otherwise gives a one-hour warning.
        NotificationManager.AddObserver("LocalNotificationManager.ScheduleNotification", delegate {
            var offer = GetActiveOffer();
            if (offer != null && offer.Expiration != null) {
                var timeUntilExpire = offer.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
                if (timeUntilExpire.TotalMinutes < 10) {
                    return;
                }

                var offerCustomData = PlayFabManager.GetOfferCustomData(offer);
                var offerName = LocalizationManager.GetLocalizedString(offerCustomData.bodyTextKey);
                // The delay is time left minus one hour; for example, 3 hours left gives 7200
                // seconds.
                int expiresInSeconds = Mathf.RoundToInt((float)(timeUntilExpire - TimeSpan.FromHours(1)).TotalSeconds);
                string title = LocalizationManager.GetLocalizedString("STRING_OFFER_1HOUR_NOTIFICATION_HEADER");
                string body = LocalizationManager.GetLocalizedString("STRING_OFFER_1HOUR_NOTIFICATION_BODY", offerName);

                // provide a 10 minute notification
                if (timeUntilExpire.TotalMinutes < 90) {
                    // For example, 70 minutes left gives 3600 seconds, firing 10 minutes before
                    // expiry. The 90-minute cutoff keeps the one-hour warning at least 30 minutes
                    // away.
                    expiresInSeconds = Mathf.RoundToInt((float)(timeUntilExpire - TimeSpan.FromMinutes(10)).TotalSeconds);
                    title = LocalizationManager.GetLocalizedString("STRING_OFFER_10MIN_NOTIFICATION_HEADER");
                    body = LocalizationManager.GetLocalizedString("STRING_OFFER_10MIN_NOTIFICATION_BODY", offerName);
                }

                Debug.LogFormat ("title:{0} body:{1}", title, body);
                LocalNotificationManager.CreateNotification (expiresInSeconds, title, body, body);
            }
        });
    }

    void Update ()
    {
        // Because of the post-increment, frames where accumulator is 0 through 29 return, so a
        // sync runs on every 31st frame while logged in.
        if (!PlayFabManager.IsLoggedIn || accumulator++ < 30) {
            return;
        }
            
        accumulator = 0;
        UpdateKnownOffers ();
    }

    /// <summary>
    /// Refreshes the active offers, then compares them with the saved list. Newly seen IDs post
    /// OfferCreatedNotification with the offer item, stale IDs are dropped, and a change in the
    /// first active offer posts OfferChangedNotification.
    /// </summary>
    void UpdateKnownOffers ()
    {
        RefreshActiveOffers ();
        var activeOffers = ActiveOffers;
        var activeOffersHash = new Dictionary<string, bool>();
        var knownOffers = this.knownOffers;
        foreach (var offer in activeOffers) {
            if (!knownOffers.Contains (offer.ItemInstanceId)) {
                knownOffers.Add (offer.ItemInstanceId);
                // Saved immediately for each new offer so the stored list always matches what has
                // already been announced.
                this.knownOffers = knownOffers;
                NotificationManager.PostNotification (this, OfferCreatedNotification, offer);
            }

            activeOffersHash [offer.ItemInstanceId] = true;
        }

        // Every active ID is now in the known list, so a larger known count means stale IDs
        // remain; for example, 2 active against 3 known leaves one to drop.
        if (activeOffers.Length != knownOffers.Count) {
            var toRemove = new List<string> ();
            foreach (var knownOfferId in knownOffers) {
                if (!activeOffersHash.ContainsKey (knownOfferId)) {
                    toRemove.Add (knownOfferId);
                }
            }

            // Stale IDs are collected first because removing from knownOffers while enumerating it
            // would throw.
            foreach (var offerId in toRemove) {
                knownOffers.Remove (offerId);
                this.knownOffers = knownOffers;
                // An offer PlayFabManager.Offers no longer holds was bought, not expired.
                var offerItem = PlayFabManager.Offers.Find (delegate(ItemInstance instance) {
                    return instance.ItemInstanceId == offerId;
                });

                if (offerItem != null) {
                    NotificationManager.PostNotification (this, OfferExpiredNotification, offerItem);
                }
            }
        }

        // The current offer ID, or the empty string when there is none, is compared with the saved
        // one. The changed notification this posts also sets hasNewOffer through the observer
        // registered in Awake.
        var activeOffer = GetActiveOffer ();
        string activeOfferId = string.Empty;
        if (activeOffer != null) {
            activeOfferId = activeOffer.ItemInstanceId;
        }

        if (LocalUserSettings.lastActiveOffer != activeOfferId) {
            LocalUserSettings.lastActiveOffer = activeOfferId;
            NotificationManager.PostNotification (this, OfferChangedNotification, activeOfferId);
        }
    }

    /// <summary>
    /// Returns the first asset path in the bundle that contains name as a case-insensitive
    /// substring, or null when none matches.
    /// </summary>
    private static string FindAsset(AssetBundle assetBundle, string name)
    {
        string assetName = null;
        foreach (var asset in assetBundle.GetAllAssetNames ()) {
            if (asset.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) > -1) {
                assetName = asset;
                break;
            }
        }

        return assetName;
    }
       
    private static void RefreshActiveOffers()
    {
        var shouldReloadInventory = false;
        var offersToRemove = new List<ItemInstance> ();
        // Offers with no custom data are queued for removal. Offers with an empty purchaseItem are
        // left out and trigger an inventory reload. Offers with no expiration or a future
        // expiration are kept, and past-expiry offers are simply left out here.
        List<ItemInstance> allActiveOffers = PlayFabManager.Offers.FindAll(delegate(ItemInstance item) {
            var customData = PlayFabManager.GetOfferCustomData(item);
            if (customData == null) {
                offersToRemove.Add (item);
                return false;
            } else if (String.IsNullOrEmpty (customData.purchaseItem)) {
                shouldReloadInventory = true;
                return false;
            }

            if (item.Expiration == null) {
                return true;
            }

            if (item.Expiration.Value.ToUniversalTime() > DateTime.UtcNow) {
                return true;
            }

            return false;
        });

        foreach (var item in offersToRemove) {
            RemoveSpecialOffer (item);
        }

        // Push the expiring offers to the front of the list, newest first
        allActiveOffers.Sort(delegate( ItemInstance a, ItemInstance b ) {
            if (a.Expiration != null && b.Expiration == null) {
                return -1;
            }

            if (a.Expiration == null && b.Expiration != null) {
                return 1;
            }

            // Two offers of the same kind sort newest purchase first. If either purchase date is
            // missing, they compare as equal.
            if (a.PurchaseDate != null && b.PurchaseDate != null) {
                return DateTime.Compare(b.PurchaseDate.Value.ToUniversalTime(), a.PurchaseDate.Value.ToUniversalTime());
            }

            return 0;
        });

        // Remove the other expiring offers from the list if there are more than one
        if (allActiveOffers.Count > 0 && allActiveOffers [0].Expiration != null) {
            // Sorting makes the expiring offers a contiguous run at the front, so the first
            // permanent offer ends the loop. For example, [E1, E2, E3, P1] removes E2 and E3 and
            // leaves [E1, P1].
            int removeCount = 0;
            for (int i = 1; i < allActiveOffers.Count; ++i) {
                if (allActiveOffers [i].Expiration != null) {
                    ++removeCount;
                    RemoveSpecialOffer (allActiveOffers [i]);
                } else {
                    break;
                }
            }

            if (removeCount > 0) {
                allActiveOffers.RemoveRange (1, removeCount);
            }
        }

        // Always assigned a non-null array, possibly empty.
        _ActiveOffers = allActiveOffers.ToArray();
        if (shouldReloadInventory) {
            // The reload starts after the array is set, so this refresh already leaves out the
            // offers that lack a purchaseItem.
            PlayFabManager.ReloadInventory (null);
        }
    }

    private static ItemInstance[] ActiveOffers
    {
        get
        {
            return _ActiveOffers;
        }
    }

    /// <summary>
    /// Asks PlayFabManager to remove the offer. The expired notification is posted from its
    /// completion callback and only when sendExpire is true; the purchase path passes false.
    /// </summary>
    private static void RemoveSpecialOffer(ItemInstance offerItem, bool sendExpire = true) {
        Debug.LogFormat ("Forcing expiration of offer {0}", offerItem.ItemId);
        PlayFabManager.RemoveOffer (offerItem, delegate {
            if (sendExpire) {
                NotificationManager.PostNotification (null, OfferExpiredNotification, offerItem);
            }
        });
    }

    public static void ShowIfSessionThresholdAllows() {
        // The flag is set even when Show ends without opening a dialog, for example when the store
        // product is missing.
        if (CanShowOffer() && !hasDisplayedSessionThresholdOffer && SessionManager.SessionDuration > PlayFabManager.TitleData.configuration.settings.specialOfferSessionLengthThreshold) {
            Show(SpecialOfferTrigger.LongSession);
            hasDisplayedSessionThresholdOffer = true;
        }
    }

    /// <summary>
    /// Whatever the load returns is stored, so each key is loaded at most once per run.
    /// </summary>
    private static AssetBundle LoadAssetBundle (string assetBundleKey)
    {
        AssetBundle bundle = null;
        if (!cachedAssetBundles.TryGetValue(assetBundleKey, out bundle)) {
            bundle = MainMenuAssetManager.LoadStreamingAssetBundle (assetBundleKey);
            cachedAssetBundles [assetBundleKey] = bundle;
        }

        return bundle;
    }

    static OfferLimit[] _specialOfferRateLimits = null;
    static OfferLimit[] specialOfferRateLimits {
        get {
            // Read from title data while unset or empty, then sorted in place using OfferLimit's
            // own ordering. The shared index in CanShowOffer depends on that order.
            if (_specialOfferRateLimits == null || _specialOfferRateLimits.Length == 0) {
                _specialOfferRateLimits = PlayFabManager.TitleData.configuration.settings.specialOfferRateLimits;
                if (_specialOfferRateLimits != null) {
                    Array.Sort(_specialOfferRateLimits);
                }

            }

            return _specialOfferRateLimits;
        }
    }

    /// <summary>
    /// Refuses when there is no active offer or during FTUE. Otherwise each rate limit allows fewer
    /// than limit shows within the last period seconds of unscaled time.
    /// </summary>
    public static bool CanShowOffer() {
        if (ActiveOffers.Length == 0) {
            return false;
        }

        if (LocalUserSettings.isRunningFTUE) {
            return false;
        }

        if (specialOfferRateLimits != null) {
            int index = 0;
            foreach (var limit in specialOfferRateLimits) {
                // For example, at time 6000 with a period of 3600, shows before 2400 fall outside
                // the window.
                var oldestAllowedOfferShowTime = Time.unscaledTime - limit.period;

                // filter outdated
                for (; index != OfferShowTimes.Count && OfferShowTimes [index] < oldestAllowedOfferShowTime; ++index);

                if (index == OfferShowTimes.Count) {
                    // if we reached the end of the list, then we are all good
                    break;
                }

                // filter too recent show times
                if (OfferShowTimes.Count - index >= limit.limit) {
                    // With shows at [100, 5000, 5100], time 6000, period 3600 and limit 2, index
                    // stops at 1 and two shows remain in the window, so 2 >= 2 refuses.
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// handler runs on each path that opens no dialog. When a dialog opens, the handler is passed
    /// on to SpecialOfferDialog.Show instead.
    /// </summary>
    private static void Show(SpecialOfferTrigger trigger, ItemInstance offer, System.Action handler = null) {
        if (offer == null) {
            if (handler != null) {
                handler ();
            }
            return;
        }

        var customData = PlayFabManager.GetOfferCustomData (offer);
        var assetBundle = LoadAssetBundle (customData.assetBundleKey);
        var assetName = assetBundle.FindAssetPath(customData.dialogPrefab);
        // Without a matching store product there is nothing to sell, so the handler runs and no
        // dialog opens.
        var storeProduct = StoreManager.GetStoreProduct (customData.purchaseItem);
        if (storeProduct == null) {
            if (handler != null) {
                handler ();
            }
            return;
        }

        // give the user an offer as soon as they are granted it if they are not in the middle of the FTUE, DEV-4551
        if (trigger == SpecialOfferTrigger.FirstGrant && !LocalUserSettings.isRunningFTUE || trigger == SpecialOfferTrigger.Debug || trigger == SpecialOfferTrigger.Skyscraper) {
            // show a dialog
            hasNewOffer = false;
            // && binds before ||, so the FTUE check gates only FirstGrant, while Debug and
            // Skyscraper always show. These immediate shows neither check nor record the rate
            // limits.
            SpecialOfferDialog.Show (trigger, offer, customData, assetBundle, assetName, handler);
        } else if (CanShowOffer()) {
            // show a dialog only if we can
            hasNewOffer = false;
            // Only rate-limited shows are timestamped, so they alone count toward later limits.
            OfferShowTimes.Add (Time.unscaledTime);
            SpecialOfferDialog.Show(trigger, offer, customData, assetBundle, assetName, handler);
        } else if (handler != null) {
            handler ();
        }
    }

    public static void Show(SpecialOfferTrigger trigger, System.Action handler = null) {
        Show (trigger, GetActiveOffer (), handler);
    }

    /// <summary>
    /// Returns index 0 after RefreshActiveOffers' sort: the one kept expiring offer if any,
    /// otherwise a permanent offer. It returns null when the array is null or empty.
    /// </summary>
    public static ItemInstance GetActiveOffer() {
        ItemInstance offer = null;
        if (ActiveOffers != null && ActiveOffers.Length > 0) {
            offer = ActiveOffers [0];
        }

        return offer;
    }
        
}
