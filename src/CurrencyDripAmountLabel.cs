/*
 * Keeps a localized collect-button label showing the current soft-currency drip amount. It
 * refreshes at start and on each CurrencyDripManager state notification, and unregisters when
 * destroyed.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class CurrencyDripAmountLabel : MonoBehaviour
{
    private TMP_Text label;

    void Awake()
    {
        label = GetComponent<TMP_Text>();
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateValue();

        NotificationManager.AddObserver("CurrencyDripManager.StateUpdatedNotification", n =>
        {
            UpdateValue();
        });
    }

    private void UpdateValue()
    {
        // The cast to int drops any fractional part of the amount before it is formatted.
        var amount = (int)CurrencyDripManager.SoftCurrencyAmount;
        label.text = LocalizationManager.GetLocalizedString("STRING_CURRENCYDRIP_COLLECT_BUTTON", amount.ToStringSIC());
    }

    private void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }
}
