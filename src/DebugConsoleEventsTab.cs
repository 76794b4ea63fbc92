/*
 * Debug tab for the review and survey prompts and for simulating a lost connection. The status
 * labels are filled at Start and refreshed after each reset and in each prompt's completion
 * callback. The forced show paths set a PlayerPrefs flag before showing the prompt and delete it
 * in the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleEventsTab : DebugConsoleTabPanel {

    [SerializeField]
    Text reviewStatusLabel;

    [SerializeField]
    Text surveyStatusLabel;

    // Use this for initialization
    void Start() {
        UpdateReviewInfo();
        UpdateSurveyInfo();
    }

    public void SendFtueGameOverEvent(int rank) {
    }

    public void SendGameOverEvent(int rank) {
    }

    void UpdateReviewInfo() {
        if (reviewStatusLabel != null) {
            reviewStatusLabel.text = ReviewManager.GetState();
        }
    }

    public void TriggerReviewManager() {
        LocalUserSettings.lastCompletedGameRank = 1;
        ReviewManager.ShowReview((bool success) => {
            UpdateReviewInfo();
        });
    }

    public void ResetReview() {
        ReviewManager.Reset();
        UpdateReviewInfo();
    }

    public void ShowReview() {
        // The flag is removed only inside the callback, so it stays set until ReviewManager
        // invokes that callback.
        PlayerPrefs.SetInt("forceReview", 1);
        ReviewManager.ShowReview((bool success) => {
            PlayerPrefs.DeleteKey("forceReview");
            UpdateReviewInfo();
        });
    }

    void UpdateSurveyInfo() {
        if (surveyStatusLabel != null) {
            surveyStatusLabel.text = SurveyManager.GetState();
        }
    }

    public void ResetSurvey() {
        SurveyManager.Reset();
        UpdateSurveyInfo();
    }

    public void ShowSurvey() {
        PlayerPrefs.SetInt("forceSurvey", 1);
        SurveyManager.ShowSurvey((bool success) => {
            PlayerPrefs.DeleteKey("forceSurvey");
            UpdateSurveyInfo();
        });
    }

    public void ForceDisconnect() {
        ClientController.LoseConnection();
        // The console is looked up among the parents, so the dismiss step is skipped when this tab
        // is not under a DebugConsole.
        DebugConsole dc = GetComponentInParent<DebugConsole>();
        if (dc != null) {
            dc.Dismiss();
        }
    }
}
