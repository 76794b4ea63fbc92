/*
 * Sets its label to the localized round-start string formatted with roundNumber, which the manager
 * assigns before Start runs.
 */
using UnityEngine;
using TMPro;

public class RoundStartVisualEffect : VisualEffect
{
	[System.NonSerialized]
	public int roundNumber;

	[SerializeField]
	private TMP_Text label;

	private void Start()
	{
		if (label != null)
		{
			label.text = LocalizationManager.GetLocalizedString("STRING_GAME_ROUND_START", roundNumber);
		}
	}
}
