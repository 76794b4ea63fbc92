using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Asks for a store review after a won game. "Later" counts as a decline; after more than three
/// declines the player is not asked again until Reset.
/// </summary>
public static class ReviewManager
{
    private const string HasReviewedKey = "rm:hasReviewed";
    private const string DeclinedCountKey = "rm:laterCount";
    // The unhappy branch offers the same survey as SurveyManager.
    private const string SurveyURL = "https://www.surveymonkey.com/r/F7RGS6M";

    public static bool hasReviewed
    {
        get { return PlayFabManager.GetBoolValue(HasReviewedKey); }
        private set { PlayFabManager.SetValue(HasReviewedKey, value); }
    }

    public static int DeclinedCount
    {
        get { return PlayFabManager.GetIntValue(DeclinedCountKey); }
        set { PlayFabManager.SetValue(DeclinedCountKey, value); }
    }

    private static bool ShouldShowReview
    {
        get
        {
            // [DEBUG]
            if (AppController.IsDebug && PlayerPrefs.HasKey("forceReview")) return true;

            if (hasReviewed) return false;
            if (DeclinedCount > 3) return false;
            // Only right after a win
            return LocalUserSettings.lastCompletedGameRank == 1;
        }
    }

    public static bool ShowReview(Action<bool> completionHandler = null)
    {
        if (!ShouldShowReview) return false;

        // The win is used up here, so coming back to the menu without a new win does not ask again.
        LocalUserSettings.lastCompletedGameRank = 0;
        ReviewMeCanvas.Show(delegate(ReviewMeCanvas.ReviewResult result) {

            switch (result)
            {
                case ReviewMeCanvas.ReviewResult.Now:
                    hasReviewed = true;
                    Application.OpenURL(PlayFabManager.TitleData.configuration.settings.appDownloadUrl);
                    break;

                case ReviewMeCanvas.ReviewResult.Survey:
                    // An unhappy player is not asked for a review again.
                    hasReviewed = true;
                    WebView.Show(WebViewRequest.GetRequest(SurveyURL));
                    break;

                default:
                    DeclinedCount++;
                    break;
            }

            AnalyticsManager.Log_ReviewResult(result.ToString());
            if (completionHandler != null) completionHandler(result == ReviewMeCanvas.ReviewResult.Now);
        });
        return true;
    }

    public static void Reset()
    {
        DeclinedCount = 0;
        hasReviewed = false;
    }

    public static string GetState()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("Has Reviewed          {0}\n", hasReviewed);
        sb.AppendFormat("DeclinedCount         {0}\n", DeclinedCount);
        sb.AppendFormat("lastCompletedGameRank {0}\n", LocalUserSettings.lastCompletedGameRank);

        return sb.ToString();
    }
}
