/*
 * Survey prompt loaded from Resources; each button reports Survey or DeclinedSurvey to the
 * optional handler and closes the canvas.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;

public class SurveyCanvas : PresentableGameObject
{
    public enum SurveyResult
    {
        Survey,
		DeclinedSurvey
    }

    private Action<SurveyResult> completionHandler;

    public static void Show(Action<SurveyResult> handler = null)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/SurveyCanvas");
        GameObject prefabInstance = GameObject.Instantiate(prefab);
        SurveyCanvas dialog = prefabInstance.GetComponent<SurveyCanvas>();
        dialog.completionHandler = handler;
    }

    /// <summary>
    /// The handler is skipped when Show was called without one, and the dialog closes either way.
    /// </summary>
    public void DeclinedSurvey()
    {
		if (completionHandler != null) {
			completionHandler(SurveyResult.DeclinedSurvey);
		}
		Dismiss();
    }

    public void ShowSurvey()
    {
		if (completionHandler != null) {
			completionHandler(SurveyResult.Survey);
		}
		Dismiss();
    }

}
