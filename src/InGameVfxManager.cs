/*
 * Provides static entry points that spawn the in-game table effects from prefabs assigned in the
 * Inspector, all routed through the single instance held in sharedManager. Each public call picks
 * a prefab field and forwards it to a private ShowEffect overload that matches the prefab's type.
 * That overload instantiates the prefab through the base CreateEffect helpers, attaches a new
 * WaitForEffectCompletion and copies in the payload: an amount string, a round number, an animator
 * integer, player names and bankrolls, or mastery values. The returned wait is the same object
 * stored on the spawned effect's wait field, so callers can yield on it. Awake publishes the
 * instance and OnDestroy clears it, so these calls only work while a manager is alive.
 */
using System;
using UnityEngine;

public class InGameVfxManager : VfxManager
{
	/// <summary>
	/// Round-start prefabs go through the RoundStartVisualEffect overload, which copies the round
	/// number onto the new instance.
	/// </summary>
	[Header("Round Effect Prefabs"), SerializeField]
	private RoundStartVisualEffect eliminationRoundStartEffectPrefab;

	[SerializeField]
	private RoundStartVisualEffect roundStartEffectPrefab;

	[SerializeField]
	private RoundStartVisualEffect finalRoundStartEffectPrefab;

	/// <summary>
	/// The Show methods spawn every full-screen prefab at Vector3.zero rather than at a position
	/// the caller supplies.
	/// </summary>
	[Header("Full Screen Effect Prefabs"), SerializeField]
	private VisualEffect gameStartEffectPrefab;

	[SerializeField]
	private VisualEffect noEliminationEffectPrefab;

	[SerializeField]
	private EliminationVisualEffect eliminationPrefab;

	[SerializeField]
	private VisualEffect playerBlackjackEffectPrefab;

	[SerializeField]
	private VisualEffect shuffleEffectPrefab;

	[SerializeField]
	private VisualEffect yourTurnEffectPrefab;

	/// <summary>
	/// Positional prefabs are placed at the world position the caller passes. The
	/// HandResultVisualEffect ones also receive an amount string.
	/// </summary>
	[Header("Positional Effect Prefabs"), SerializeField]
	private VisualEffect blackjackEffectPrefab;

	[SerializeField]
	private VisualEffect doubleEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect evenMoneyEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect handWinEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect handLoseEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect handBustEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect handPushEffectPrefab;

	[SerializeField]
	private VisualEffect hitEffectPrefab;

	[SerializeField]
	private VisualEffect insurancePaidEffectPrefab;

	[SerializeField]
	private VisualEffect insurancePassEffectPrefab;

	[SerializeField]
	private HandResultVisualEffect insurancePayoutEffectPrefab;

	/// <summary>
	/// ShowPlayerHandCount selects one of these by exact hand total. Only totals 17 through 21 have
	/// a prefab.
	/// </summary>
	[SerializeField]
	private HandResultVisualEffect playerHand17Prefab;

	[SerializeField]
	private HandResultVisualEffect playerHand18Prefab;

	[SerializeField]
	private HandResultVisualEffect playerHand19Prefab;

	[SerializeField]
	private HandResultVisualEffect playerHand20Prefab;

	[SerializeField]
	private HandResultVisualEffect playerHand21Prefab;

	[SerializeField]
	private VisualEffect splitEffectPrefab;

	[SerializeField]
	private VisualEffect standEffectPrefab;

	/// <summary>
	/// Emotes and the chat message are parented under the caller's canvas and then moved to the
	/// given world position.
	/// </summary>
	[Header("Emote Prefabs"), SerializeField]
	private VisualEffect thumbEmotePrefab;

	[SerializeField]
	private VisualEffect rageEmotePrefab;

	[SerializeField]
	private VisualEffect sadEmotePrefab;

	[SerializeField]
	private VisualEffect loadedEmotePrefab;

	[SerializeField]
	private ChatMessageVisualEffect textEmotePrefab;

	/// <summary>
	/// Dealer prefabs use the null-checked positional overload in VfxManager, so an unassigned
	/// field yields a completed wait and spawns nothing.
	/// </summary>
	[Header("Dealer Prefabs"), SerializeField]
	private VisualEffect dealerBlackjackEffectPrefab;

	[SerializeField]
	private VisualEffect dealerBustEffectPrefab;

	[SerializeField]
	private VisualEffect dealerHitEffectPrefab;

	[SerializeField]
	private VisualEffect dealerStandEffectPrefab;

	/// <summary>
	/// Game-over prefabs are parented under a caller canvas with no position override, so they keep
	/// the placement stored in the prefab, taken relative to that canvas.
	/// </summary>
	[Header("Game Over Prefabs"), SerializeField]
	private CurrencyVisualEffect currencyRewardEffectPrefab;

	[SerializeField]
	private MasteryVisualEffect masteryRewardEffectPrefab;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Every public static method in this class dereferences
	/// it directly, so none of them can be called before a manager has woken or after it has been
	/// destroyed.
	/// </summary>
	private static InGameVfxManager sharedManager = null;

	/// <summary>
	/// Uses the base positional overload, so a missing blackjackEffectPrefab returns GetCompleted()
	/// instead of an effect.
	/// </summary>
	public static WaitForEffectCompletion ShowBlackjack(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.blackjackEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowDealerBlackjack(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.dealerBlackjackEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowDealerBust(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.dealerBustEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowDealerHit(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.dealerHitEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowDealerStand(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.dealerStandEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowDoubleNotification(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.doubleEffectPrefab, position, handler);
	}

	/// <summary>
	/// The elimination, final and regular round-start calls differ only in prefab. Each spawns at
	/// the origin and hands the round number to the effect, whose Start formats the label from it.
	/// </summary>
	public static WaitForEffectCompletion ShowEliminationRoundStartNotification(int round, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.eliminationRoundStartEffectPrefab, round, Vector3.zero, handler);
	}

	public static WaitForEffectCompletion ShowFinalRoundStartNotification(int round, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.finalRoundStartEffectPrefab, round, Vector3.zero, handler);
	}

	/// <summary>
	/// The amount stays a string and is copied onto the effect unchanged, so the caller does any
	/// formatting.
	/// </summary>
	public static WaitForEffectCompletion ShowEvenMoneyNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.evenMoneyEffectPrefab, amount, position, handler);
	}

	/// <summary>
	/// Uses the animator-integer overload: the spawned effect's Animator gets the named integer set
	/// to firstPlayer. If the prefab has no Animator, the effect still spawns and an error is
	/// logged.
	/// </summary>
	public static WaitForEffectCompletion ShowGameStartNotification(int firstPlayer, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.gameStartEffectPrefab, "INT-FIRST-PLAYER", firstPlayer, Vector3.zero, handler);
	}

	public static WaitForEffectCompletion ShowHandWinNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.handWinEffectPrefab, amount, position, handler);
	}

	public static WaitForEffectCompletion ShowHandLoseNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.handLoseEffectPrefab, amount, position, handler);
	}

	public static WaitForEffectCompletion ShowHandBustNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.handBustEffectPrefab, amount, position, handler);
	}

	public static WaitForEffectCompletion ShowHandPushNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.handPushEffectPrefab, amount, position, handler);
	}

	public static WaitForEffectCompletion ShowHitNotification(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.hitEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowInsurancePaidNotification(Vector3 position, int amount, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.insurancePaidEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowInsurancePassNotification(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.insurancePassEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowInsurancePayoutNotification(string amount, Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.insurancePayoutEffectPrefab, amount, position, handler);
	}

	public static WaitForEffectCompletion ShowNoEliminationNotification(Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.noEliminationEffectPrefab, Vector3.zero, handler);
	}

	/// <summary>
	/// Goes through the elimination overload, which attaches the wait first and then calls Init
	/// with both players' names, bankrolls and portraits.
	/// </summary>
	public static WaitForEffectCompletion ShowEliminationNotification(string firstPlaceName, string secondPlaceName, int firstPlaceBankroll, int secondPlaceBankroll, Sprite firstPlaceImage, Sprite secondPlaceImage, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.eliminationPrefab, firstPlaceName, secondPlaceName, firstPlaceBankroll, secondPlaceBankroll, firstPlaceImage, secondPlaceImage, Vector3.zero, handler);
	}

	/// <summary>
	/// Takes no handler, so the base overload's default of null is stored on the effect.
	/// </summary>
	public static WaitForEffectCompletion ShowPlayerBlackjack()
	{
		return sharedManager.ShowEffect(sharedManager.playerBlackjackEffectPrefab, Vector3.zero);
	}

	/// <summary>
	/// Chooses a prefab by exact total. For example, 19 spawns playerHand19Prefab with an empty
	/// amount string, while 16 or 22 spawn nothing and return GetCompleted(). A missing prefab for
	/// a valid total is caught by the HandResult overload's null branch.
	/// </summary>
	public static WaitForEffectCompletion ShowPlayerHandCount(int count, Vector3 position)
	{
		if (count == 17)
		{
			return sharedManager.ShowEffect(sharedManager.playerHand17Prefab, string.Empty, position);
		}
		if (count == 18)
		{
			return sharedManager.ShowEffect(sharedManager.playerHand18Prefab, string.Empty, position);
		}
		if (count == 19)
		{
			return sharedManager.ShowEffect(sharedManager.playerHand19Prefab, string.Empty, position);
		}
		if (count == 20)
		{
			return sharedManager.ShowEffect(sharedManager.playerHand20Prefab, string.Empty, position);
		}
		if (count == 21)
		{
			return sharedManager.ShowEffect(sharedManager.playerHand21Prefab, string.Empty, position);
		}
		return WaitForEffectCompletion.GetCompleted();
	}

	public static WaitForEffectCompletion ShowRoundStartNotification(int round, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.roundStartEffectPrefab, round, Vector3.zero, handler);
	}

	public static WaitForEffectCompletion ShowShuffleNotification(Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.shuffleEffectPrefab, Vector3.zero, handler);
	}

	public static WaitForEffectCompletion ShowSplitNotification(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.splitEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowStandNotification(Vector3 position, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.standEffectPrefab, position, handler);
	}

	public static WaitForEffectCompletion ShowYourTurnNotification(Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.yourTurnEffectPrefab, Vector3.zero, handler);
	}

	/// <summary>
	/// The canvas overload in VfxManager instantiates under the canvas's transform and then assigns
	/// the world position, replacing the placement relative to the canvas.
	/// </summary>
	public static WaitForEffectCompletion ShowThumbEmote(Vector3 position, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.thumbEmotePrefab, position, canvas, handler);
	}

	public static WaitForEffectCompletion ShowRageEmote(Vector3 position, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.rageEmotePrefab, position, canvas, handler);
	}

	public static WaitForEffectCompletion ShowSadEmote(Vector3 position, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.sadEmotePrefab, position, canvas, handler);
	}

	public static WaitForEffectCompletion ShowLoadedEmote(Vector3 position, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.loadedEmotePrefab, position, canvas, handler);
	}

	/// <summary>
	/// messageKey is stored on the ChatMessageVisualEffect exactly as given; no lookup is done on
	/// it here.
	/// </summary>
	public static WaitForEffectCompletion ShowChatMessage(string messageKey, Vector3 position, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.textEmotePrefab, messageKey, position, canvas, handler);
	}

	/// <summary>
	/// Spawned under the canvas without a position. The integer amount is written onto the effect
	/// after instantiation.
	/// </summary>
	public static WaitForEffectCompletion ShowCurrencyReward(int amount, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.currencyRewardEffectPrefab, amount, canvas, handler);
	}

	/// <summary>
	/// The four values go to MasteryVisualEffect.SetValues, which starts the bar animation
	/// immediately.
	/// </summary>
	public static WaitForEffectCompletion ShowMasteryReward(int startingValue, int newValue, int maxValue, int masteryLevel, Canvas canvas, Action handler = null)
	{
		return sharedManager.ShowEffect(sharedManager.masteryRewardEffectPrefab, startingValue, newValue, maxValue, masteryLevel, canvas, handler);
	}

	/// <summary>
	/// Stores this instance as the target of all static calls. A later instance that wakes replaces
	/// it.
	/// </summary>
	private void Awake()
	{
		sharedManager = this;
	}

	/// <summary>
	/// Drops the reference so the static methods do not reach a destroyed manager.
	/// </summary>
	private void OnDestroy()
	{
		sharedManager = null;
	}

	private WaitForEffectCompletion ShowEffect(EliminationVisualEffect prefab, string firstPlaceName, string secondPlaceName, int firstPlaceBankroll, int secondPlaceBankroll, Sprite firstPlaceImage, Sprite secondPlaceImage, Vector3 position, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		EliminationVisualEffect eliminationVisualEffect = this.CreateEffect(prefab, position, handler);
		eliminationVisualEffect.wait = waitForEffectCompletion;
		// Init runs after wait is attached, so the effect already holds its wait while it sets up
		// its contents.
		eliminationVisualEffect.Init(firstPlaceName, secondPlaceName, firstPlaceBankroll, secondPlaceBankroll, firstPlaceImage, secondPlaceImage);
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Shared by the hand result, even-money, insurance payout and hand-total effects. A null
	/// prefab short-circuits to GetCompleted() without creating anything, and the handler is
	/// neither stored nor run.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(HandResultVisualEffect prefab, string amount, Vector3 position, Action handler = null)
	{
		if (prefab == null)
		{
			return WaitForEffectCompletion.GetCompleted();
		}
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		HandResultVisualEffect handResultVisualEffect = this.CreateEffect(prefab, position, handler);
		handResultVisualEffect.wait = waitForEffectCompletion;
		// Assigned after Instantiate, which runs Awake but not Start, so the value is in place
		// before the effect's Start reads it.
		handResultVisualEffect.amount = amount;
		return waitForEffectCompletion;
	}

	/// <summary>
	/// The round number is read by RoundStartVisualEffect.Start, which runs only after this method
	/// has set it.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(RoundStartVisualEffect prefab, int round, Vector3 position, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		RoundStartVisualEffect roundStartVisualEffect = this.CreateEffect(prefab, position, handler);
		roundStartVisualEffect.wait = waitForEffectCompletion;
		roundStartVisualEffect.roundNumber = round;
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Applies the parameter name and value right after spawning. The Animator is looked up with
	/// GetComponent, so only the instance's root object is searched, not its children.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(VisualEffect prefab, string animatorIntParam, int animatorParamValue, Vector3 position, Action handler)
	{
		if (prefab == null)
		{
			return WaitForEffectCompletion.GetCompleted();
		}
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		VisualEffect visualEffect = this.CreateEffect(prefab, position, handler);
		visualEffect.wait = waitForEffectCompletion;
		Animator animator = visualEffect.GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetInteger(animatorIntParam, animatorParamValue);
		}
		else
		{
			Debug.LogErrorFormat("Visual effect Prefab {0} does not have an animator", prefab.name);
		}
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Parents under the canvas and positions in world space like the emotes, then stores the
	/// message key.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(ChatMessageVisualEffect prefab, string messageKey, Vector3 position, Canvas canvas, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		ChatMessageVisualEffect chatMessageVisualEffect = this.CreateEffect(prefab, position, canvas, handler);
		chatMessageVisualEffect.wait = waitForEffectCompletion;
		chatMessageVisualEffect.messageKey = messageKey;
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Uses the canvas-only CreateEffect, so the prefab's placement under the canvas is kept.
	/// SetValues can run here because Instantiate has already run Awake, which caches the animator
	/// SetValues relies on.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(MasteryVisualEffect prefab, int startingValue, int newValue, int maxValue, int masteryLevel, Canvas canvas, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		MasteryVisualEffect masteryVisualEffect = this.CreateEffect(prefab, canvas, handler);
		masteryVisualEffect.wait = waitForEffectCompletion;
		masteryVisualEffect.SetValues(startingValue, newValue, maxValue, masteryLevel);
		return waitForEffectCompletion;
	}

	/// <summary>
	/// Same pattern as mastery: canvas parent, no position, and the amount assigned after spawning.
	/// </summary>
	private WaitForEffectCompletion ShowEffect(CurrencyVisualEffect prefab, int amount, Canvas canvas, Action handler)
	{
		WaitForEffectCompletion waitForEffectCompletion = new WaitForEffectCompletion();
		CurrencyVisualEffect currencyVisualEffect = this.CreateEffect(prefab, canvas, handler);
		currencyVisualEffect.wait = waitForEffectCompletion;
		currencyVisualEffect.amount = amount;
		return waitForEffectCompletion;
	}
}
