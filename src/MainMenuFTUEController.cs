/*
 * Main-menu part of the tutorial. It invokes inspector-wired events at start, after the user name
 * is accepted, and when the gift is collected. Which event follows the name depends on whether a
 * gift exists and whether the player won.
 */
using UnityEngine;

public class MainMenuFTUEController : MonoBehaviour
{
    [System.Serializable]
    public class FTUETriggerEvent : UnityEngine.Events.UnityEvent { }

    #region Tutorial Events
    [Header("Tutorial Events")]
    [SerializeField]
    private FTUETriggerEvent onStart;
    [SerializeField]
    private FTUETriggerEvent onUserNameAccepted;
    [SerializeField]
    private FTUETriggerEvent onPlayerWin;
    [SerializeField]
    private FTUETriggerEvent onPlayerLoss;
    [SerializeField]
    private FTUETriggerEvent onGiftCollected;
    #endregion


    /// <summary>
    /// AcceptUserName reads this flag to choose between the win event and the loss event.
    /// </summary>
    public bool playerWon = false;



    void Start() {
        onStart.Invoke();
    }

    private void OnDestroy() {
        NotificationManager.RemoveObserver(this);
        // Clears the tutorial flag, so FTUE-only objects that wake later destroy themselves.
        LocalUserSettings.isRunningFTUE = false;
    }

    public void CollectGift() {
        AnalyticsManager.Log_FTUE_LeagueMenuGiftCollected();
        onGiftCollected.Invoke();
    }

    /// <summary>
    /// Without an FTUE gift, the win and loss step is skipped and the gift step runs at once.
    /// </summary>
    public void AcceptUserName() {
        onUserNameAccepted.Invoke();
        if (FTUEController.HasFTUEGift) {
            if (playerWon) {
                onPlayerWin.Invoke();
            }
            else {
                onPlayerLoss.Invoke();
            }
        }
        else {
            CollectGift();
        }
    }

}
