/*
 * Shows a currency amount; every set of amount, even to the same value, rewrites the localized
 * text.
 */
using UnityEngine;
using TMPro;

public class CurrencyVisualEffect : VisualEffect
{
	private int _amount = 0;

	public int amount
	{
		get
		{
			return _amount;
		}

		set
		{
			_amount = value;
			textMesh.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", _amount.ToStringC());
		}
	}

	[SerializeField]
	private TextMeshProUGUI textMesh;
}
