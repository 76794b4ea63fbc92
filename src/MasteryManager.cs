/*
 * Tracks mastery per location. Points are the remaining uses of the inventory item
 * "MasteryPoint.<location>", and the level is a statistic capped at 99. Per-level point thresholds
 * and coin rewards come from a mastery bundle in the Buyins catalog. Awake listens for
 * "playfabLogin" and starts a coroutine that requests one bundle per location in title data,
 * setting initialized once every callback has run. Before that, the points, level and threshold
 * getters log an error and return 0, or 999999 for thresholds so nothing counts as complete.
 * Overloads without a location use the current location's name.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class MasteryManager : MonoBehaviour
{

    private const string MasteryPointIDTemplate = "MasteryPoint.{0}";
    /// <summary>
    /// The bundle id depends on the mastery A/B cohort. With cohort "v" and location "x", the id is
    /// "MasteryBundle.v.x"; with no cohort it is "MasteryBundle.x".
    /// </summary>
    private static string MasteryBundleIDTemplate { get {
            var variant = ABTestManager.MasteryCohort();
            if(variant == null)
            {
                return "MasteryBundle.{0}";
            }
            else
            {
                return "MasteryBundle." + variant + ".{0}";
            } } }
    private static string MasteryLevelIDTemplate { get { return "MasteryLevel.{0}"; } }
    private const string BuyInsCatalogId = "Buyins";

    private static MasteryManager sharedManager;

    /// <summary>
    /// Per location, an array indexed by mastery level holding the points needed to reach the next
    /// level.
    /// </summary>
    private Dictionary<string, int[]> unlockTable = new Dictionary<string, int[]>();
    /// <summary>
    /// Per location, the SC amount bundled in that location's mastery bundle.
    /// </summary>
    private Dictionary<string, int> rewardTable = new Dictionary<string, int>();

    /// <summary>
    /// Set only after a callback has returned for every location; the getters check it before doing
    /// anything else.
    /// </summary>
    private bool initialized = false;

    public static int GetMasteryPoints()
    {
        return GetMasteryPoints(LocationManager.currentLocation.name);
    }

    public static int GetMasteryPoints(string location)
    {
        if (!sharedManager || !sharedManager.initialized)
        {
            Debug.LogError("MasteryManager.GetMasteryPoints failed: MasteryManager not initialized");
            return 0;
        }

        ItemInstance masteryItem = PlayFabDataStore.InventoryItemForId(GetMasteryPointName(location));
        // A missing item, or one without a uses count, counts as 0 points.
        if(masteryItem == null || !masteryItem.RemainingUses.HasValue)
        {
            return 0;
        }

        return masteryItem.RemainingUses.Value;
    }

    public static int GetMasteryLevel()
    {
        return GetMasteryLevel(LocationManager.currentLocation.name);
    }

    public static int GetMasteryLevel(string location)
    {
        if (!sharedManager || !sharedManager.initialized)
        {
            Debug.LogError("MasteryManager.GetMasteryLevel failed: MasteryManager not initialized");
            return 0;
        }

        string statisticName = string.Format(MasteryLevelIDTemplate, location);
        return Mathf.Min(PlayFabManager.GetStatistic(statisticName), 99);
    }

    public static int GetNextMasteryLevelPoints()
    {
        return GetNextMasteryLevelPoints(LocationManager.currentLocation.name);
    }

    public static int GetNextMasteryLevelPoints(string location)
    {
        if (!sharedManager || !sharedManager.initialized)
        {
            Debug.LogError("MasteryManager.GetNextMasteryLevelPoints failed: MasteryManager not initialized");
            return 999999; //To prevent things from completing if there's an error
        }

        if (!sharedManager.unlockTable.ContainsKey(location) || sharedManager.unlockTable[location] == null || sharedManager.unlockTable[location].Length == 0)
        {
            Debug.LogErrorFormat("MasteryManager.GetNextMasteryLevelPoints failed: No unlock table found for location {0}", location);
            return 999999;
        }

        // The level is clamped to the last index, so levels past the table reuse its final
        // threshold. For example, a 5-entry table at level 7 reads index 4.
        int level = Mathf.Min(GetMasteryLevel(location), sharedManager.unlockTable[location].Length - 1);
        return sharedManager.unlockTable[location][level];
    }

    public static int GetNextMasteryLevelRemainingPoints()
    {
        return GetNextMasteryLevelRemainingPoints(LocationManager.currentLocation.name);
    }

    /// <summary>
    /// Negative when points already exceed the threshold. If the threshold lookup fails, its 999999
    /// makes the result large and positive.
    /// </summary>
    public static int GetNextMasteryLevelRemainingPoints(string location)
    {
        return GetNextMasteryLevelPoints(location) - GetMasteryPoints(location);
    }

    public static string GetMasteryPointName()
    {
        return GetMasteryPointName(LocationManager.currentLocation.name);
    }

    public static string GetMasteryPointName(string location)
    {
        return string.Format(MasteryPointIDTemplate, location);
    }

    public static int GetNextMasteryLevelCoinReward()
    {
        return GetNextMasteryLevelCoinReward(LocationManager.currentLocation.name);
    }

    /// <summary>
    /// Unlike the other getters this does not check initialized; it returns 0 until the location's
    /// SC reward has been stored.
    /// </summary>
    public static int GetNextMasteryLevelCoinReward(string location)
    {
        if (sharedManager.rewardTable != null && sharedManager.rewardTable.ContainsKey(location))
        {
            return sharedManager.rewardTable[location];
        }

        return 0;
    }

    private void Awake()
    {
        sharedManager = this;

        DontDestroyOnLoad(gameObject);

        // Every login notification starts another load coroutine, which refills the tables in
        // place.
        NotificationManager.AddObserver("playfabLogin", (Notification notification) =>
        {
            StartCoroutine(LoadUnlockTable());
        });
    }

    private System.Collections.IEnumerator LoadUnlockTable()
    {
        LocationEntry[] locationEntries = PlayFabManager.TitleData.locations;
        int doneCount = 0;

        for (int i = 0; i < locationEntries.Length; i++)
        {
            string location = locationEntries[i].name;
            // location is a fresh local in each iteration, so each callback writes under its own
            // location key.
            PlayFabManager.GetCatalogItem(BuyInsCatalogId, string.Format(MasteryBundleIDTemplate, location), (CatalogItem catalogItem) =>
            {
                if (catalogItem.Bundle.BundledVirtualCurrencies.ContainsKey("SC"))
                {
                    rewardTable[location] = (int)catalogItem.Bundle.BundledVirtualCurrencies["SC"];
                }

                // Only unlockCosts is kept from the JSON custom data. A bundle without custom data
                // leaves no unlock table for that location, and GetNextMasteryLevelPoints then
                // returns 999999.
                if (catalogItem.CustomData != null && !string.IsNullOrEmpty(catalogItem.CustomData))
                {

                    unlockTable[location] = JsonUtility.FromJson<Mastery.Map>(catalogItem.CustomData).unlockCosts;
                }

                // Incremented whatever the bundle contains, so the wait below counts callbacks,
                // not successful parses.
                doneCount += 1;
            });
        }

        while (doneCount < locationEntries.Length)
        {
            yield return null;
        }

        initialized = true;
    }
}
