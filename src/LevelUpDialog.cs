/*
 * Level-up dialog that shows the level and the coin amount and returns a waiter that completes on
 * dismissal, so callers can yield on it or pass a callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelUpDialog : PresentableGameObject {
    private WaitForEffectCompletion waiter;
    private Action completionHandler;

    [SerializeField]
    private TextMeshProUGUI levelField;
    [SerializeField]
    private TextMeshProUGUI currencyAmountField;
    public static WaitForEffectCompletion Show(int level, int softCurrencyAmount, Action handler = null) {
        Debug.Log("LevelUpDialog.Show");

        LevelUpDialog dialog = LoadPrefab<LevelUpDialog>();
        dialog.completionHandler = handler;
        dialog.waiter = new WaitForEffectCompletion();

        // The level is shown one higher than the value passed, so level 4 displays as 5.
        dialog.levelField.text = (level + 1).ToStringLoc("N0");
        dialog.currencyAmountField.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", softCurrencyAmount.ToStringC());

        return dialog.waiter;
    }
    /// <summary>
    /// Completes the waiter first, then calls the optional handler; both are null-checked.
    /// </summary>
    public override void Dismiss() {
        base.Dismiss();
        Debug.Log("LevelUpDialog.Dismiss");

        if (waiter != null) {
            waiter.Complete();
        }
        if (completionHandler != null) {
            completionHandler();
        }
    }
}
