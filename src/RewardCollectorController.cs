using System.Collections;
using UnityEngine;

// Collects the player's reward containers one at a time, showing each before the next.
public class RewardCollectorController : MonoBehaviour
{
	protected CollectableReward[] collectableRewards;

	protected virtual void Awake()
	{
		collectableRewards = RewardManager.Rewards;
	}

	// Hooked to the collect button.
	public void Collect()
	{
		StartCoroutine(CollectRewards());
	}

	IEnumerator CollectRewards()
	{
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
				yield return MainMenuController.HandleRewards(rewards);
			}
			else
			{
				Debug.LogError("No rewards returned from collection");
			}
		}
	}
}
