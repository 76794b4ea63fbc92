/*
 * Indexes the Experience store and catalog so progression questions can be answered locally. The
 * constructor maps each store item by id, by the level in its unlock custom data, and by any
 * buy-in or league it rewards. It also maps catalog items by id to supply bundled SC. Most queries
 * walk levelLookupTable down from a level to 1, or up from a level, so every level in that range
 * needs an entry. LevelUp is the only method that contacts the server; it buys the next level's
 * store item with XP.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;
using Newtonsoft.Json;

namespace Progression
{
    internal class UnlockTable
    {
        GetStoreItemsResult store;
        Dictionary<string, CatalogItem> catalogItemLookupTable = new Dictionary<string, CatalogItem>();
        Dictionary<string, StoreItem> storeItemLookupTable = new Dictionary<string, StoreItem>();
        /// <summary>
        /// Keyed by the custom-data level. A later store item with the same level, buy-in or league
        /// replaces an earlier one in these maps.
        /// </summary>
        Dictionary<int, StoreItem> levelLookupTable = new Dictionary<int, StoreItem>();
        Dictionary<string, StoreItem> leagueLookupTable = new Dictionary<string, StoreItem>();
        Dictionary<string, StoreItem> buyinLookupTable = new Dictionary<string, StoreItem>();

        public UnlockTable(GetStoreItemsResult store, GetCatalogItemsResult catalog)
        {
            this.store = store;

            var unlocks = catalog.Catalog;
            for (int i = 0; i < unlocks.Count; i++)
            {
                catalogItemLookupTable[unlocks[i].ItemId] = unlocks[i];
            }

            for (int i = 0; i < store.Store.Count; i++)
            {
                StoreItem item = store.Store[i];
                storeItemLookupTable[item.ItemId] = item;
                var customData = item.UnlockCustomData();
                levelLookupTable[customData.level] = item;

                if (customData.rewards != null && customData.rewards.buyin != null)
                {
                    buyinLookupTable[customData.rewards.buyin] = item;
                }

                if (customData.rewards != null && customData.rewards.league != null)
                {
                    leagueLookupTable[customData.rewards.league] = item;
                }
            }
        }

        /// <summary>
        /// Counts catalog items, not store items.
        /// </summary>
        public int TotalLevels
        {
            get
            {
                return catalogItemLookupTable.Count;
            }
        }

        /// <summary>
        /// Walks from level down to 1 and returns the first league reward found, which is the
        /// league unlocked at the highest level not above level. Returns null if none is found.
        /// </summary>
        public string LeagueForLevel(int level)
        {
            StoreItem item;
            string id = null;

            for (int i = level; i > 0; i--)
            {
                item = levelLookupTable[i];
                var customData = item.UnlockCustomData();
                if (customData.rewards != null && customData.rewards.league != null)
                {
                    id = customData.rewards.league;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Uses the item for currentLevel + 1 and its XP price. Without enough XP, the handler gets
        /// (null, "Not enough XP") with no server call. Otherwise the item is bought for exactly
        /// that price. The handler then gets the rewards with SC filled from the catalog bundle,
        /// plus the error message, which is null on success.
        /// </summary>
        public void LevelUp(int currentLevel, int currentXP, System.Action<Rewards, string> handler)
        {
            StoreItem item = levelLookupTable[currentLevel + 1];
            var customData = item.UnlockCustomData();
            // A level with no rewards in its custom data still yields an empty Rewards object
            // rather than null.
            Rewards rewards = new Rewards();
            if (customData.rewards != null)
            {
                rewards = customData.rewards;
            }

            int requiredXP = (int)item.VirtualCurrencyPrices["XP"];
            if (currentXP >= requiredXP)
            {
                PlayFabManager.PurchaseItem(item.ItemId, store.CatalogVersion, store.StoreId, VirtualCurrencyPrice.GetXP(requiredXP), (ItemInstance[] items, PlayFabError error) =>
                {
                    string errorMessage = null;

                    if (error != null)
                    {
                        UnityEngine.Debug.LogError(error);

                        errorMessage = error.ErrorMessage;
                    }
                    if (catalogItemLookupTable.ContainsKey(item.ItemId))
                    {
                        var catalogItem = catalogItemLookupTable[item.ItemId];
                        rewards.SC = catalogItem.Bundle.BundledVirtualCurrencies["SC"];
                    }
                    else
                    {
                        UnityEngine.Debug.LogErrorFormat("Item {0} does not exist in Experience catalog", item.ItemId);
                    }

                    handler.Invoke(rewards, errorMessage);
                });
            }
            else
            {
                handler.Invoke(null, "Not enough XP");
            }
        }

        /// <summary>
        /// Clamps to Count - 1. With 10 entries, requests for level 10 or higher read key 9.
        /// </summary>
        StoreItem LevelUpStoreItem(int level)
        {
            if (level >= levelLookupTable.Count)
            {
                level = levelLookupTable.Count - 1;
            }

            return levelLookupTable[level];
        }

        /// <summary>
        /// The XP price of the next level's item; at the top of the table it repeats the clamped
        /// item's price.
        /// </summary>
        public int CostToLevelUp(int currentLevel)
        {
            StoreItem item = LevelUpStoreItem(currentLevel + 1);
            return (int)item.VirtualCurrencyPrices["XP"];
        }

        /// <summary>
        /// No clamping here. The rewards are parsed from the catalog item, not from the store
        /// custom data.
        /// </summary>
        public Rewards RewardsToLevelUp(int currentLevel)
        {
            var levelUpItem = levelLookupTable[currentLevel + 1];
            var catalogItem = catalogItemLookupTable[levelUpItem.ItemId];
            return Rewards.Parse(catalogItem);
        }

        /// <summary>
        /// Collects league rewards from the clamped level down to 1, then reverses them so the
        /// lowest-level league comes first and the highest comes last.
        /// </summary>
        public string[] UnlockedLeagues(int level)
        {
            List<string> leagues = new List<string>();

            if (level >= levelLookupTable.Count)
            {
                level = levelLookupTable.Count - 1;
            }

            for (int i = level; i > 0; i--)
            {
                StoreItem item = LevelUpStoreItem(i);
                var customData = item.UnlockCustomData();
                if (customData.rewards != null && customData.rewards.league != null)
                {
                    leagues.Add(customData.rewards.league);
                }
            }

            leagues.Reverse();
            return leagues.ToArray();
        }

        /// <summary>
        /// Same walk for buy-in rewards, reversed so the last element is the highest-level buy-in.
        /// </summary>
        public string[] UnlockedBuyins(int level)
        {
            List<string> buyins = new List<string>();

            if (level >= levelLookupTable.Count)
            {
                level = levelLookupTable.Count - 1;
            }

            for (int i = level; i > 0; i--)
            {
                StoreItem item = levelLookupTable[i];
                var customData = item.UnlockCustomData();
                if (customData.rewards != null && customData.rewards.buyin != null)
                {
                    buyins.Add(customData.rewards.buyin);
                }
            }

            buyins.Reverse();
            return buyins.ToArray();
        }

        /// <summary>
        /// Starts at the level that unlocks the league and gathers buy-ins upward, including that
        /// level's own, until a level rewards a different league. For example, league A at level 3,
        /// buy-ins at levels 3 and 5, and league B at level 6 give [buy-in 3, buy-in 5]. An unknown
        /// league returns null.
        /// </summary>
        public string[] BuyinsForLeague(string league)
        {
            string[] buyins = null;

            if (leagueLookupTable.ContainsKey(league))
            {
                List<string> list = new List<string>();

                StoreItem item = leagueLookupTable[league];
                int level = item.UnlockCustomData().level;
                for (int i = level; i < levelLookupTable.Count; i++)
                {
                    item = levelLookupTable[i];
                    var customData = item.UnlockCustomData();
                    if (customData.rewards != null)
                    {
                        if (customData.rewards.league != null && customData.rewards.league != league)
                        {
                            break;
                        }

                        if (customData.rewards.buyin != null)
                        {
                            list.Add(customData.rewards.buyin);
                        }
                    }
                }

                buyins = list.ToArray();
            }

            return buyins;
        }

        /// <summary>
        /// int.MaxValue marks a buy-in that no level unlocks; IsBuyinUnlockable tests for exactly
        /// this value.
        /// </summary>
        public int LevelForBuyin(string buyinId)
        {
            if (!buyinLookupTable.ContainsKey(buyinId))
            {
                return int.MaxValue;
            }

            StoreItem item = buyinLookupTable[buyinId];
            var customData = item.UnlockCustomData();
            return customData.level;
        }
    }
}
