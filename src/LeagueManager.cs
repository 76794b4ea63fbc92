/*
 * Loads the buy-in table from the "Buyins" catalog and the game-mode configs from title data, and
 * serves both through static methods. Every static method goes through the single instance set in
 * Awake. Load starts a coroutine that waits for the catalog callback and keeps the table if one
 * came back. It then fills the game-mode lookup and calls the handler with null. The buy-in
 * accessors read buyinsTable, so they depend on Load having completed. Reward queries fetch the
 * catalog again on each call.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class LeagueManager : MonoBehaviour
{
    private const string BuyInsCatalogId = "Buyins";

    /// <summary>
    /// Stays null until a load returns a non-null table; a load that yields no table leaves the
    /// previous value in place.
    /// </summary>
    private Progression.BuyInsTable buyinsTable;

    public static BuyinDefinition currentBuyin;
    /// <summary>
    /// Recomputed on every read from currentBuyin.gameMode, so currentBuyin must be assigned before
    /// this is read.
    /// </summary>
    public static GameModeConfig currentMode { get { return GetGameModeInfo(currentBuyin.gameMode); } }

    /// <summary>
    /// Assigned in Awake; every static member dereferences it, so none may be called before this
    /// component has awoken.
    /// </summary>
    static LeagueManager sharedManager;

    private Dictionary<string, GameModeConfig> gameModeLookupTable = new Dictionary<string, GameModeConfig>();

    /// <summary>
    /// Returns null for a null or empty id. An unknown id logs a warning and gets a default
    /// GameModeConfig, which is cached under that id so later calls return the same object without
    /// warning again.
    /// </summary>
    public static GameModeConfig GetGameModeInfo(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        if (sharedManager.gameModeLookupTable != null && sharedManager.gameModeLookupTable.ContainsKey(id))
        {
            return sharedManager.gameModeLookupTable[id];
        }

        Debug.LogWarningFormat("Failed to get game mode info for mode: {0}", id);
        sharedManager.gameModeLookupTable[id] = new GameModeConfig();
        return sharedManager.gameModeLookupTable[id];
    }

    public static void Load(System.Action<string> handler)
    {
        sharedManager.StartCoroutine(sharedManager.StartLoading(handler));
    }

    public static BuyinDefinition GetBuyin(string buyinId)
    {
        return sharedManager.buyinsTable.Get(buyinId);
    }

    public static bool CanAffordBuyin(string buyinId)
    {
        BuyinDefinition buyin = sharedManager.buyinsTable.Get(buyinId);

        if (buyin == null)
        {
            return false;
        }

        double scBalance = PlayFabManager.GetCurrencyBalance("SC");
        // Cost equal to the balance counts as affordable, e.g. cost 100 with balance 100 returns
        // true.
        return (!(buyin.cost["SC"] > scBalance));
    }

    /// <summary>
    /// With no ids, returns every unlockable buy-in in the table; otherwise returns an array in the
    /// same order as the ids, holding whatever Get returns for each.
    /// </summary>
    public static BuyinDefinition[] GetBuyinDefinitions(params string[] buyinIds)
    {
        if (buyinIds == null || buyinIds.Length == 0)
        {
            return new List<BuyinDefinition>(sharedManager.buyinsTable.GetAllUnlockable().Values).ToArray();
        }

        BuyinDefinition[] buyins = new BuyinDefinition[buyinIds.Length];
        for (int i = 0; i < buyinIds.Length; i++)
        {
            buyins[i] = sharedManager.buyinsTable.Get(buyinIds[i]);
        }

        return buyins;
    }

    public static void GetRewardsForBuyin(string buyinId, System.Action<List<CatalogItem>> handler)
    {
        // Matching is by prefix, so every catalog item whose id begins with "reward.<buyinId>" is
        // included.
        string rewardID = string.Format("reward.{0}", buyinId);

        List<CatalogItem> rewards = new List<CatalogItem>();

        PlayFabManager.GetCatalogItems(BuyInsCatalogId, (GetCatalogItemsResult result, PlayFabError error) =>
        {
            if (error == null)
            {
                for (int i = 0; i < result.Catalog.Count; i++)
                {
                    if (result.Catalog[i].ItemId.StartsWith(rewardID))
                    {
                        rewards.Add(result.Catalog[i]);
                    }
                }

                // Ordinal sort by ItemId gives a stable order, which lets the overload below treat
                // the list index as a rank. On a catalog error, the handler still receives the
                // empty list.
                rewards.Sort((CatalogItem a, CatalogItem b) =>
                {
                    return string.CompareOrdinal(a.ItemId, b.ItemId);
                });
            }

            handler.Invoke(rewards);
        });
    }

    /// <summary>
    /// Rank is 1-based: rank 1 selects rewards[0]. A rank beyond the list passes null to the
    /// handler, and rank must be at least 1.
    /// </summary>
    public static void GetRewardsForBuyin(string buyinId, int rank, System.Action<CatalogItem> handler)
    {
        GetRewardsForBuyin(buyinId, (List<CatalogItem> rewards) =>
         {
             CatalogItem reward = null;
             rank--;

             if (rewards.Count > rank)
             {
                 reward = rewards[rank];
             }

             handler.Invoke(reward);
         });
    }

    private void Awake()
    {
        sharedManager = this;

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Polls once per frame until the catalog callback sets done. Only then are game modes copied
    /// from title data, where a later config with the same id overwrites an earlier one.
    /// </summary>
    IEnumerator StartLoading(System.Action<string> handler)
    {
        bool done = false;

        LoadBuyins((Progression.BuyInsTable table) =>
        {
            if (table != null)
            {
                buyinsTable = table;
            }

            done = true;
        });

        while (!done)
        {
            yield return null;
        }

        TitleData titleData = PlayFabManager.TitleData;
        foreach (var config in titleData.gameModes)
        {
            gameModeLookupTable[config.id] = config;
        }

        handler.Invoke(null);
    }

    /// <summary>
    /// A table is built whenever a result arrives, even if an error was also reported. The store
    /// request runs alongside it; its outcome is only logged and does not reach the handler.
    /// </summary>
    static void LoadBuyins(System.Action<Progression.BuyInsTable> handler)
    {
        Debug.Log("Getting buyin catalog");
        PlayFabManager.GetCatalogItems(BuyInsCatalogId, (GetCatalogItemsResult result, PlayFabError error) =>
        {
            Debug.Log("Got buyin catalog finished");
            if (error != null)
            {
                Debug.LogError(error.ErrorMessage);
            }

            Progression.BuyInsTable table = null;
            if (result != null)
            {
                table = new Progression.BuyInsTable(result);
            }

            handler.Invoke(table);
        });

        PlayFabManager.GetStore(BuyInsCatalogId, "default", (PlayfabStore store, PlayFabError err) =>
        {
            if (err == null)
            {
                Debug.Log("Successfully cached buyin store");
            }
            else
            {
                Debug.LogErrorFormat("Failed to cache buyin store: {0}", err.Error);
            }
        });
    }
}
