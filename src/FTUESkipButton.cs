/*
 * Tutorial skip button. It is destroyed when the A/B test disallows skipping; otherwise a click
 * logs the current round and ends the tutorial with rank 1.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class FTUESkipButton : MonoBehaviour {
    private void Awake() {
        if (!ABTestManager.FTUEAllowSkipButton()) {
            Destroy(gameObject);
            return;
        }
        GetComponent<Button>().onClick.AddListener(HandleClick);
    }
    private void HandleClick() {
        int round = GameBoardManager.gameBoard.CurrentRound;
        // Still betting in round one is logged as round 0.
        if (round == 1 && GameBoardManager.gameBoard.state == GameBoardState.Bet) {
            round = 0;
        }
        AnalyticsManager.Log_FTUE_Skip(round);
        AppController.FTUECompleted(1);
    }
}
