using System.Collections.Generic;
using PlayFab.ClientModels;

// A PlayFab store as fetched by GetStoreItems: its items with the store's own prices.
public class PlayfabStore
{
	public string storeId;
	public string catalogVersion;
	public List<StoreItem> items;

	public PlayfabStore(GetStoreItemsResult result)
	{
		storeId = result.StoreId;
		catalogVersion = result.CatalogVersion;
		items = result.Store;
	}

	// Null when the store does not sell the item.
	public StoreItem GetItem(string itemId)
	{
		return items.Find(item => item.ItemId == itemId);
	}
}
