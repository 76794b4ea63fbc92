/*
 * Fills one banner from an offer item. SetData reads the offer's custom data and store product to
 * set the header, button, bonus badge and SC amount labels. Update rewrites the countdown every
 * frame while the offer has an expiration. With a null offer, SetData returns before touching any
 * label, and a click opens the soft-currency store instead of the special-offer dialog.
 */
using System;
using Stores;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

public class SkyscraperController : MonoBehaviour
{
	[SerializeField]
	private LocalizedText headerLabel;
	[SerializeField]
	private LocalizedText buttonLabel;
	[SerializeField]
	private TextMeshProUGUI badgeLabel;
	[SerializeField]
	private TextMeshProUGUI amountLabel;
	[SerializeField]
	private TextMeshProUGUI timeLabel;

	private ItemInstance offer;

	public void SetData(ItemInstance item)
	{
		offer = item;
		if (offer == null)
			return;
		var data = PlayFabManager.GetOfferCustomData(offer);
		var storeProduct = StoreManager.GetStoreProduct(data.purchaseItem);
		if (headerLabel != null && !String.IsNullOrEmpty(data.skyscraperHeaderKey))
		{
			headerLabel.SetKey(data.skyscraperHeaderKey);
		}
		if (buttonLabel != null && !String.IsNullOrEmpty(data.buyButtonKey))
		{
			buttonLabel.SetKey(data.buyButtonKey);
		}

		// Cleared so an offer without an expiration shows no time. Update fills it in only when
		// Expiration is set.
		timeLabel.text = String.Empty;

		string promoText = String.Empty;
		if(storeProduct != null)
			promoText = PurchaseManager.GetItemPromoText(storeProduct.catalogItem);
		if (badgeLabel != null && !String.IsNullOrEmpty(promoText))
		{
			badgeLabel.text = LocalizationManager.GetLocalizedString("STRING_OFFER_BONUS_TEXT", promoText);
		}
		uint amount = 0;
		// amountLabel is set only when the item is a bundle that grants "SC"; otherwise it keeps its
		// prefab text.
		if (amountLabel != null && storeProduct != null && storeProduct.catalogItem.Bundle != null && storeProduct.catalogItem.Bundle.BundledVirtualCurrencies.TryGetValue("SC", out amount))
		{
			amountLabel.text = amount.ToStringC();
		}
	}

	private void Update()
	{
		if (timeLabel != null && offer != null && offer.Expiration != null)
		{
			TimeSpan remaining = offer.Expiration.Value.ToUniversalTime() - DateTime.UtcNow;
			// An expired offer reads as zero instead of a negative time.
			if (remaining.TotalSeconds < 0)
				remaining = TimeSpan.Zero;
			// Hours are total hours, floored, so whole days fold into them. For example, 1 day 2h
			// 5m 9s passes 26, 5 and 9.
			timeLabel.text = LocalizationManager.GetLocalizedString("STRING_TIMEDOFFER_TIMELEFT", Mathf.FloorToInt((float)remaining.TotalHours), remaining.Minutes, remaining.Seconds);
		}
	}

	public void HandleClick()
	{
		if (offer == null)
		{
			StoreDialog.Show(StoreType.Soft, StoreTrigger.Skyscraper);
		}
		else
		{
			SpecialOfferManager.Show(SpecialOfferTrigger.Skyscraper);
		}
	}
}
