/*
 * Elimination notice that explains why the player was knocked out, records their rank, and reports
 * to the handler whether they chose to watch or go to the lobby.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerEliminatedDialog : PresentableGameObject {
    public enum Result {
        Watch,
        Lobby,
    }

    [SerializeField]
    private TextMeshProUGUI elimReason;
    [SerializeField]
    private GameObject closeButton;
    private Action<Result> completionHandler;

    public static void Show(bool eliminationRound, Action<Result> handler) {
        PlayerEliminatedDialog dialog = LoadPrefab<PlayerEliminatedDialog>();

        // The minimum-bet reason is the default, and an elimination round swaps in the round
        // reason.
        string key = "STRING_ELIMINATED_REASON_MINBET";
        if (eliminationRound) { key = "STRING_ELIMINATED_REASON_ROUND"; }
        dialog.elimReason.text = LocalizationManager.GetLocalizedString(key);

        // The rank is saved as the last completed game rank as soon as the dialog is shown.
        LocalUserSettings.lastCompletedGameRank = GameBoardManager.gameBoard.myPlayer.rank;
        dialog.completionHandler = handler;

        if (!ABTestManager.GameOverShowPlayAgain()) {
            dialog.closeButton.SetActive(false);
        }
    }
    /// <summary>
    /// Calls the base Dismiss directly so the override does not also report Watch; the handler must
    /// be set.
    /// </summary>
    public void GoToLobby() {
        base.Dismiss();
        completionHandler(Result.Lobby);
    }
    /// <summary>
    /// Any other close counts as choosing to watch.
    /// </summary>
    public override void Dismiss() {
        base.Dismiss();
        completionHandler(Result.Watch);
    }
}
