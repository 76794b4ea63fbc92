/*
 * Opens and closes the soft- or hard-currency store, reusing a dialog found by the StoreDialog tag
 * or loading a new prefab. Show and ShowInsufficientFunds pass the opening work as a callback to
 * AppVfxManager transitions. A new dialog stores the requested type, and Start activates that
 * panel after Awake has hidden both; an existing dialog switches panels at once. Leaving through
 * Exit hands the completion handler to a special offer, while other dismissals call it directly.
 */
using System;

using UnityEngine;
using Stores;

public class StoreDialog : PresentableGameObject
{
	[SerializeField]
	private GameObject softCurrencyStore;

	[SerializeField]
	private GameObject hardCurrencyStore;

	[NonSerialized]
	public string trigger;

	public static void ShowInsufficientFunds(StoreType type, Action handler = null)
	{
		AppVfxManager.ShowTransitionInsufficientFunds(() => _Show(type, StoreTrigger.CannotAfford, handler));
	}

	public static void Show(StoreType type, StoreTrigger trigger, Action handler = null)
	{
		AppVfxManager.ShowTransition(() => _Show(type, trigger, handler));
	}

	/// <summary>
	/// Opens the Store UI.
	/// </summary>
	/// <param name="type">Store type.</param>
	/// <param name="trigger">Reason for displaying the Store UI.</param>
	private static void _Show(StoreType type, StoreTrigger trigger, Action handler = null)
	{
		GameObject storeGameObject = GameObject.FindGameObjectWithTag("StoreDialog");
		StoreDialog store = null;
		if (storeGameObject == null) {
			store = LoadPrefab<StoreDialog>();
			store.type = type;
			store.trigger = trigger.ToString();
		}
		else {
			store = storeGameObject.GetComponent<StoreDialog>();
			store.ShowStore(type, trigger.ToString());
		}
		AnalyticsManager.LogNav_Store(trigger.ToString());
		// The handler is set after either branch, so a reused dialog drops any earlier handler for
		// the new one.
		store.completionHandler = handler;
	}

	public static void Close()
	{
		GameObject storeGameObject = GameObject.FindGameObjectWithTag("StoreDialog");
		if (storeGameObject != null) {
			StoreDialog store = storeGameObject.GetComponent<StoreDialog>();
			store.Dismiss();
		}
	}

	public void Exit()
	{
		showOffer = true;
		Dismiss();
	}

	public override void Dismiss()
	{
		if (showOffer) {
			SpecialOfferManager.Show(SpecialOfferTrigger.LeaveStore, completionHandler);
		}
		else if (completionHandler != null) {
			completionHandler();
		}

		base.Dismiss();
	}

	private void Awake()
	{
		ShowStore(StoreType.None);
	}

	private void Start()
	{
		ShowStore(type);
	}

	private void ShowStore(StoreType storeType, string trigger = null)
	{
		// A null trigger, as passed from Awake and Start, keeps the value already set by _Show.
		if (trigger != null) {
			this.trigger = trigger;
		}

		if (softCurrencyStore != null) {
			softCurrencyStore.SetActive(storeType == StoreType.Soft);
		}
		
		if (hardCurrencyStore != null) {
			hardCurrencyStore.SetActive(storeType == StoreType.Hard);
		}
	}

	private StoreType type;
	private Action completionHandler;
	private bool showOffer;
}
