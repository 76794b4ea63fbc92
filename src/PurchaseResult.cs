using PlayFab.ClientModels;

// The outcome of a PurchaseManager purchase.
public class PurchaseResult
{
	public enum Error
	{
		None,
		Unknown,
		HttpServerDown,
		HttpClientError,
		PfAccountBanned,
		InsuffientFunds
	}

	public string ErrorMessage;
	public Error ErrorType;
	public bool isSuccess;
	public bool isCancelled;
	// The payment is still pending with the store; the goods come later.
	public bool inProgress;
	// What the item grants; set on success.
	public CatalogItemBundleInfo bundleInfo;

	// As with StorePurchaseResult, only a message makes an error.
	public bool isError {
		get {
			return ErrorMessage != null;
		}
	}
}
