/*
 * Review prompt that starts on a greeting panel and branches: a player having fun sees the review
 * request, and an unhappy one sees the survey request. Each final button reports its ReviewResult
 * to the optional handler and closes the canvas.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;

public class ReviewMeCanvas : PresentableGameObject
{
    public enum ReviewResult
    {
        Now,
        Later,
		Survey,
		DeclinedSurvey
    }

    public RectTransform greetingsPanel;
    public RectTransform reviewRequestPanel;
    public RectTransform surveyRequestPanel;

    private Action<ReviewResult> completionHandler;

    public static void Show(Action<ReviewResult> handler = null)
    {
        // Loaded from Resources and instantiated directly, with the handler assigned before Start
        // runs.
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ReviewMeCanvas");
        GameObject prefabInstance = GameObject.Instantiate(prefab);
        ReviewMeCanvas dialog = prefabInstance.GetComponent<ReviewMeCanvas>();
        dialog.completionHandler = handler;
    }

    // Use this for initialization
    void Start()
    {
        // Only the greeting panel is switched on here; the other panels keep their prefab state
        // until the player chooses.
        greetingsPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Swaps the greeting panel for the review request.
    /// </summary>
    public void UserIsHavingFun()
    {
        greetingsPanel.gameObject.SetActive(false);
        reviewRequestPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Swaps the greeting panel for the survey request.
    /// </summary>
    public void UserIsHating()
    {
        greetingsPanel.gameObject.SetActive(false);
        surveyRequestPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Each result method calls the handler only when one was given, then dismisses either way.
    /// </summary>
    public void DeclinedSurvey()
    {
		if (completionHandler != null) {
			completionHandler(ReviewResult.DeclinedSurvey);
		}
		Dismiss();
    }

    public void ShowSurvey()
    {
		if (completionHandler != null) {
			completionHandler(ReviewResult.Survey);
		}
		Dismiss();
    }

    public void ReviewGame()
    {
        if (completionHandler != null) {
            completionHandler(ReviewResult.Now);
        }
        Dismiss();
    }

    public void ReviewLater()
    {
        if (completionHandler != null) {
            completionHandler(ReviewResult.Later);
        }
        Dismiss();
    }
}
