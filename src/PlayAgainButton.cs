/*
 * Chooses the game-over button's text and click action from an A/B test flag and the game type.
 * Only with the flag on in a remote game does it read "play again" and start matchmaking in the
 * current league mode; otherwise it reads "continue" and exits the game.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayAgainButton : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI ButtonText;

    void Start()
    {
        if(ABTestManager.GameOverShowPlayAgain() && GameBoardManager.activeGameType==GameType.PlayRemote)
        {
            ButtonText.SetText(LocalizationManager.GetLocalizedString("STRING_PLAYAGAIN"));
        }
        else
        {
            ButtonText.SetText(LocalizationManager.GetLocalizedString("STRING_CONTINUE"));
        }
    }

    public void OnClick()
    {
        if(!ABTestManager.GameOverShowPlayAgain())
        {
            AppController.ExitGame(false);
        }
        else if (LeagueManager.currentMode != null && GameBoardManager.activeGameType==GameType.PlayRemote)
        {
            // The overlay is shown while the matchmaking request is pending and dismissed only on
            // failure; success loads the Matchmaking scene instead.
            ActivityOverlay overlay = ActivityOverlay.Show();

            ClientController.StartMatchmaking(LeagueManager.currentMode.id, (bool success) =>
            {
                if (success)
                {
                    SceneOverlord.LoadScene("Matchmaking");
                }
                else
                {
                    overlay.Dismiss();
                }
            });
        }
        else
        {
            AppController.ExitGame(false);
        }
    }
}
