/*
 * A tab whose buttons open the special offer, the soft-currency store and its insufficient-funds
 * variant, each with a debug trigger where the call accepts one.
 */
using UnityEngine;

public class DebugConsoleOffersTab : DebugConsoleTabPanel {

	public void ShowNewUserOffer ()
    {
        SpecialOfferManager.Show(SpecialOfferTrigger.Debug);
	}

    public void ShowStore()
    {
        StoreDialog.Show(StoreType.Soft, StoreTrigger.Debug, null);
    }

    public void ShowInsufficientFundsStore()
    {
        StoreDialog.ShowInsufficientFunds(StoreType.Soft, null);
    }
}
