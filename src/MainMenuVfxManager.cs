/*
 * Spawns main-menu reward, purchase and unlock effects through a static sharedManager that Awake
 * sets and OnDestroy clears. The currency and XP effects look up their destination in
 * PositionManager under the soft-currency, coin-drip and experience keys. They pass it with the
 * amount to a PurchaseSuccessVisualEffect as targetPosition. ShowCashPurchase and
 * ShowCoinDripReward return early when no manager is alive, while the other calls dereference it
 * directly.
 */
using System;
using UnityEngine;

public class MainMenuVfxManager : VfxManager
{
	[Header("Vfx")]
	[SerializeField]
	private PurchaseSuccessVisualEffect cashPurchaseSuccessEffectPrefab;

	[SerializeField]
	private PurchaseSuccessVisualEffect cashRewardEffectPrefab;

	[SerializeField]
	private PurchaseSuccessVisualEffect coinDripRewardEffectPrefab;

	[SerializeField]
	private PurchaseSuccessVisualEffect xpRewardEffectPrefab;

	[SerializeField]
	private VisualEffect UnlockBuyinPrefab;

	private static MainMenuVfxManager sharedManager = null;

	public static WaitForEffectCompletion ShowCashPurchase(int amount, Action handler = null)
	{
		if (sharedManager == null)
		{
			return WaitForEffectCompletion.GetCompleted();
		}
		// If nothing has registered the soft-currency key, GetRegisteredPosition yields
		// Vector3.zero and the effect targets the world origin.
		Vector3 registeredPosition = PositionManager.GetRegisteredPosition("Soft Currency");
		return sharedManager.ShowEffect(sharedManager.cashPurchaseSuccessEffectPrefab, amount, registeredPosition, handler);
	}

	/// <summary>
	/// Unlike ShowCashPurchase, this and ShowXPReward assume a live manager.
	/// </summary>
	public static WaitForEffectCompletion ShowCashReward(int amount, Action handler = null)
	{
		Vector3 registeredPosition = PositionManager.GetRegisteredPosition("Soft Currency");
		return sharedManager.ShowEffect(sharedManager.cashRewardEffectPrefab, amount, registeredPosition, handler);
	}

	/// <summary>
	/// Uses the coin drip prefab, starting at the coin drip spot and flying to the soft currency
	/// spot. Without a manager the handler still runs at once, so reward logic chained to it is not
	/// lost.
	/// </summary>
	public static WaitForEffectCompletion ShowCoinDripReward(int amount, Action handler = null)
	{
		if (sharedManager != null)
		{
			Vector3 startPosition = PositionManager.GetRegisteredPosition("Coin Drip");
			Vector3 targetPosition = PositionManager.GetRegisteredPosition("Soft Currency");
			return sharedManager.ShowEffect(sharedManager.coinDripRewardEffectPrefab, amount, startPosition, targetPosition, handler);
		}
		if (handler != null)
		{
			handler();
		}
		return WaitForEffectCompletion.GetCompleted();
	}

	public static WaitForEffectCompletion ShowXPReward(int amount, Action handler = null)
	{
		Vector3 registeredPosition = PositionManager.GetRegisteredPosition("Experience");
		return sharedManager.ShowEffect(sharedManager.xpRewardEffectPrefab, amount, registeredPosition, handler);
	}

	/// <summary>
	/// A plain VisualEffect routed through the null-checked positional overload in VfxManager.
	/// </summary>
	public static WaitForEffectCompletion ShowUnlockBuyin(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.UnlockBuyinPrefab, position, handler);
	}

	/// <summary>
	/// The start position becomes the instance's transform position. targetPosition is read later
	/// in PurchaseSuccessVisualEffect.Start, after these assignments have been made.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(PurchaseSuccessVisualEffect prefab, int amount, Vector3 startPosition, Vector3 targetPosition, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		PurchaseSuccessVisualEffect purchaseSuccessVisualEffect = this.CreateEffect(prefab, startPosition, handler);
		purchaseSuccessVisualEffect.wait = waitForEffectCompletion;
		purchaseSuccessVisualEffect.amount = amount;
		purchaseSuccessVisualEffect.targetPosition = targetPosition;
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Spawns at the world origin and only supplies a target. The cash purchase, cash reward and XP
	/// calls use this overload.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(PurchaseSuccessVisualEffect prefab, int amount, Vector3 targetPosition, Action handler)
	{
		return ShowEffect(prefab, amount, Vector3.zero, targetPosition, handler);
	}

	/// <summary>
	/// Registers this instance as the one the static calls use.
	/// </summary>
	private void Awake()
	{
		sharedManager = this;
	}

	private void OnDestroy()
	{
		sharedManager = null;
	}
}
