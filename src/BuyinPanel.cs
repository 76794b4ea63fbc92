using UnityEngine;
using UnityEngine.UI;
using TMPro;

// A buy-in tile of the league menu: location, cost and top prize, locked until the level that
// unlocks it. A click on an unlocked tile buys in and starts matchmaking.
[RequireComponent(typeof(Button))]
public class BuyinPanel : MonoBehaviour
{
	[System.NonSerialized]
	public BuyinDefinition buyin;

	[SerializeField]
	private LocalizedText locationLabel;

	[SerializeField]
	private TMP_Text costLabel;

	[SerializeField]
	private TMP_Text prizeLabel;

	[SerializeField]
	private GameObject lockedContainer;

	[SerializeField]
	private TMP_Text unlockLevelLabel;

	// Shown while the player cannot pay the cost.
	[SerializeField]
	private GameObject insufficientFundsContainer;

	private bool isUnlocked;

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(Play);
		isUnlocked = ProgressionManager.IsBuyinUnlocked(buyin);
		Refresh(false, true);
	}

	// updateLabels fills the texts, which only change with the buy-in itself; animateUnlock plays
	// the unlock effect on a tile that has become unlocked since the last refresh.
	public void Refresh(bool animateUnlock, bool updateLabels)
	{
		if (updateLabels)
		{
			LocationEntry location = LocationManager.GetLocation(buyin.location);
			if (location != null)
			{
				locationLabel.SetKey(location.nameLocKey);
			}
			costLabel.text = buyin.costString;
			prizeLabel.text = buyin.maxPrize.ToStringC();
			unlockLevelLabel.text = ProgressionManager.GetBuyinUnlockLevel(buyin).ToString();
		}

		bool unlocked = ProgressionManager.IsBuyinUnlocked(buyin);
		if (animateUnlock && unlocked && !isUnlocked)
		{
			MainMenuVfxManager.ShowUnlockBuyin(transform.position);
		}
		isUnlocked = unlocked;

		lockedContainer.SetActive(!unlocked);
		insufficientFundsContainer.SetActive(unlocked && !LeagueManager.CanAffordBuyin(buyin.id));
	}

	private void Play()
	{
		if (!ProgressionManager.IsBuyinUnlocked(buyin))
		{
			return;
		}

		if (!LeagueManager.CanAffordBuyin(buyin.id))
		{
			StoreDialog.ShowInsufficientFunds(StoreType.Soft);
			return;
		}

		LeagueManager.currentBuyin = buyin;
		LocationManager.currentLocation = LocationManager.GetLocation(buyin.location);
		AppController.StartMatchmaking(LeagueManager.currentMode.id);
	}
}
