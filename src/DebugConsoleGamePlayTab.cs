/*
 * Debug buttons that start games: a practice game, several scripted game types through
 * AppController.PlayGameType, or a match on the dev server.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleGamePlayTab : DebugConsoleTabPanel {
    public void PracticeGame() {
        AppController.StartPracticeGame();
    }

    public void WatchGame() {
        AppController.PlayGameType(GameType.Watch);
    }

    public void UnfairGame() {
        AppController.PlayGameType(GameType.Unfair);
    }
    
    public void UberGame() {
        AppController.PlayGameType(GameType.Uber);
    }

    public void SplitGame() {
        AppController.PlayGameType(GameType.Splitsville);
    }

    public void PlayInsurance() {
        AppController.PlayGameType(GameType.Insurance);
    }

    public void PlayInsuranceEvenMoney() {
        AppController.PlayGameType(GameType.InsurancePlayer21);
    }

    public void PlayInsuranceDealer21() {
        AppController.PlayGameType(GameType.InsuranceDealer21);
    }

	public void DevServer() {
		// Takes the first buyin definition for the buyin-1-1 key as the current buyin before
		// matchmaking starts.
		LeagueManager.currentBuyin = LeagueManager.GetBuyinDefinitions ("buyin-1-1") [0];
		ActivityOverlay overlay = ActivityOverlay.Show(null);
		// The activity overlay is dismissed only on failure; on success it is left up while the
		// Matchmaking scene loads.
		ClientController.StartMatchmaking ("mode-1-dev", (success) => {
			if (success) {
				SceneOverlord.LoadScene("Matchmaking");

			} else {
			    overlay.Dismiss();
			}
		});
	}
}
