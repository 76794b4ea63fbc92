/*
 * Insurance prompt that loads either the even-money prefab or the regular one, shows the cost, and
 * reports to the handler whether the player accepted.
 */
using System;

using UnityEngine;

public class InsuranceDialog : PresentableGameObject {

    [SerializeField]
    private TMPro.TMP_Text costLabel;
    private int cost = 0;
    private bool didAccept = false;

    private Action<bool> completionHandler;

    /// <summary>
    /// Cost and handler are assigned straight after loading, and Start reads cost when it runs.
    /// </summary>
    public static void Show(bool evenMoney, int cost, Action<bool> handler) {
        InsuranceDialog dialog = null;
        if (evenMoney) {
            dialog = LoadPrefab<InsuranceDialog>("Prefabs/Dialogs/InsuranceEvenMoneyDialog");
        } else {
            dialog = LoadPrefab<InsuranceDialog>("Prefabs/Dialogs/InsuranceDialog");
        }
        dialog.cost = cost;
        dialog.completionHandler = handler;
    }

    private void Start() {
        
        // When the next move is announced, the dialog closes through the base Dismiss, so the
        // completion handler is not called on that path.
        NotificationManager.AddObserver("GameController.NextMoveNotificaiton", delegate(Notification n) {
            NotificationManager.RemoveObserver(this, "GameController.NextMoveNotificaiton");
            base.Dismiss();
        });

        costLabel.text = cost.ToStringC();

    }

    public void Accept() {
        didAccept = true;
        Dismiss();
    }
    /// <summary>
    /// Removes the next-move observer before reporting, so it cannot close the dialog again; the
    /// handler must be non-null, because it is called without a check.
    /// </summary>
    public override void Dismiss() {
        NotificationManager.RemoveObserver(this, "GameController.NextMoveNotificaiton");
        completionHandler(didAccept);
        base.Dismiss();
    }

}
