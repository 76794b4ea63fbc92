/*
 * Shows the current bet as a label and activates itself whenever the bet is set; Hide deactivates
 * it. Each enable sets its scale to zero, and each disable resets the bet to zero.
 */
using UnityEngine;
using TMPro;

public class BetTokenController : MonoBehaviour
{
	[SerializeField]
	private TMP_Text label;

	private int _currentBet;

	void OnEnable()
	{
		transform.localScale = Vector3.zero;
		UpdateLabel();
	}

	void OnDisable()
	{
		_currentBet = 0;
	}

	void UpdateLabel()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		label.text = currentBet.ToStringSI();
	}

	public int currentBet
	{
		get
		{
			return _currentBet;
		}
		set
		{
			_currentBet = value;
			UpdateLabel();
		}
	}

	public void Hide()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
