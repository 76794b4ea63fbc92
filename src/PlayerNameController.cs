/*
 * Lets the player choose a display name, filled in at first with a generated one. Each edit is
 * checked for length and against names the server already refused, and the error label shows the
 * result. Submit sends the name to PlayFab only while no error shows, and disables the button
 * while it waits. On the reply it either raises onPlayerNameChanged, or records the error and
 * raises onFailedToUpdate. Every outcome is logged to analytics, tagged with whether the name
 * differs from the generated one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using FMODUnity;

public class PlayerNameController : MonoBehaviour
{
	[Serializable]
	public class PlayerNameControllerEvent : UnityEvent { }

	[Header("Connections")]
	[SerializeField, Space]
	private Button updateButton;
	[SerializeField]
	private TMP_Text errorLabel;
	[SerializeField]
	private TMP_InputField nameInput;

	[Space, Header("Events")]
	[SerializeField]
	private PlayerNameControllerEvent onPlayerNameChanged;
	[SerializeField]
	private PlayerNameControllerEvent onFailedToUpdate;

	[Header("Configuration")]
	[SerializeField]
	private int minCharCount = 2;
	[SerializeField]
	private int maxCharCount = 16;

	private string generatedName;

	/// <summary>
	/// Maps a lowercased name to the error the server gave for it, so typing that name again shows
	/// the error without a request.
	/// </summary>
	private Dictionary<string, string> failedValues = new Dictionary<string, string>();
	/// <summary>
	/// The error state is read from the label: it counts only when the label is active and its text
	/// is not empty.
	/// </summary>
	private bool isError { get { return errorLabel.gameObject.activeSelf && !String.IsNullOrEmpty(errorLabel.text); } }

	void Start()
	{
		generatedName = PlayerNameGenerator.Generate();
		nameInput.text = generatedName;
		// The listener is added after the text is set, so the generated name is not checked;
		// ClearError starts the screen without an error.
		nameInput.onValueChanged.AddListener(OnValueChanged);
		updateButton.onClick.AddListener(Submit);
		ClearError();
	}

	#region Verification
	private void OnValueChanged(string value)
	{
		// Lowercasing makes "Ace" and "ace" match the same failedValues entry.
		value = value.ToLowerInvariant();
		// With the default limits of 2 to 16, "a" is too short and a 17-character name is too
		// long.
		if (value.Length < minCharCount)
		{
			ShowError(LocalizationManager.GetLocalizedString("STRING_NAME_ERROR_SHORT"));
		}
		else if (value.Length > maxCharCount)
		{
			ShowError(LocalizationManager.GetLocalizedString("STRING_NAME_ERROR_LONG"));
		}
		else if (failedValues.ContainsKey(value))
		{
			ShowError(failedValues[value]);
		}
		else
		{
			ClearError();
		}
	}

	private void AddError(string name, string error)
	{
		failedValues[name.ToLowerInvariant()] = error;
		ShowError(error);
	}
	private void ShowError(string text)
	{
		errorLabel.text = text;
	}
	private void ClearError()
	{
		errorLabel.text = string.Empty;
	}
	#endregion

	#region Submit
	private bool isCustomName => nameInput.text != generatedName;

	private void Submit()
	{
		if (!isError)
		{
			updateButton.enabled = false;
			ActivityOverlay overlay = ActivityOverlay.Show();
			PlayFabManager.UpdateUserTitleDisplayName(nameInput.text, (result, error) =>
			{
				overlay.Dismiss();
				if (error != null)
				{
					HandleSubmitError(error);
				}
				else
				{
					HandleSubmitSuccess();
				}
			});
		}
		else
		{
			// With an error showing, Submit only logs which check failed, and the button stays
			// enabled.
			if (nameInput.text.Length < minCharCount)
			{
				AnalyticsManager.Log_FTUE_UserName("TooShort", isCustomName);
			}
			else if (nameInput.text.Length > maxCharCount)
			{
				AnalyticsManager.Log_FTUE_UserName("TooLong", isCustomName);
			}
			else
			{
				AnalyticsManager.Log_FTUE_UserName("PreviousValueFailed", isCustomName);
			}
		}
	}
	private void HandleSubmitSuccess()
	{
		ClearError();
		AnalyticsManager.Log_FTUE_UserName("Success", isCustomName);
		TriggerOnPlayerNameChanged();
	}

	private void HandleSubmitError(PlayFab.PlayFabError error)
	{
		// The answer can arrive after this object was destroyed.
		if (this == null)
		{
			return;
		}
		switch (error.Error)
		{
			case PlayFab.PlayFabErrorCode.UsernameNotAvailable:
				AddError(nameInput.text, LocalizationManager.GetLocalizedString("STRING_NAME_ERROR_TAKEN"));
				AnalyticsManager.Log_FTUE_UserName("AlreadyTaken", isCustomName);
				break;
			case PlayFab.PlayFabErrorCode.ProfaneDisplayName:
				AddError(nameInput.text, LocalizationManager.GetLocalizedString("STRING_NAME_ERROR_BAD_LANGUAGE"));
				AnalyticsManager.Log_FTUE_UserName("ContainsProfanity", isCustomName);
				break;
			default:
				Debug.LogError(error.ErrorMessage);
				ShowError(error.ErrorMessage);
				AnalyticsManager.Log_FTUE_UserName(error.Error.ToString(), isCustomName);
				break;
		}

		// The button is enabled again only after a failure; after a success it stays disabled.
		updateButton.enabled = true;
		TriggerOnFailedToUpdate();
	}
	#endregion

	#region Events
	private void TriggerOnPlayerNameChanged()
	{
		if (this == null)
		{
			return;
		}
		AnalyticsManager.Log_FTUE_UsernameDismiss(isCustomName);
		onPlayerNameChanged.Invoke();
	}

	private void TriggerOnFailedToUpdate()
	{
		if (this == null)
		{
			return;
		}
		onFailedToUpdate.Invoke();
	}
	#endregion
}
