using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
	public static string loadLeagueIdOnStart;
	private bool rewardApplied;

	private static MainMenuController sharedController = null;

	[SerializeField]
	private LeagueSelectionCanvas leagueSelectionCanvas;

	[SerializeField]
	private float popUpDelay = 0.1f;

	/// <summary>
	/// Set in Awake so the static HandleRewards and HandlePurchase can reach this instance; they
	/// dereference it and assume a menu is loaded.
	/// </summary>
	private void Awake()
	{
		sharedController = this;
	}

	IEnumerator Start()
	{

		AnalyticsManager.Log_Launch_Info();

		LocalUserSettings.MainMenuSessionCount++;
        
            bool dialogShown = false;
        // Players with a pending first-time gift or no name go to the FTUE scene and skip rewards,
        // level-up and buy-in refunds.
        if (FTUEController.HasFTUEGift || string.IsNullOrEmpty(PlayFabManager.PlayerName))
        // Check if they have completed FTUE. Only show it once!!
        {
            yield return SceneOverlord.LoadSceneAsync("FTUE-MM", LoadSceneMode.Additive);
            dialogShown = true;
        }
        else
        {
            // Collect all Rewards:
            yield return StartCoroutine(CollectRewards());

            // Refresh Currency:
            bool currencyDone = false;
            PlayFabManager.SyncCurrency((result) => { currencyDone = true; });
            // Polls each frame until the callback fires; if SyncCurrency never calls back, startup
            // stalls here.
            while (!currencyDone)
            {
                yield return null;
            }

            // Check for LevelUp:
            yield return StartCoroutine(CheckLevelUp());

            // Cancel Buyins:
            bool buyinsDone = false;
            bool refunded = false;
            // Runs after rewards and level-up so the single inventory reload below covers all
            // three changes.
            PlayFabManager.CancelBuyins((items, error) =>
            {
                buyinsDone = true;
                if (error == null && items != null && items.Length > 0)
                    refunded = true;
            });
            while (!buyinsDone)
            {
                yield return null;
            }
            // Update inventory
            if (rewardApplied || refunded)
                PlayFabManager.ReloadInventory();

        }


        // Check if we're first-time-low:
        AnalyticsManager.CheckFirstLowCurrency();

		// After the FTUE scene dialogShown is already set, so no prompt shows over it.
		yield return new WaitForSeconds(popUpDelay);


		// Handle Review Prompt
		if (!dialogShown)
			dialogShown = ReviewManager.ShowReview();


            // If we didn't show a Review, check if we have a Survey:
            if (!dialogShown)
			dialogShown = SurveyManager.ShowSurvey();

		// If we haven't shown any dialogs, check if we need to show the LowCash Popup / NewOffer Popups:
		if (!dialogShown)
		{
			// First check LowCash:
			if (!string.IsNullOrEmpty(LocalUserSettings.LastPurchasedBuyIn) && !LeagueManager.CanAffordBuyin(LocalUserSettings.LastPurchasedBuyIn))
			{
				SpecialOfferManager.Show(SpecialOfferTrigger.LowCurrency);
			}
			// Then New Offer:
			else if (SpecialOfferManager.hasNewOffer)
			{
				SpecialOfferManager.Show(SpecialOfferTrigger.FirstGrant);
			}
			else
			{
				// We show a popup reminder at intervals:
				SpecialOfferManager.ShowIfSessionThresholdAllows();	
			}
		}

		// Listen for new purchases:
		NotificationManager.AddObserver("CurrencyUpdatedNotification", OnCurrencyUpdated);
	}

	void OnCurrencyUpdated(Notification n)
	{
		// Assumes the notification payload is a CurrencyUpdatedNotification; any other payload
		// type makes data null.
		var data = n.data as CurrencyUpdatedNotification;
		if (data.IsSC)
			leagueSelectionCanvas.RefreshLeagues();
	}

	private void OnDestroy()
	{
		// Stop listening for new purchases:
		NotificationManager.RemoveObserver(this, "CurrencyUpdatedNotification");
		sharedController = null;
	}

	/// <summary>
	/// Rewards are collected one at a time, each awaited and shown before the next starts.
	/// </summary>
	IEnumerator CollectRewards()
	{
		var collectableRewards = RewardManager.Rewards;
		for (int i = 0; i < collectableRewards.Length; i++)
		{
			bool done = false;
			Rewards rewards = null;
			collectableRewards[i].Collect(collectedRewards =>
			{
				rewards = collectedRewards;
				done = true;
			});
			while (!done)
			{
				yield return null;
			}

			if (rewards != null)
			{
				yield return StartCoroutine(ShowRewards(rewards));
			}
			else
			{
				Debug.LogError("No rewards returned from collection");
			}
		}
	}

	IEnumerator CheckLevelUp()
	{
		if (ProgressionManager.IsReadyToLevelUp)
		{

			bool done = false;
			// Falls back to the precomputed rewards if LevelUp reports an error, so unlocks can
			// still be shown.
			Rewards rewards = ProgressionManager.LevelUpRewards;
			ProgressionManager.LevelUp((collectedRewards, error) =>
			{
				if (error != null)
				{
					Debug.LogError(error);
				}
				else
				{
					rewards = collectedRewards;
				}
				done = true;
			});
			while (!done)
			{
				yield return null;
			}

			if (rewards != null)
			{
				yield return StartCoroutine(ShowNewUnlocks(rewards));
			}
				
		}
	}

	/*
	 * Waits for the VFX if we need to...
	 */

	public static WaitForEffectCompletion HandleRewards(Rewards rewards)
	{
		var wait = new WaitForEffectCompletion();
		// The caller yields on wait, which ShowRewards completes only after every effect finishes.
		sharedController.StartCoroutine(sharedController.ShowRewards(rewards, wait ));
		return wait;
	}

	public static void HandlePurchase()
	{
		sharedController.leagueSelectionCanvas.RefreshLeagues();
	}


	IEnumerator ShowRewards(Rewards rewards, WaitForEffectCompletion wait = null)
	{
		// With both currencies the two effects run together.
		if (rewards.SC > 0 && rewards.XP > 0)
		{
			rewardApplied = true;
			var cashWait = MainMenuVfxManager.ShowCashReward((int)rewards.SC);
			var xpWait = MainMenuVfxManager.ShowXPReward((int)rewards.XP);
			while (cashWait.keepWaiting || xpWait.keepWaiting)
			{
				yield return null;
			}
		}
		else
		{
			if (rewards.SC > 0)
			{
				rewardApplied = true;
				yield return MainMenuVfxManager.ShowCashReward((int)rewards.SC);
			}
			if (rewards.XP > 0)
			{
				rewardApplied = true;
				yield return MainMenuVfxManager.ShowXPReward((int)rewards.XP);
			}
		}
		if (wait != null)
			wait.Complete();
	}

	IEnumerator ShowNewUnlocks(Rewards rewards)
	{
		if (rewards.league != null)
		{
			rewardApplied = true;
		}

		if (rewards.buyin != null)
		{
			rewardApplied = true;
			leagueSelectionCanvas.RefreshLeagues();
			yield return new WaitForSeconds(1f);
		}
	}

	IEnumerator ShowMessage(string message)
	{
		float delay = 1f;
		MessageController.Show(message, delay);
		yield return new WaitForSeconds(delay);
	}

}
