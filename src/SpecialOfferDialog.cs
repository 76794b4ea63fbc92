/*
 * Special-offer popup built from an asset-bundle prefab after screen transitions. It fills the
 * button, body, badge and currency texts from the offer's custom data and store product, shows a
 * countdown while the offer has an expiry, and runs the purchase as a coroutine. The fields are
 * assigned in the transition callback before Start reads them. On a successful purchase the canvas
 * is hidden while any reward animation plays, and the Dismiss override calls the optional handler.
 */
using System;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpecialOfferDialog : PresentableGameObject {
    [SerializeField]
    private TMP_Text offerBodyText;
    [SerializeField]
    private TMP_Text offerAmountText;
    [SerializeField]
    private TMP_Text offerBadgeText;
    [SerializeField]
    private TMP_Text offerButtonText;

    [SerializeField]
    private GameObject timeRemainingFrame;
    [SerializeField]
    private TMP_Text timeRemainingText;

    private Action completionHandler = null;
    private SpecialOfferTrigger trigger;
    private ItemInstance offer;
    private OfferCustomData customData;

    /// <summary>
    /// The CouldntMatchmakeIntoL1 trigger gets the insufficient-funds transition; every other
    /// trigger gets the standard one. Either way, _Show runs when the transition calls back.
    /// </summary>
    public static void Show(SpecialOfferTrigger trigger, ItemInstance offer, OfferCustomData customData, AssetBundle assetBundle, string prefabPath, Action handler = null) {

        if (trigger == SpecialOfferTrigger.CouldntMatchmakeIntoL1) {
            AppVfxManager.ShowTransitionInsufficientFunds(() => {
                _Show(trigger, offer, customData, assetBundle, prefabPath, handler);
            });
        }
        else {
            AppVfxManager.ShowTransition(() => {
                _Show(trigger, offer, customData, assetBundle, prefabPath, handler);
            });
        }

    }

    /// <summary>
    /// Runs a further standard transition, then loads the prefab from the given bundle and path and
    /// instantiates it.
    /// </summary>
    private static void _Show(SpecialOfferTrigger trigger, ItemInstance offer, OfferCustomData customData, AssetBundle assetBundle, string prefabPath, Action handler = null) {

        AppVfxManager.ShowTransition(() => {
            GameObject prefab = assetBundle.LoadAsset<GameObject>(prefabPath);
            GameObject prefabInstance = Instantiate(prefab);
            SpecialOfferDialog dialog = prefabInstance.GetComponent<SpecialOfferDialog>();

            // Assigned right after Instantiate, ahead of Start, which reads customData without a
            // null check.
            dialog.trigger = trigger;
            dialog.offer = offer;
            dialog.customData = customData;
            dialog.completionHandler = handler;
        });
    }


    /// <summary>
    /// Every label is optional, and a missing reference just skips its text.
    /// </summary>
    private void Start() {

        if (offerButtonText != null) {
            // A custom buy-button key wins. Otherwise the store-header string is shown, and the
            // price replaces it further down when a store product exists.
            if (!string.IsNullOrEmpty(customData.buyButtonKey)) {
                offerButtonText.text = LocalizationManager.GetLocalizedString(customData.buyButtonKey);
            }
            else {
                offerButtonText.text = LocalizationManager.GetLocalizedString("STRING_OFFER_STORE_HEADER");
            }
        }

        if (offerBodyText != null) {
            offerBodyText.text = LocalizationManager.GetLocalizedString(customData.bodyTextKey);
        }

        // When the product is null, the badge, amount and price texts are left as they are in the
        // prefab.
        StoreProduct storeProduct = StoreManager.GetStoreProduct(customData.purchaseItem);

        if (offerBadgeText != null && storeProduct != null) {
            string badgeTextAmount = PurchaseManager.GetItemPromoText(storeProduct.catalogItem);

            offerBadgeText.text = LocalizationManager.GetLocalizedString("STRING_OFFER_BONUS_TEXT", badgeTextAmount);
        }

        UInt32 currency = 0;
        // The amount is set only when the item is a bundle that contains soft currency under "SC".
        if (offerAmountText != null && storeProduct != null && storeProduct.catalogItem.Bundle != null && storeProduct.catalogItem.Bundle.BundledVirtualCurrencies.TryGetValue("SC", out currency)) {
            offerAmountText.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", currency.ToStringC());
        }

        // The countdown frame starts hidden; Update shows it only for an offer with an expiry.
        if (timeRemainingFrame != null) {
            timeRemainingFrame.SetActive(false);
        }

        // Runs after the store-header text above, so with no custom key the price replaces it.
        if (offerButtonText != null && storeProduct != null && string.IsNullOrEmpty(customData.buyButtonKey)) {
            offerButtonText.text = storeProduct.priceString;
        }

    }


    /// <summary>
    /// Each frame, recomputes the time left from the expiry converted to UTC, and dismisses the
    /// dialog once that reaches zero or less.
    /// </summary>
    private void Update() {
        if (timeRemainingFrame != null && timeRemainingText != null && offer != null && offer.Expiration.HasValue) {
            timeRemainingFrame.SetActive(true);
            TimeSpan timeSpan = offer.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
            if (timeSpan.TotalSeconds <= 0) {
                Dismiss();
            }
            // Hours come from the floored total, not the hours component. For example, 1 day, 2
            // hours and 5 minutes left shows as 26 hours, 5 minutes, 0 seconds.
            timeRemainingText.text = LocalizationManager.GetLocalizedString("STRING_TIMEDOFFER_TIMELEFT", Mathf.FloorToInt((float)timeSpan.TotalHours), timeSpan.Minutes, timeSpan.Seconds);
        }
    }
    public void Purchase() {
        StartCoroutine(HandlePurchase());
    }

    /// <summary>
    /// Polls once a frame until the purchase callback sets done, then closes the overlay before
    /// handling the result.
    /// </summary>
    private IEnumerator HandlePurchase() {
        PurchaseResult purchaseResult = null;
        bool done = false;
        ActivityOverlay overlay = ActivityOverlay.Show();
        PurchaseManager.MakeSpecialOfferPurchase(trigger.ToString(), offer, customData, (PurchaseResult result) => {
            purchaseResult = result;
            done = true;
        });
        while (!done) {
            yield return null;
        }
        overlay.Dismiss();
        // Cancelled, error and in-progress results all leave the dialog open with an error shown.
        if (purchaseResult.isCancelled) {
            ErrorDialog.Show(LocalizationManager.GetLocalizedString("STRING_OFFER_PURCHASE_CANCELLED"));
            yield break;
        }
        else if (purchaseResult.isError) {
            ErrorDialog.Show(purchaseResult.ErrorMessage);
        }
        else if (purchaseResult.inProgress) {
            ErrorDialog.Show("An error occurred: cannot support InProgress purchase transactions");
        }
        else if (purchaseResult.isSuccess) {
            // The canvas is hidden rather than dismissed so this coroutine keeps running through
            // the reward animation. An item that is no bundle shows none; a bundle must carry an
            // "SC" entry, or the indexer throws.
            GetComponent<Canvas>().enabled = false;
            if (purchaseResult.bundleInfo != null) {
                yield return MainMenuVfxManager.ShowCashReward((int)purchaseResult.bundleInfo.BundledVirtualCurrencies["SC"], null);
            }
            Dismiss();
        }
    }

    /// <summary>
    /// Calls the optional handler before closing; the expiry path and the purchase path both come
    /// through here.
    /// </summary>
    public override void Dismiss() {

        if (completionHandler != null) {
            completionHandler();
        }

        base.Dismiss();
    }

}
