/*
 * Builds one store entry from its PlayFab catalog item and runs its purchase when clicked. Start
 * fetches the catalog item, so storeItem must be set before then; the callback fills description,
 * crossout, image, flag and price. A click routes to a real-money or virtual-currency purchase,
 * and on success plays the purchase effect with the SC amount and calls onPurchaseComplete.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TMPro;
using PlayFab.ClientModels;
using Stores;

[RequireComponent(typeof(Button))]
public class StoreItemButton : MonoBehaviour
{
	[SerializeField]
	private StoreItemButtonConfig config;

	[SerializeField]
	private Image itemImage;

	[SerializeField]
	private TMP_Text descriptionLabel;

	[SerializeField]
	private GameObject crossoutContainer;

	[SerializeField]
	private TMP_Text crossoutDescriptionLabel;

	[SerializeField]
	private TMP_Text priceLabel;

	[SerializeField]
	private Transform flagAnchor;

	[NonSerialized]
	public string catalogId;

	[NonSerialized]
	public string storeId;

	[NonSerialized]
	public StoreItem storeItem;

	[NonSerialized]
	public string source = "UnknownSource";

	[NonSerialized]
	public string trigger = "UnknownTrigger";

	public Action onPurchaseComplete;

	private StoreDialog dialog = null;

	private void Awake()
	{
		//Tries to grab the parent storeDialog if this is a button in a store.
		dialog = GetComponentInParent<StoreDialog>();
	}

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(Purchase);

		PlayFabManager.GetDefaultCatalogItem(storeItem.ItemId, catalogItem => {
			descriptionLabel.text = catalogItem.DisplayName;
			try {
				// A numeric DisplayName such as 1000 is reformatted with ToStringC; other text
				// stays as the raw name and only logs an error.
				int amount = int.Parse(catalogItem.DisplayName);
				descriptionLabel.text = amount.ToStringC();
			}
			catch (Exception e) {
				Debug.LogErrorFormat("StoreItemButton: Could not parse catalog item description {0} to an integer: {1}", catalogItem.DisplayName, e.Message);
			}

			// A fresh instance is used when CustomData is null, so the fields below are read from
			// an object in either case.
			PlayFab.CatalogItemCustomData catalogItemCustomData = new PlayFab.CatalogItemCustomData();
			if (catalogItem.CustomData != null) {
				catalogItemCustomData = PlayFab.CatalogItemCustomData.Parse(catalogItem.CustomData);
			}
			
			//Setup the crossout description, if provided.
			if (crossoutContainer != null) {
				// The container shows only for non-empty crossoutText, which gets the same numeric
				// reformatting as the description.
				if(!string.IsNullOrEmpty(catalogItemCustomData.crossoutText)) {
					crossoutContainer.SetActive(true);
					crossoutDescriptionLabel.text = catalogItemCustomData.crossoutText;
					try {
						int amount = int.Parse(catalogItemCustomData.crossoutText);
						crossoutDescriptionLabel.text = amount.ToStringC();
					}
					catch (Exception e) {
						Debug.LogErrorFormat("StoreItemButton: Could not parse crossoutText {0} to an integer: {1}", catalogItemCustomData.crossoutText, e.Message);
					}
				}
				else {
					crossoutContainer.SetActive(false);
				}
			}

			//Assemble the image.
			StoreImageID storeImageID = StoreImageID.Default;
			try {
				// An unknown or null image name logs an error and keeps StoreImageID.Default, so a
				// sprite is still assigned.
				storeImageID = (StoreImageID)Enum.Parse(typeof(StoreImageID), catalogItemCustomData.image);
			} catch (Exception e) {
				Debug.LogErrorFormat("StoreItemButton: Unrecoginized store image {0}", catalogItemCustomData.image, e.Message);
			}
			itemImage.sprite = config.GetSprite(storeImageID);

			//Assemble the flag.
			if (!string.IsNullOrEmpty(catalogItemCustomData.flagType)) {
				StoreFlagID flagID = StoreFlagID.Default;
				try {
					flagID = (StoreFlagID)Enum.Parse(typeof(StoreFlagID), catalogItemCustomData.flagType);
				}
				catch (Exception e) {
					Debug.LogErrorFormat("StoreItemButton: Unrecoginized flag {0}", catalogItemCustomData.flagType, e.Message);
				}
				// Each non-empty flagType instantiates one flag under flagAnchor, falling back to
				// StoreFlagID.Default when the name is unrecognized.
				StoreItemButtonFlag flag = Instantiate(config.GetFlagPrefab(flagID), flagAnchor);
				flag.SetFlags(catalogItemCustomData.flags);
			}

			if (storeItem.IsPurchaseReal())
			{
				// The StoreManager product's priceString is preferred; the item's own price string
				// is used when no product is returned.
				StoreProduct product = StoreManager.GetStoreProduct(catalogItem.ItemId);

				if (product == null)
				{
					priceLabel.text = storeItem.GetRealMoneyPriceString();
				}
				else
				{
					priceLabel.text = product.priceString;
				}
			}
			else
			{
				var currency = storeItem.GetVirtualCurrency();
				priceLabel.text = storeItem.VirtualCurrencyPrices[currency].ToString();
			}
		});
	}

	private void Purchase()
	{
		ActivityOverlay overlay = ActivityOverlay.Show();

		// Inside a store the dialog's trigger replaces this button's own, so the purchase carries
		// the reason the store was opened.
		string trigger = this.trigger;
		if (dialog != null) {
			trigger = dialog.trigger;
		}

		if (storeItem.IsPurchaseReal())
		{
			PurchaseManager.MakeRealMoneyPurchase(storeId, storeItem, source, trigger, (result) =>
			{
				overlay.Dismiss();
				// An in-progress result only shows an error dialog; onPurchaseComplete is not
				// called.
				if (result.inProgress)
				{
					ErrorDialog.Show("In progress result is not an implemented/supported scenario");
				}
				else if (result.isSuccess)
				{
					MainMenuVfxManager.ShowCashPurchase((int)result.bundleInfo.BundledVirtualCurrencies["SC"]);
					if (onPurchaseComplete != null)
					{
						onPurchaseComplete();
					}
				}
				else if (result.isError) {
					ErrorDialog.Show(result.ErrorMessage);
				}
			});
		}
		else
		{
			PurchaseManager.Purchase(catalogId, storeId, storeItem, source, trigger, (result) =>
			{
				overlay.Dismiss();
				// Virtual purchases treat any non-error result as success.
				if (!result.isError) {
					MainMenuVfxManager.ShowCashPurchase((int)result.bundleInfo.BundledVirtualCurrencies["SC"]);
					if (onPurchaseComplete != null) {
						onPurchaseComplete();
					}
				}
				else {
					ErrorDialog.Show(result.ErrorMessage);
				}
			});
		}
	}
}
