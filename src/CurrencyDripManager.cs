/*
 * Tracks a timed soft-currency reward held as the inventory item "currency.drip", and whether it
 * can be collected now, after a cooldown, or early by watching a rewarded video. Setup waits for
 * both PlayFab login and ad initialization. Then the item is read from PlayFabDataStore and
 * matched to a catalog entry for its reward amount. Each assignment to currencyDripItem re-fetches
 * the catalog and then recomputes state, which posts StateUpdatedNotification on change. Static
 * members expose state and collection to the UI through the sharedManager instance set in Awake.
 */
using System;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class CurrencyDripManager : MonoBehaviour
{
    /// <summary>
    /// Unknown holds until the first UpdateState; AvailableCVA means still cooling down but a
    /// rewarded video is loaded for early collection.
    /// </summary>
    public enum State
    {
        Unknown,
        Available,
        AvailableCVA,
        Cooldown
    }

    public const string StateUpdatedNotification = "CurrencyDripManager.StateUpdatedNotification";

    static CurrencyDripManager sharedManager;
    State state;
    CurrencyDripInventoryItem _currencyDripItem;
    CurrencyDripInventoryItem currencyDripItem
    {
        get { return _currencyDripItem; }
        // Each non-null assignment starts a catalog fetch whose callback copies the soft currency
        // amount and recomputes state, so state lags the assignment until the catalog arrives;
        // null clears the item without updating state.
        set
        {
            _currencyDripItem = value;
            if (value != null)
            {
                GetCurrencyDripItem((item) =>
                {
                    if (item != null)
                    {
                        _currencyDripItem.SoftCurrencyAmount = item.SoftCurrency;
                    }
                    UpdateState();
                });
            }
        }
    }
    bool playFabInitialized = false;
    bool playFabReady = false;
    bool adManagerReady = false;
    
    void GetCurrencyDripItem(Action<CurrencyDripCatalogItem> handler)
    {
        PlayFabManager.GetCatalog("CurrencyDrip", (catalogItems) =>
        {
            CurrencyDripCatalogItem foundItem = null;
            // Among CurrencyDrip items in the cohort from ABTestManager whose level is at most the
            // player's level, the highest level wins and ties keep the first seen. With levels 1,
            // 5 and 10 and player level 7, the level 5 item is chosen; null is passed when none
            // match.
            catalogItems.each((catalogItem) =>
            {
                if (catalogItem.ItemClass == "CurrencyDrip")
                {
                    var currencyDripItem = new CurrencyDripCatalogItem(catalogItem);
                    var table = ABTestManager.GetCurrencyDripTable();
                    if (currencyDripItem.customData != null && currencyDripItem.customData.cohort == table && currencyDripItem.customData.level <= ProgressionManager.Level)
                    {
                        if (foundItem == null)
                        {
                            foundItem = currencyDripItem;
                        }
                        else
                        {
                            if (foundItem.customData.level < currencyDripItem.customData.level)
                            {
                                foundItem = currencyDripItem;
                            }
                        }
                    }
                }
            });
            handler(foundItem);
        });
    }

    void Awake()
    {
        // The latest instance to wake becomes the one the static members read.
        sharedManager = this;
        DontDestroyOnLoad(gameObject);
        AdManager.onInitialized += OnAdManagerInitialized;
        PlayFabManager.onLogin += OnPlayFabLogin;
    }

    void OnDestroy()
    {
        AdManager.onInitialized -= OnAdManagerInitialized;
        PlayFabManager.onLogin -= OnPlayFabLogin;
    }

    void OnAdManagerInitialized()
    {
        adManagerReady = true;
        Initialize();
    }

    void OnPlayFabLogin()
    {
        playFabReady = true;
        Initialize();
    }

    void Initialize()
    {
        // Proceeds only after both PlayFab login and ad initialization have been reported; the
        // second of the two events triggers setup.
        if (!playFabReady || !adManagerReady)
        {
            return;
        }

        Debug.Log("CDM: Initialize");
        currencyDripItem = GetCurrencyDrip();
        // The setter updates state only after its catalog callback, so this check sees the state
        // from before this assignment.
        if (CurrentState == State.Cooldown && currencyDripItem.CVAEnabled)
        {
            Debug.Log("CDM: Requesting video");
            AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
        }
        NotificationManager.AddObserver("pfm:inventoryUpdated", (n) => {
            // Only picks up a drip item when none was found yet; later inventory changes leave the
            // current item in place.
            if (currencyDripItem == null)
            {
                Debug.Log("CDM: Inventory updated");
                currencyDripItem = GetCurrencyDrip();
            }
        });
        NotificationManager.AddObserver("rewardedVideoAvailable", (n) =>
        {
            var location = AdManager.RewardedAdLocation.CurrencyDrip;
            var adLocation = (AdManager.RewardedAdLocation)n.data;
            if (adLocation == location)
            {
                Debug.Log("CDM: RewardedVideo Available");
                UpdateState();
            }
        });
        NotificationManager.AddObserver("LocalNotificationManager.ScheduleNotification", (n) =>
        {
            if (currencyDripItem == null)
            {
                return;
            }

            // No reminder is scheduled when the drip is already collectable; otherwise it fires
            // after the remaining time, with the reward amount in the text.
            if (TimeToAvailable.TotalSeconds <= 0)
            {
                return;
            }

            string formattedSC = currencyDripItem.SoftCurrencyAmount.ToStringC();
            string localizedString = LocalizationManager.GetLocalizedString("STRING_CURRENCYDRIP_NOTIFICATION", formattedSC);
            LocalNotificationManager.CreateNotification(TimeToAvailable, localizedString, localizedString, localizedString);
        });
    }

    void UpdateState()
    {
        Debug.LogFormat("CDM: UpdateState ({0})", state);
        var previousState = state;
        // With time left, a loaded video gives AvailableCVA and none gives Cooldown, which
        // requests a video when video collection is enabled; with no time left the state is
        // Available.
        if (currencyDripItem.TimeToAvailable.TotalSeconds > 0)
        {
            var location = AdManager.RewardedAdLocation.CurrencyDrip;
            bool adAvailable = AdManager.HasIncentivizedAd(location);
            state = adAvailable ? State.AvailableCVA : State.Cooldown;
            if (currencyDripItem.CVAEnabled && state == State.Cooldown)
            {
                Debug.Log("CDM: CVAEnabled: Requesting new Ad");
                AdManager.LoadRewardedVideo(location);
            }
        }
        else
        {
            state = State.Available;
        }
        // Listeners hear only real changes, so repeated calls with the same outcome post nothing.
        if (previousState != state)
        {
            Debug.LogFormat("CDM: state updated ({0})", state);
            NotificationManager.PostNotification(StateUpdatedNotification);
        }
    }

    void Update()
    {
        // Polls each frame during cooldown so the switch to Available happens as soon as the time
        // runs out.
        if (state == State.Cooldown || state == State.AvailableCVA)
        {
            if (currencyDripItem.TimeToAvailable.TotalSeconds <= 0)
            {
                UpdateState();
            }
        }
    }

    CurrencyDripInventoryItem GetCurrencyDrip()
    {
        CurrencyDripInventoryItem item = null;
        // Null when PlayFabDataStore holds no "currency.drip" item for the player.
        var itemInstance = PlayFabDataStore.InventoryItemForId("currency.drip");
        if (itemInstance != null)
        {
            item = new CurrencyDripInventoryItem(itemInstance);
        }
        return item;
    }

    /// <summary>
    /// The static accessors read sharedManager; TimeToAvailable and SoftCurrencyAmount also need a
    /// drip item to be present.
    /// </summary>
    public static State CurrentState
    {
        get { return sharedManager.state; }
    }

    public static TimeSpan TimeToAvailable
    {
        get
        {
            return sharedManager.currencyDripItem.TimeToAvailable;
        }
    }

    public static uint SoftCurrencyAmount
    {
        get
        {
            return sharedManager.currencyDripItem.SoftCurrencyAmount;
        }
    }

    public static void Collect(Action<Rewards> handler) {
        // On an error in the call or in its result the handler is never called. On success the
        // session counters are recorded, the returned drip replaces the current one, which
        // refetches the catalog and updates state, and the inventory is reloaded after the handler
        // runs.
        PlayFabManager.CollectCurrencyDrip(sharedManager.currencyDripItem.itemInstance.ItemInstanceId, (result, error) =>
            {
                if (error != null) {
                    Debug.LogError(error);
                    return;
                }
                if (result == null || result.IsError) {
                    Debug.LogError(result == null ? "CDM: Collect failed" : result.error);
                    return;
                }
                    
                AnalyticsManager
                    .Log_CurrencyDrip_Collection("MainMenu");

                LocalUserSettings.LastCVACollectionSession = SessionManager.SessionCount;
                LocalUserSettings.LastCVACollectionMMSession = LocalUserSettings.MainMenuSessionCount;
                    
                sharedManager.currencyDripItem = new CurrencyDripInventoryItem(result.NewCurrencyDrip);
                handler(Rewards.Parse(result.VirtualCurrencies));
                PlayFabManager.ReloadInventory();
            });
    }

    public static void ShowCVA(Action<Rewards> handler)  {
        Debug.Log("CDM: ShowCVA");
        // The ad must finish without error before the reward is claimed; every failure, whether in
        // the ad, the request or its result, ends with handler(null).
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, (error, amount) => {
            if (error == null) {
                var overlay = ActivityOverlay.Show();
                Debug.Log("CDM: CollectCurrencyDripCVA");
                PlayFabManager.CollectCurrencyDripCVA(sharedManager.currencyDripItem.itemInstance.ItemInstanceId, (result, collectError) => {
                    // The overlay shown during the request is dismissed before either outcome is
                    // handled.
                    overlay.Dismiss();
                    if (collectError == null && result != null && !result.IsError) {
                        Debug.Log("CDM.ShowCVA: Rewarding CVA");
                        var rewards = Rewards.Parse(result.VirtualCurrencies);
                        sharedManager.currencyDripItem = new CurrencyDripInventoryItem(result.UpdatedCurrencyDrip);
                        AnalyticsManager
                            .Log_CurrencyDripCVA_Collection("MainMenu", true);
                        handler(rewards);
                        PlayFabManager.ReloadInventory();
                    }
                    else {
                        if (collectError != null) {
                            Debug.LogErrorFormat("CDM.ShowCVA: playfab error: {0}", collectError.ErrorMessage);
                        } else if (result != null) {
                            Debug.LogErrorFormat("CDM.ShowCVA: cloudscript error: {0}", result.error);
                        }
                        AnalyticsManager
                            .Log_CurrencyDripCVA_Collection("MainMenu", false);
                        handler(null);
                    }
                });
            } else {
                Debug.LogErrorFormat("CDM.ShowCVA: ShowIncentivizedAd Failed: {0}", error);
                handler(null);
            }
        });
    }

    [JsonObject()]
    class CurrencyDripCatalogItem
    {
        public CatalogItem catalogItem;
        public CurrencyDripCatalogItemCustomData customData;

        public CurrencyDripCatalogItem(CatalogItem catalogItem)
        {
            this.catalogItem = catalogItem;
            // customData stays null without catalog custom data, and GetCurrencyDripItem skips
            // such items.
            if (catalogItem.CustomData != null)
            {
                customData = CurrencyDripCatalogItemCustomData.Parse(catalogItem.CustomData);
            }
        }

        public uint SoftCurrency
        {
            // Needs an "SC" entry in the bundle's virtual currencies.
            get { return catalogItem.Bundle.BundledVirtualCurrencies["SC"]; }
        }
    }

    /// <summary>
    /// Opt-in serialization: only the two marked fields are read from the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class CurrencyDripCatalogItemCustomData
    {
        [JsonProperty]
        public int level;
        [JsonProperty]
        public string cohort;

        public static CurrencyDripCatalogItemCustomData Parse(string json)
        {
            return JsonConvert.DeserializeObject<CurrencyDripCatalogItemCustomData>(json);
        }
    }
}
