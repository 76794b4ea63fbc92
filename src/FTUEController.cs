/*
 * Runs the first-time tutorial as one coroutine that waits for game notifications in a fixed
 * order. At each step it invokes inspector-wired events and logs analytics. It also sets flags
 * that game code reads through the static properties, to gate the hit, stand and double buttons
 * and to pause at the dealer bust and at the start of the elimination round. Those properties read
 * the instance stored in Awake and fall back to defaults when there is no controller.
 * IntroComplete posts the notification that releases the coroutine's first wait, and the run ends
 * by reporting the player's rank to the app controller.
 */
using System.Collections;

using UnityEngine;

public class FTUEController : MonoBehaviour {

    [System.Serializable]
    public class FTUETriggerEvent : UnityEngine.Events.UnityEvent { }

    /// <summary>
    /// IntroComplete posts this, and Start waits on it before the betting step begins.
    /// </summary>
    public const string ReadyToStartGameNotification = "FTUEController.ReadyToStartGameNotification";
    /// <summary>
    /// DealerBustFinished and EliminationRoundStarted post this; nothing in this class waits on it.
    /// </summary>
    public const string ReadyToProceedNotification = "FTUEController.ReadyToProceedNotification";

    /// <summary>
    /// Start posts this right after the player's first bet change.
    /// </summary>
    public const string ForceSubmitNotification = "FTUEController.ForceSubmitNotification";

    #region Tutorial Events
    /// <summary>
    /// Start invokes each event when the matching step is reached, except onIntroComplete, which
    /// IntroComplete invokes.
    /// </summary>
    [Header("Tutorial Events")]
    [SerializeField]
    private FTUETriggerEvent onStart;
    [SerializeField]
    private FTUETriggerEvent onIntroComplete;
    [SerializeField]
    private FTUETriggerEvent onBetEnabled;
    [SerializeField]
    private FTUETriggerEvent onPlayerBet;
    [SerializeField]
    private FTUETriggerEvent onPlayerBetSubmitted;
    [SerializeField]
    private FTUETriggerEvent onHitEnabled;
    [SerializeField]
    private FTUETriggerEvent onPlayerHitButtonTapped;
    [SerializeField]
    private FTUETriggerEvent onPlayerHit;
    [SerializeField]
    private FTUETriggerEvent onPlayerStand;
    [SerializeField]
    private FTUETriggerEvent onDealerBust;
    [SerializeField]
    private FTUETriggerEvent onEliminationRound;

    #endregion

    // used to control game flow while the player is reading FTUE dialogs
    private bool waitAtElimination = false;

    /// <summary>
    /// True only while Start waits for the dealer bust; WaitToProceedAtDealerBust reads it.
    /// </summary>
    private bool waitAtDealerBust = false;

    /// <summary>
    /// These button gates are read through the CanEnable properties, and Start changes them as the
    /// tutorial moves from betting to playing to free play.
    /// </summary>
    private bool hitButtonEnabled = false;
    private bool standButtonEnabled = false;
    private bool doubleButtonEnabled = false;

    /// <summary>
    /// Holds the most recently woken controller. The static properties treat null as no tutorial,
    /// and by Unity's equality a destroyed controller also compares equal to null.
    /// </summary>
    private static FTUEController sharedController = null;
    private void Awake() {
        sharedController = this;
    }

    /// <summary>
    /// Each WaitForNotification suspends the coroutine until that notification arrives, so the game
    /// must produce these events in this order for the tutorial to advance.
    /// </summary>
    private IEnumerator Start() {

        // Registered first so the round-completed analytics run for every round, whichever step
        // the coroutine is waiting on.
        RegisterForNotifications();

        onStart.Invoke();

        AnalyticsManager.Log_FTUE_CharacterIntro();

        yield return new WaitForNotification(ReadyToStartGameNotification);

        #region Bet Enabled
        yield return new WaitForNotification("GameController.BetEnabledNotification");

        onBetEnabled.Invoke();

        AnalyticsManager.Log_FTUE_ExplainBettingControls();

        yield return new WaitForNotification("PlayerBetAmountChangedNotification");

        onPlayerBet.Invoke();

        // Posted right after the first bet change; the next wait is for the bet submission.
        NotificationManager.PostNotification(ForceSubmitNotification);

        yield return new WaitForNotification("PlayerSubmittedBetNotification");

        onPlayerBetSubmitted.Invoke();

        // After the bet is submitted, the gates allow hit and block stand.
        hitButtonEnabled = true;
        standButtonEnabled = false;

        #endregion

        #region Play Enabled
        yield return new WaitForNotification("GameController.PlayEnabledNotification");

        onHitEnabled.Invoke();

        // From play-enabled onward, the gates allow stand and block hit.
        hitButtonEnabled = false;
        standButtonEnabled = true;

        AnalyticsManager.Log_FTUE_ExplainPlayingControls();

        yield return new WaitForNotification("GameController.HitButtonTapped");

        onPlayerHitButtonTapped.Invoke();

        yield return new WaitForNotification("GameController.HitMoveApplied");

        onPlayerHit.Invoke();

        yield return new WaitForNotification("GameController.StandButtonTappedNotification");

        onPlayerStand.Invoke();

        // After the first stand, hit, stand and double are all allowed for the rest of the
        // tutorial.
        hitButtonEnabled = true;
        standButtonEnabled = true;
        doubleButtonEnabled = true;

        // This is set only around the wait below, so code that checks WaitToProceedAtDealerBust
        // pauses at this one bust.
        waitAtDealerBust = true;

        yield return new WaitForNotification("GameController.DealerBustNotification");

        waitAtDealerBust = false;

        onDealerBust.Invoke();

        // This is the end of the first round, and the OnRoundCompleted observer runs for it too.
        yield return new WaitForNotification("GameController.RoundCompletedNotification");

        AnalyticsManager.Log_FTUE_PlayerFirstRoundComplete();

        #endregion

        #region Play Elim Round Start
        // When the player wins this round, they'll enter an elim round and show the elim round start banner
        waitAtElimination = true;

        // The elimination flag stays set through the second round's end until the elimination
        // round has been announced.
        yield return new WaitForNotification("GameController.RoundCompletedNotification");

        AnalyticsManager.Log_FTUE_PlayerSecondRoundComplete(GameBoardManager.gameBoard.myRank);

        yield return new WaitForNotification("GameController.EliminationRoundNotification");

        onEliminationRound.Invoke();

        waitAtElimination = false;

        AnalyticsManager.Log_FTUE_ExplainEliminationRoundStart(GameBoardManager.gameBoard.myRank);

        #endregion

	    #region Perform first elim round move and win

        // This waits for the next round completion after the elimination round has started.
        yield return new WaitForNotification("GameController.RoundCompletedNotification");

        #endregion

        AnalyticsManager.Log_FTUE_EliminationRoundComplete(GameBoardManager.gameBoard.myRank);

        yield return new WaitForNotification("GameController.GameOverNotification");

        AnalyticsManager.Log_FTUE_GameOverMessage(GameBoardManager.gameBoard.myRank);

        yield return new WaitForNotification("GameOverDialog.DimissedNotification");

        // Hands control back to the app with the final rank; the coroutine ends here.
        AppController.FTUECompleted(GameBoardManager.gameBoard.myRank);

    }

    /// <summary>
    /// Only round completion is observed through a handler; every other step uses
    /// WaitForNotification.
    /// </summary>
    void RegisterForNotifications() {

        NotificationManager.AddObserver("GameController.RoundCompletedNotification", OnRoundCompleted);
    }

    /// <summary>
    /// Logs analytics only for rounds four and five. n.data must be a boxed int, or the cast
    /// throws. For example, data 4 with rank 2 logs the fourth-round event with rank 2.
    /// </summary>
    void OnRoundCompleted(Notification n) {
        int round = (int)n.data;
        int rank = GameBoardManager.gameBoard.myRank;
        if (round == 4) {
            AnalyticsManager.Log_FTUE_PlayerFourthRoundComplete(rank);
        }
        else if (round == 5) {
            AnalyticsManager.Log_FTUE_PlayerFifthRoundComplete(rank);
        }
    }

    private void OnDestroy() {
        NotificationManager.RemoveObserver(this);
    }

    /// <summary>
    /// Invokes onIntroComplete first, then posts the notification that lets Start move past its
    /// first wait.
    /// </summary>
    public void IntroComplete(){

        onIntroComplete.Invoke();

        NotificationManager.PostNotification(ReadyToStartGameNotification);

    }

    public void OnShowObjectiveExplaination() {
        AnalyticsManager.Log_FTUE_ExplainObjective();
    }

    /// <summary>
    /// This and EliminationRoundStarted post the same ready-to-proceed notification.
    /// </summary>
    public void DealerBustFinished() {
        NotificationManager.PostNotification(ReadyToProceedNotification);
    }

    public void EliminationRoundStarted() {
        NotificationManager.PostNotification(ReadyToProceedNotification);
    }


    /// <summary>
    /// False when there is no controller, so the game pauses at a dealer bust only during the
    /// tutorial's flagged wait.
    /// </summary>
    public static bool WaitToProceedAtDealerBust
    {
        get {
            if (sharedController == null) {
                return false;
            }
            else {
                return sharedController.waitAtDealerBust;
            }
        }
    }

    public static bool WaitToProceedAtEliminationRoundStart {
        get {
            if (sharedController == null) { return false; }
            else { return sharedController.waitAtElimination; }
        }
    }

    /// <summary>
    /// With no controller, these button gates return true, so outside the tutorial every button is
    /// allowed; during the tutorial they return the flags that Start sets.
    /// </summary>
    public static bool CanEnableHitButton
    {
        get {
            if (sharedController == null) {
                return true;
            }
            return sharedController.hitButtonEnabled;
        }
    }

    public static bool CanEnableStandButton
    {
        get {
            if (sharedController == null) {
                return true;
            }
            return sharedController.standButtonEnabled;
        }
    }

    public static bool CanEnableDoubleButton
    {
        get {
            if (sharedController == null) {
                return true;
            }
            return sharedController.doubleButtonEnabled;
        }
    }

    /// <summary>
    /// True when at least one FTUE reward exists; it does not depend on a controller.
    /// </summary>
    public static bool HasFTUEGift {
        get {
            return RewardManager.FtueRewards.Length > 0;
        }
    }

    /// <summary>
    /// Returning to the main menu is allowed only while no tutorial controller exists.
    /// </summary>
    public static bool CanReturnToMainMenu {
        get {
            return sharedController == null;
        }
    }
}
