/*
 * Decides when to offer an in-game survey and records the player's answer. Progress is kept
 * through PlayFabManager values whose keys include the survey URL, so each survey URL has its own
 * decline count, last-prompt game count and completion record. ShowSurvey checks the eligibility
 * rules in ShouldShowSurvey, records the prompt, shows SurveyCanvas and, on acceptance, opens the
 * survey in a web view.
 */
using PlayFab;
using UnityEngine;
using System.Text;

public static class SurveyManager
{
    /// <summary>
    /// Static, so it starts false each run; the first ShowSurvey call of a run only sets it and
    /// never prompts.
    /// </summary>
    private static bool hasTriggered = false;
    private const string SurveyURL = "https://www.surveymonkey.com/r/F7RGS6M";
    private const string CompletedSurveyKey = "sm:Reviewed_" + SurveyURL;

    /// <summary>
    /// Two declines stop all further prompts.
    /// </summary>
    private static bool DeclineCountExceeded { get { return DeclinedCount >= 2; } }

    private static bool IsEnabled 
    { 
        get 
        { 
            // Do not survey those below level 12
            if (ProgressionManager.Level < 12) return false;
            if (DeclineCountExceeded) return false;
            return true;
        } 
    }

    public static int DeclinedCount 
    { 
        get { return PlayFabManager.GetIntValue(string.Format("sm:laterCount_{0}", SurveyURL)); }
        set { PlayFabManager.SetValue(string.Format("sm:laterCount_{0}", SurveyURL), value); }
    }

    public static int GameCountAtLastSurveyPrompt
    { 
        get { return PlayFabManager.GetIntValue(string.Format("sm:gameCount_{0}", SurveyURL)); }
        set { PlayFabManager.SetValue(string.Format("sm:gameCount_{0}", SurveyURL), value); }
    }

    public static bool hasDoneSurvey { get { return !string.IsNullOrEmpty(CompletedSurveyURL); } }

    public static string CompletedSurveyURL { 
        get { return PlayFabManager.GetStringValue(CompletedSurveyKey); } 
        set { PlayFabManager.SetValue(CompletedSurveyKey, value); } 
    }
	
    private static bool ShouldShowSurvey
        { 
            get { 
            // [DEBUG]
            if (AppController.IsDebug && PlayerPrefs.HasKey("forceSurvey")) return true;

            // Eligibility
            // Do not survey those below level 12 or those who've declined too many times
            if (!IsEnabled) return false;
            // Only once
            if (hasDoneSurvey) return false;
            // Already asked this game
            if (GameCountAtLastSurveyPrompt == StatisticsManager.GamesPlayed) return false;

            // Example: a last prompt at game 30 with no declines needs GamesPlayed of at least 40,
            // since 30 + 10 > 39 rejects game 39; after one decline the gap is 25, so game 55.
            int gameCountRequirement = 0;
            if (DeclinedCount == 1) {
                // Second time needs at least [25] games extra
                gameCountRequirement = 25;
            } else {
                // Otherwise needs at least [10] games
                gameCountRequirement = 10;
            }
            if (GameCountAtLastSurveyPrompt + gameCountRequirement > StatisticsManager.GamesPlayed) return false;

            return true;
        } 
    }

    public static bool ShowSurvey(System.Action<bool> completionHandler = null)
    {
        if (!hasTriggered)
        {
            hasTriggered = true;
            return false;
        }

        if (!ShouldShowSurvey) return false;

        // Recorded before the canvas shows, so the next check waits the full gap whatever the
        // answer.
        GameCountAtLastSurveyPrompt = StatisticsManager.GamesPlayed;
        SurveyCanvas.Show(delegate(SurveyCanvas.SurveyResult result) {

            // Only Survey and DeclinedSurvey change state; any other result leaves the counters as
            // they are and does not call completionHandler.
            switch (result)
            {
                case SurveyCanvas.SurveyResult.Survey:
                    // Stored before the web view opens, so the survey counts as done even if the
                    // view is closed early.
                    CompletedSurveyURL = SurveyURL;

                    WebViewRequest request = WebViewRequest.GetRequest(SurveyURL);
                    WebView.Show(request, delegate {
                        if (completionHandler != null) completionHandler(true);
                    });

                    AnalyticsManager.Log_SurveyResult("Accepted");
                    break;
            
                case SurveyCanvas.SurveyResult.DeclinedSurvey:
                    DeclinedCount++;
                    AnalyticsManager.Log_SurveyResult("Rejected");
                    break;
            }

            // After accepting, the handler is called when the web view closes; a decline answers
            // false here.
            if (completionHandler != null && result == SurveyCanvas.SurveyResult.DeclinedSurvey) completionHandler(false);
        });
        return true;
    }

    /// <summary>
    /// Clears the decline count and completion record but leaves GameCountAtLastSurveyPrompt, so
    /// the game-gap rule still applies after a reset.
    /// </summary>
    public static void Reset()
    {
        DeclinedCount = 0;
        CompletedSurveyURL = null;
    }

    /// <summary>
    /// Debug text listing the survey settings and stored counters, one per line.
    /// </summary>
    public static string GetState()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("Survey URL                  {0}\n", SurveyURL);
        sb.AppendFormat("Has Done Survey             {0}\n", hasDoneSurvey);
        sb.AppendFormat("DeclinedCount               {0}\n", DeclinedCount);
        sb.AppendFormat("GameCountAtLastSurveyPrompt {0}\n", GameCountAtLastSurveyPrompt);

        return sb.ToString();
	}
}
