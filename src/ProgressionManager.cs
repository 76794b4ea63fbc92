/*
 * A static front for the player's level and XP, which are read as the "LV" and "XP" virtual
 * currency balances. It also wraps an UnlockTable built from the Experience store and catalog.
 * Load tries to build the table up to three times, then reports an error string or null. Most
 * properties are recomputed on each read by combining current balances with the table, so they
 * require a successful Load. Level-ups go through the table and post the XP and level
 * notifications on success. Awake also re-posts the XP notification whenever a currency update
 * concerns XP.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class ProgressionManager : MonoBehaviour
{
    public const string LevelUpdatedNotification = "ProgressionManager.LevelUpdatedNotification";
    public const string XpUpdatedNotification = "ProgressionManager.XpUpdatedNotification";
    private const string ExperienceCatalogId = "Experience";
    private const string BuyInsCatalogId = "Buyins";

    private Progression.UnlockTable unlockTable;

    static ProgressionManager sharedManager;

    public static int Level
    {
        get
        {
            return PlayFabManager.GetCurrencyBalance("LV");
        }
    }

    public static int XP
    {
        get
        {
            return PlayFabManager.GetCurrencyBalance("XP");
        }
    }

    /// <summary>
    /// The XP price of the store item for Level + 1, clamped by the table near the top level.
    /// </summary>
    public static int NextLevelXP
    {
        get
        {
            return sharedManager.unlockTable.CostToLevelUp(Level);
        }
    }

    /// <summary>
    /// Negative once XP exceeds the requirement.
    /// </summary>
    public static int RemainingNextLevelXP
    {
        get
        {
            return NextLevelXP - XP;
        }
    }

    public static bool IsReadyToLevelUp
    {
        get
        {
            return (XP >= NextLevelXP);
        }
    }

    public static float CurrentLevelProgress
    {
        get
        {
            // The ratio is capped at 1: 150 of 200 XP gives 0.75, and 250 of 200 gives 1.
            return Mathf.Min(1.0f, ((float)XP) / NextLevelXP);
        }
    }

    public static string[] UnlockedLeagues
    {
        get
        {
            return sharedManager.unlockTable.UnlockedLeagues(Level);
        }
    }

    /// <summary>
    /// UnlockedLeagues is ordered lowest first, so the last element is the highest. At least one
    /// league must be unlocked, or the index becomes -1.
    /// </summary>
    public static string HighestUnlockedLeagueId
    {
        get
        {
            string[] leagues = UnlockedLeagues;
            return leagues[leagues.Length - 1];
        }
    }

    public static string HighestUnlockedBuyin
    {
        get
        {
            BuyinDefinition[] buyins = UnlockedBuyins;
            return buyins[buyins.Length - 1].id;
        }
    }

    /// <summary>
    /// Scans from the highest unlocked buy-in downward and returns the first one whose SC cost is
    /// within the balance, or null if none is.
    /// </summary>
    public static string HighestAffordableBuyin
    {
        get
        {
            string highestAffordableBuyin = null;

            BuyinDefinition[] buyins = UnlockedBuyins;
            for (int i = buyins.Length - 1; i >= 0; i--)
            {
                if (buyins[i].cost["SC"] <= PlayFabManager.GetCurrencyBalance("SC"))
                {
                    highestAffordableBuyin = buyins[i].id;
                    break;
                }
            }

            return highestAffordableBuyin;
        }
    }

    public static BuyinDefinition[] UnlockedBuyins
    {
        get
        {
            string[] buyinIds = sharedManager.unlockTable.UnlockedBuyins(Level);
            // If no buy-ins are unlocked, the empty id array makes GetBuyinDefinitions return
            // every unlockable buy-in instead.
            return LeagueManager.GetBuyinDefinitions(buyinIds);
        }
    }

    /// <summary>
    /// Matches by id with a linear scan, rebuilding UnlockedBuyins on each call.
    /// </summary>
    public static bool IsBuyinUnlocked(BuyinDefinition buyin)
    {
        BuyinDefinition[] unlockedBuyins = UnlockedBuyins;
        bool isUnlocked = false;
        for (int i = 0; i < unlockedBuyins.Length; i++)
        {
            if (buyin.id == unlockedBuyins[i].id)
            {
                isUnlocked = true;
                break;
            }
        }

        return isUnlocked;
    }

    public static int GetBuyinUnlockLevel(BuyinDefinition buyin)
    {
        return sharedManager.unlockTable.LevelForBuyin(buyin.id);
    }

    public static bool IsBuyinUnlockable(BuyinDefinition buyin)
    {
        return sharedManager.unlockTable.LevelForBuyin(buyin.id) != int.MaxValue;
    }

    public static void Load(System.Action<string> handler)
    {
        sharedManager.StartCoroutine(sharedManager.StartLoading(handler));
    }

    public static void LevelUp(System.Action<Rewards, string> handler)
    {
        // Level and XP are read at call time. Notifications are posted only when no error came
        // back; the handler is optional.
        sharedManager.unlockTable.LevelUp(Level, XP, (Rewards rewards, string error) =>
        {
            if (error == null)
            {
                NotificationManager.PostNotification(XpUpdatedNotification);
                NotificationManager.PostNotification(LevelUpdatedNotification);
            }

            if (handler != null)
            {
                handler.Invoke(rewards, error);
            }
        });
    }

    public static Rewards LevelUpRewards
    {
        get
        {
            return sharedManager.unlockTable.RewardsToLevelUp(Level);
        }
    }

    public static string[] GetBuyinsForLeague(LeagueDefinition league)
    {
        return sharedManager.unlockTable.BuyinsForLeague(league.id);
    }

    private void Awake()
    {
        sharedManager = this;

        DontDestroyOnLoad(gameObject);

        NotificationManager.AddObserver("CurrencyUpdatedNotification", (Notification n) =>
        {
            CurrencyUpdatedNotification currencyUpdatedNotification = n.data as CurrencyUpdatedNotification;

            if (currencyUpdatedNotification.IsXP)
            {
                NotificationManager.PostNotification(XpUpdatedNotification);
            }
        });
    }



    /// <summary>
    /// Makes up to three attempts, each waiting frame by frame for its callback, and stops early
    /// once a table is stored. The handler gets null on success or the error text after three
    /// failures.
    /// </summary>
    System.Collections.IEnumerator StartLoading(System.Action<string> handler)
    {
        int count = 0;

        while (unlockTable == null && count < 3)
        {
            bool done = false;
            count++;
            LoadUnlockTable((Progression.UnlockTable table) =>
            {
                if (table != null)
                {
                    unlockTable = table;
                }

                done = true;
            });

            while (!done)
            {
                yield return null;
            }
        }

        handler.Invoke((unlockTable == null) ? "Could not load the progression system" : null);
    }

    /// <summary>
    /// The catalog is requested only after the store succeeds, and both are needed to build the
    /// table. The store id comes from the A/B test manager.
    /// </summary>
    static void LoadUnlockTable(System.Action<Progression.UnlockTable> handler)
    {
        var storeRequest = new GetStoreItemsRequest
        {
            CatalogVersion = ExperienceCatalogId,
            StoreId = ABTestManager.GetUnlockTableIdentifier(),
        };

        PlayFabManager.GetStoreItems(storeRequest, (GetStoreItemsResult getStoreItemsResult, PlayFabError getStoreItemsError) =>
        {
            if (getStoreItemsError != null)
            {
                Debug.LogError(getStoreItemsError.ErrorMessage);
                handler.Invoke(null);
            }
            else
            {
                PlayFabManager.GetCatalogItems(ExperienceCatalogId, (GetCatalogItemsResult getCatalogItemsResult, PlayFabError getCatalogItemsError) =>
                {
                    Progression.UnlockTable table = null;
                    if (getCatalogItemsError != null)
                    {
                        Debug.LogError(getCatalogItemsError.ErrorMessage);
                    }
                    else
                    {
                        table = new Progression.UnlockTable(getStoreItemsResult, getCatalogItemsResult);
                    }
                    handler.Invoke(table);
                });
            }
        });
    }
}
