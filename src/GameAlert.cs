using System;
using UnityEngine;
using TMPro;

// A message with a row of buttons. The handler gets the title of the button pressed, once.
public class GameAlert : PresentableGameObject
{
	[SerializeField]
	private TMP_Text messageLabel;

	// The labels of the prefab's buttons, in the order of the titles.
	[SerializeField]
	private TMP_Text[] buttonLabels;

	private string[] buttonTitles;
	private Action<string> clickedHandler;

	// Alerts shown while the app starts stay up across its scene loads, as the launch waits for
	// their answer.
	public static void Show(string message, string[] buttonTitles, Action<string> onClicked, bool keepAcrossScenes)
	{
		Debug.LogFormat("GameAlert: {0} [{1}]", message, string.Join(" | ", buttonTitles));

		GameAlert alert = LoadPrefab<GameAlert>();
		if (keepAcrossScenes)
		{
			DontDestroyOnLoad(alert.gameObject);
		}
		alert.messageLabel.text = message;
		alert.buttonTitles = buttonTitles;
		alert.clickedHandler = onClicked;
		for (int i = 0; i < buttonTitles.Length && i < alert.buttonLabels.Length; i++)
		{
			alert.buttonLabels[i].text = buttonTitles[i];
		}
	}

	// Hooked to the buttons, each with its index.
	public void OnButtonClicked(int index)
	{
		Action<string> handler = clickedHandler;
		clickedHandler = null;
		if (handler != null)
		{
			handler(buttonTitles[index]);
		}
		Dismiss();
	}
}
