/*
 * Indexes buy-in catalog items by item id and answers lookups and unlockable queries. The
 * constructor keeps only items of class Buyin and wraps each one in a BuyinDefinition.
 * GetAllUnlockable filters that index through ProgressionManager.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace Progression
{
    public class BuyInsTable
    {
        Dictionary<string, BuyinDefinition> lookupTable = new Dictionary<string, BuyinDefinition>();

        public BuyInsTable(GetCatalogItemsResult buyinCatalog) {
            for (int i=0;i<buyinCatalog.Catalog.Count;i++) {
                var catalogItem = buyinCatalog.Catalog[i];
				if (catalogItem.ItemClass == "Buyin")
				{
					// Uses indexer assignment, so a repeated ItemId keeps the last item instead of
					// throwing.
					lookupTable[catalogItem.ItemId] = new BuyinDefinition(catalogItem);
				}
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public BuyinDefinition Get(string id) {
            BuyinDefinition buyin;
            // A null id makes TryGetValue throw ArgumentNullException; it does not return null.
            lookupTable.TryGetValue(id, out buyin);
            return buyin;
        }

        public Dictionary<string, BuyinDefinition> GetAllUnlockable() {
            Dictionary<string, BuyinDefinition> result = new Dictionary<string, BuyinDefinition>();

            foreach (var entry in lookupTable) {
                // Ids containing "ftue" are never returned, and the rest pass only if
                // ProgressionManager.IsBuyinUnlockable accepts them. The result is a new
                // dictionary, so callers can change it without touching the index.
                if (!entry.Key.Contains ("ftue") && ProgressionManager.IsBuyinUnlockable (entry.Value)) {
                    result.Add (entry.Key, entry.Value);
                }
            }

            return result;
        }
    }
}
