/*
 * Backs the settings screen. Start locks forfeit during a FTUE game and copies every stored
 * setting onto its toggle. Each Toggle handler flips the stored setting only when the incoming
 * value differs, then re-syncs the toggles. Other handlers open the support and privacy pages in a
 * web view, run Facebook login as a coroutine that waits on its callback, and confirm reset or
 * forfeit through an alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	[SerializeField]
	private Button forfeitButton;

	[SerializeField, Header("Toggles")]
	private Toggle musicToggleButton;
	[SerializeField]
	private Toggle soundToggleButton;
	[SerializeField]
	private Toggle notificationToggleButton;
	[SerializeField]
	private Toggle vibrationToggleButton;
    [SerializeField]
    private Toggle chatToggleButton;
	[SerializeField]
	private Toggle qualityToggleButton;


	private void Start()
	{
		if (forfeitButton != null)
		{
			if (GameBoardManager.IsFTUEGame == true)
			{
				forfeitButton.interactable = false;
			}
		}
		UpdateToggleButtons();
	}

	public void ShowSupport()
	{
		string url = "https://www.studio.example/game_support/support/Blackjack_CS.php";
		// The diagnostic text is UTF-8 encoded and then Base64 encoded, so it travels as one form
		// field named parameters in the POST body.
		byte[] textBytes = Encoding.UTF8.GetBytes(SystemInfoManager.GetDiagnosticInfo());
		string base64 = Convert.ToBase64String(textBytes);
		Dictionary<string, string> parameters = new Dictionary<string, string>(){
			{ "parameters", base64 }
		};
		var r = WebViewRequest.PostRequest(url, parameters);
		WebView.Show(r);
	}

	public void ShowPrivacyPolicy()
	{
		string url = "https://studio.example/Privacy.html";
		var r = WebViewRequest.GetRequest(url);
		WebView.Show(r);
	}

	public void LoginToFacebook()
	{
		StartCoroutine(HandleFacebookLogin());
	}

	IEnumerator HandleFacebookLogin()
	{
		// The overlay stays up until the login callback runs. done is the flag the loop below
		// polls once per frame, because the callback may arrive on a later frame.
		var overlay = ActivityOverlay.Show();
		bool done = false;
		bool success = false;
		Rewards loginRewards = null;
		AppController.LoginToFacebook("FTUE", (rewards, error) =>
		{
			overlay.Dismiss();
			if (error == null)
			{
				if (PlayFabManager.IsNewAccount)
					AnalyticsManager.Log_FTUE_LoginRequest("New Player");
				else
					AnalyticsManager.Log_FTUE_LoginRequest("Returning Player");

				success = true;
				loginRewards = rewards;
			}
			else
			{
				AnalyticsManager.Log_FTUE_LoginRequest("Failed");
				ErrorDialog.Show(error);
			}
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
		// Rewards are shown only after a successful login. Yielding the returned wait object holds
		// this coroutine until the main menu's reward coroutine calls Complete on it.
		if(success && loginRewards != null)
		{
			yield return MainMenuController.HandleRewards(loginRewards);
		}
	}

	/// <summary>
	/// Null checks let a panel prefab leave out any toggle. Setting isOn raises onValueChanged when
	/// the value changes, and the early return in each Toggle method turns that echo into a no-op.
	/// </summary>
	void UpdateToggleButtons()
	{
		if (musicToggleButton != null)
			musicToggleButton.isOn = LocalUserSettings.isMusicEnabled;

		if (soundToggleButton != null)
			soundToggleButton.isOn = LocalUserSettings.isSFXEnabled;

		if (vibrationToggleButton != null)
			vibrationToggleButton.isOn = LocalUserSettings.isVibrationEnabled;

		if (notificationToggleButton != null)
			notificationToggleButton.isOn =
				LocalUserSettings.isLocalNotificationsEnabled;

		if (chatToggleButton != null)
			chatToggleButton.isOn = LocalUserSettings.isPlayerChatEnabled;

		if (qualityToggleButton != null)
			qualityToggleButton.isOn = LocalUserSettings.isQualityHigh;

	}

	public void ToggleMusic(bool value)
	{
		// The setting is flipped rather than assigned, which is only correct because the guard has
		// already shown value differs. Mute is the inverse of enabled: turning music off mutes the
		// Music bus.
		if (value == LocalUserSettings.isMusicEnabled) return;
		LocalUserSettings.isMusicEnabled = !LocalUserSettings.isMusicEnabled;
		FMODUnity.RuntimeManager.GetBus("bus:/Music").setMute(!LocalUserSettings.isMusicEnabled);
		UpdateToggleButtons();
	}

	public void ToggleSFX(bool value)
	{
		if (value == LocalUserSettings.isSFXEnabled) return;
		LocalUserSettings.isSFXEnabled = !LocalUserSettings.isSFXEnabled;
		FMODUnity.RuntimeManager.GetBus("bus:/SFX").setMute(!LocalUserSettings.isSFXEnabled);
		UpdateToggleButtons();
	}

	public void ToggleChat(bool value)
	{
		if (value == LocalUserSettings.isPlayerChatEnabled) return;
		LocalUserSettings.isPlayerChatEnabled = !LocalUserSettings.isPlayerChatEnabled;
		UpdateToggleButtons();
	}

	public void ToggleVibrations(bool value)
	{
		if (value == LocalUserSettings.isVibrationEnabled) return;
		LocalUserSettings.isVibrationEnabled = !LocalUserSettings.isVibrationEnabled;
		UpdateToggleButtons();
	}

	public void ToggleNotifications(bool value)
	{
		if (value == LocalUserSettings.isLocalNotificationsEnabled) return;
		LocalUserSettings.isLocalNotificationsEnabled = !LocalUserSettings.isLocalNotificationsEnabled;
		UpdateToggleButtons();
	}

	public void ToggleQuality(bool value)
	{
		if(value == LocalUserSettings.isQualityHigh) return;

		LocalUserSettings.isQualityHigh = !LocalUserSettings.isQualityHigh;
		UpdateToggleButtons();
	}

	public void ResetGame()
	{
		var promptText = LocalizationManager.GetLocalizedString("STRING_RESET_PROMPT");
		var cancel = LocalizationManager.GetLocalizedString("STRING_RESET_CANCEL");
		var resetButton = LocalizationManager.GetLocalizedString("STRING_RESET_CONFIRM");
		// The pressed button is matched by its localized label, so the cancel and confirm strings
		// must differ.
		GameAlert.Show(promptText, new string[]{cancel, resetButton}, (button) =>
		{

			if (button == resetButton)
			{
				// Deletes every PlayerPrefs key for the app, not only these settings, and then
				// quits. Cancel does nothing.
				PlayerPrefs.DeleteAll();
				Application.Quit();
			}
		}, false);
	}

	public void DeleteData()
	{
	}

	public void Forfeit()
	{
		var promptText = LocalizationManager.GetLocalizedString("STRING_FORFEIT_PROMPT");
		var cancel = LocalizationManager.GetLocalizedString("STRING_FORFEIT_CANCEL");
		var forfeit = LocalizationManager.GetLocalizedString("STRING_FORFEIT_CONFIRM");
		GameAlert.Show(promptText, new string[]{ cancel, forfeit}, (button) =>
		{
			if (button == forfeit)
			{
				AppController.ExitGame(true);
			}
		}, false);
	}
}
