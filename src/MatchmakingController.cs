using TMPro;
using UnityEngine;
using UnityEngine.UI;

// MatchmakingController: Use to manage the UI display whilst matchmaking
public class MatchmakingController : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI LocationField;

	[SerializeField]
	private LocalizedText MessageField;

	private float startMatchmakingTime;

	private bool cancelled;
	private ActivityOverlay cancelOverlay;

	private ClientController.ClientState lastState;

	private string cancelReason = "Unknown";

	private void OnEnable()
	{
		// Subscribed only while enabled and removed in OnDisable, so a disabled panel gets no
		// error callbacks. Each enable is a new search, not yet cancelled.
		cancelled = false;
		ClientController.OnError += OnError;
		LocationField.text = LocalizationManager.GetLocalizedString(LocationManager.currentLocation.nameLocKey);
		startMatchmakingTime = Time.unscaledTime;
	}

	private void OnDisable()
	{
		ClientController.OnError -= OnError;
	}

	void Update()
	{
		// The message key changes only on a state transition, not every frame.
		if(lastState != ClientController.CurrentState)
		{
			lastState = ClientController.CurrentState;
			switch(ClientController.CurrentState)
			{
				case ClientController.ClientState.SearchingForMatch:
					MessageField.SetKey("STRING_MATCHMAKING_2_MATCHMAKINGCALL");
					break;
				case ClientController.ClientState.Connecting:
					MessageField.SetKey("STRING_MATCHMAKING_3_CONNECTTOLOBBY");
					
					break;
				case ClientController.ClientState.WaitingForAuth:
					MessageField.SetKey("STRING_MATCHMAKING_4_AUTHENTICATION");
					break;
				case ClientController.ClientState.Connected:
					MessageField.SetKey("STRING_MATCHMAKING_5_STARTGAMEMESSAGE");
					break;
			}
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			// Going to the background cancels matchmaking outright and is logged with the cause
			// "Background".
			CancelMatchmaking(false, "Background");
		}
	}

	/* 
	* If we get a matchmake error, we'll show a popup, however this does not gracefully cancel matchmaking as it 
	* relies on the player's input back at the scrolling bar panel.
	* To address this, we hook into the ClientController events. 
	*/

	private void OnError(ClientController.ClientError error)
	{
		// After a cancel, the error the server sends when it drops the connection finishes the
		// abort, and no error dialog is shown.
		if (cancelled)
		{
			if (cancelOverlay != null)
			{
				cancelOverlay.Dismiss();
			}

			AnalyticsManager.Log_Matchmaking_AbortSuccess(Time.unscaledTime - startMatchmakingTime, ClientController.RetryCount,
				$"{((int)ClientController.CurrentState).ToString()}:{ClientController.CurrentState.ToString()}", cancelReason);
			AppController.CancelMatchmaking();
			return;
		}
		switch (error)
		{
			case ClientController.ClientError.MatchmakeFailed:
				ShowError(LocalizationManager.GetLocalizedString("STRING_MATCHMAKING_FAIL", error));
				break;
			case ClientController.ClientError.MatchmakeDown:
				ShowError(LocalizationManager.GetLocalizedString("STRING_MATCHMAKING_DOWN", error));
				break;
			case ClientController.ClientError.MatchmakeConnectFailed:
				ShowError(LocalizationManager.GetLocalizedString("STRING_MATCHMAKING_CONNECTION_FAIL", error));
				break;
			case ClientController.ClientError.ServerConnectFailed:
				ShowRetry(LocalizationManager.GetLocalizedString("STRING_SERVER_CONNECTION_FAIL", error));
				break;
			case ClientController.ClientError.ServerError:
				ShowRetry(LocalizationManager.GetLocalizedString("STRING_SERVER_DISCONNECT_ERROR", error));
				break;
			case ClientController.ClientError.ServerDisconnected:
				ShowRetry(LocalizationManager.GetLocalizedString("STRING_SERVER_DISCONNECT_NETWORKERROR", error));
				break;
			case ClientController.ClientError.Banned:
				// The banned message is given the player's PlayFab id instead of the error value.
				ShowError(LocalizationManager.GetLocalizedString("STRING_ERROR_BANNED", PlayFabManager.PlayFabId));
				break;
			default:
				ShowError(LocalizationManager.GetLocalizedString("STRING_MATCHMAKING_UNKNOWN_ERROR", error));
				break;
		}
	}

	private void ShowRetry(string message)
	{
		var retryButton = LocalizationManager.GetLocalizedString("STRING_RETRY");
		var cancel = LocalizationManager.GetLocalizedString("STRING_CANCEL");
		GameAlert.Show(message, new string[] { cancel, retryButton }, (result) =>
		{
			if (result == retryButton)
			{
				RetryMatchmaking();
			}
			else
			{
				CancelMatchmaking(true, "RetryCancel");
			}
		}, false);
	}

	private void ShowError(string message)
	{
		ErrorDialog.Show(message, () =>
		{
			CancelMatchmaking(true, "Error");
			AnalyticsManager.Log_MatchmakingError(true);
		});
	}

	private void RetryMatchmaking()
	{
		ClientController.RetryMatchmaking();
	}

	public void CancelMatchmaking()
	{
		CancelMatchmaking(false, "X_Button");
	}

	public void CancelMatchmaking(bool failed, string cause)
	{
		// Only the first cancel of a search counts; later calls, including ones from error dialogs,
		// return here.
		if (cancelled)
			return;

		cancelReason = cause;
		AnalyticsManager.Log_Matchmaking_AbortAttempted(Time.unscaledTime - startMatchmakingTime, ClientController.RetryCount,
			failed, $"{((int) ClientController.CurrentState).ToString()}:{ClientController.CurrentState.ToString()}", cause);
		cancelOverlay = ActivityOverlay.Show();
		// Set before calling ClientController so that an error raised during the cancel takes the
		// abort path in OnError.
		cancelled = true;
		bool disconnected = ClientController.CancelMatchmaking();

		//  If they cancel late, sometimes the server can still cut them off and it injects the event
		if (disconnected)
		{
			AnalyticsManager.Log_Matchmaking_AbortSuccess(Time.unscaledTime - startMatchmakingTime, ClientController.RetryCount,
				$"{((int) ClientController.CurrentState).ToString()}:{ClientController.CurrentState.ToString()}", cause);
			cancelOverlay.Dismiss();
			AppController.CancelMatchmaking();
		}
	}
}
