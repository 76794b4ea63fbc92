/*
 * Login-recovery dialog. The player either resets after a confirmation or retries the Facebook
 * login. The handler receives true for a confirmed reset and false for a successful retry.
 */
using System;

using UnityEngine;

public class ResetDialog : PresentableGameObject {
    private Action<bool> completionHandler;

    /// <summary>
    /// Loads and instantiates the prefab directly; despite the default, the handler must not be
    /// null, because Dismiss calls it without a check.
    /// </summary>
    public static void Show(Action<bool> handler = null) {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ResetDialog");
        GameObject prefabInstance = Instantiate(prefab);
        ResetDialog dialog = prefabInstance.GetComponent<ResetDialog>();
        dialog.completionHandler = handler;
    }
    public void Reset() {
        // If the confirmation is declined, nothing happens and the dialog stays open.
        ConfirmDialog.Show((confirmed) => {
            if (confirmed) {
                Dismiss(true);
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog("Reset");
            }
        });
    }
    public void TryAgain() {
        AnalyticsManager.Health_FB_Login_InvalidTokenDialog("TryAgain");
        // A cancelled or failed retry keeps the dialog open, and only a successful login closes
        // it, reporting false.
        FacebookManager.ShowLoginUI((result) => {
            if (result.IsCancelled) {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Cancelled");
            }
            else if (result.IsError) {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry(result.error.code.ToString());
                ErrorDialog.Show(result.ErrorMessage);
            }
            else {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Success");
                Dismiss(false);
            }
        });
    }
    /// <summary>
    /// Reports the outcome to the handler before closing.
    /// </summary>
    public void Dismiss(bool success) {
        completionHandler(success);
        Dismiss();
    }
}
