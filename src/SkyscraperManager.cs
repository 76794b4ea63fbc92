/*
 * Keeps one banner, matched to the active special offer, as a child of this object. Start and both
 * notifications rebuild it: the old instance is destroyed, a prefab is chosen, and a new one is
 * instantiated and given the offer.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class SkyscraperManager : MonoBehaviour
{
    [Serializable]
    public class SkyscraperEntry
    {
        public string id;
        public SkyscraperController prefab;

    };

    [SerializeField]
    private SkyscraperController fallbackSkyscraper;

    [SerializeField]
    private SkyscraperEntry[] prefabs;

    private SkyscraperController currentSkyscraper;

    private ItemInstance currentOffer;

    private void Start()
	{
		currentOffer = SpecialOfferManager.GetActiveOffer();
		UpdateSkyscraper();

		NotificationManager.AddObserver("SpecialOfferChanged", (n) =>
		{
			currentOffer = SpecialOfferManager.GetActiveOffer();
			UpdateSkyscraper();
		});
		NotificationManager.AddObserver("StoreManagerProductsUpdated", (n) =>
		{
			currentOffer = SpecialOfferManager.GetActiveOffer();
			UpdateSkyscraper();
		});
	}

	private void OnDestroy()
	{
		NotificationManager.RemoveObserver(this, "SpecialOfferChanged");
		NotificationManager.RemoveObserver(this, "StoreManagerProductsUpdated");
	}

	private void UpdateSkyscraper()
	{
		var prefab = fallbackSkyscraper;
		// The offer is dropped when the store is unavailable or when its purchase item has no
		// store product. Either case leaves the fallback banner with a null offer.
		if (!StoreManager.IsStoreAvailable)
		{
			currentOffer = null;
		}
		if (currentOffer != null)
		{
			var data = PlayFabManager.GetOfferCustomData(currentOffer);
			if (StoreManager.GetStoreProduct(data.purchaseItem) == null)
			{
				currentOffer = null;
			}
			else
			{
				// One-time offers and offers that name no skyscraper keep the fallback prefab. An
				// id with no matching entry does too, but the offer is still passed on.
				if (!data.oneTime && !String.IsNullOrEmpty(data.skyscraper))
				{
					var entry = Array.Find(prefabs, (item) => { return data.skyscraper == item.id; });
					if (entry != null)
						prefab = entry.prefab;
				}
			}
		}

		// Only one banner exists at a time. The previous one is destroyed before the replacement
		// is created.
		if (currentSkyscraper != null)
		{
			Destroy(currentSkyscraper.gameObject);
			currentSkyscraper = null;
		}
		currentSkyscraper = Instantiate(prefab, transform);
		currentSkyscraper.SetData(currentOffer);
	}
}
