using PlayFab.ClientModels;

// Posted by PurchaseManager after every successful purchase.
public class PurchaseCompletedNotification
{
	public const string id = "purchaseCompleted";

	public bool IsRealMoneyPurchase;
	public CatalogItem CatalogItem;
	// Null for a special offer, which is bought by its product alone.
	public StoreItem StoreItem;
	public string Source;
	public string Trigger;
	public int Quantity = 1;

	public static void Post(bool isRealMoneyPurchase, CatalogItem catalogItem, StoreItem storeItem, string source, string trigger)
	{
		NotificationManager.PostNotification(null, id, new PurchaseCompletedNotification() {
			IsRealMoneyPurchase = isRealMoneyPurchase,
			CatalogItem = catalogItem,
			StoreItem = storeItem,
			Source = source,
			Trigger = trigger
		});
	}
}
