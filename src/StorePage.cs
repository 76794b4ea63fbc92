using UnityEngine;
using PlayFab.ClientModels;

/// <summary>
/// One page of the store dialog, its soft or its hard currency store: a StoreItemButton for each
/// item of the PlayFab store named by storeId.
/// </summary>
public class StorePage : MonoBehaviour
{
	[SerializeField]
	private string storeId;

	[SerializeField]
	private StoreItemButton itemButtonPrefab;

	private void Start()
	{
		// GetStore logs a failed fetch; the page then stays empty.
		PlayFabManager.GetStore(storeId, (store, error) => {
			if (store == null || this == null) {
				return;
			}

			foreach (StoreItem storeItem in store.items) {
				StoreItemButton button = Instantiate(itemButtonPrefab, transform);
				button.storeItem = storeItem;
				button.catalogId = store.catalogVersion;
				button.storeId = store.storeId;
			}
		});
	}
}
