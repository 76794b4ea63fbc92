/*
 * Shows a player's insurance amount by activating this object and writing the label, and hides it
 * by deactivating.
 */
using TMPro;
using UnityEngine;

public class InsuranceIndicator : MonoBehaviour
{
    [SerializeField]
    TMP_Text amountLabel;

    public void Show(int amount)
    {
        this.gameObject.SetActive(true);
        amountLabel.text = amount.ToStringSIC();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
