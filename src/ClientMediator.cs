/*
 * Runs the client side of a remote game: in remote mode it starts the game controller and takes
 * the shared network board, otherwise it switches itself off. While enabled it listens to
 * ClientController events. Each frame it hands at most one queued server move to a coroutine that
 * waits out the move's delay and then applies it to the board. On a disconnect it shows an overlay
 * and asks ClientController to rejoin the previous game; if that fails, the player can retry or
 * leave. Being kicked or eliminated turns the reconnect flow off.
 */
using System.Collections;
using UnityEngine;

public class ClientMediator : MonoBehaviour {

	[SerializeField]
	GameViewController viewController;

	[SerializeField]
	GameController gameController;

	NetworkGameBoard gameboard;
	/// <summary>
	/// Set by a kick; like localPlayerEliminated, it stops OnDisconnected from starting a
	/// reconnect.
	/// </summary>
	bool kicked = false;
	bool localPlayerEliminated = false;
	/// <summary>
	/// True while a reconnect is pending and OnReconnected is subscribed to OnReadyToStart; a
	/// disconnect in this state means the attempt failed.
	/// </summary>
	bool reconnecting = false;
	ActivityOverlay reconnectOverlay = null;

	/// <summary>
	/// Keeps Update from starting a second ProcessNextMove before the current one finishes, so
	/// moves are applied strictly in queue order.
	/// </summary>
	bool processingMove = false;

	void Start() {
		if (GameBoardManager.activeGameType == GameType.PlayRemote) {
			gameController.StartGame();
			gameboard = GameBoardManager.gameBoard as NetworkGameBoard;
		} else {
			// Outside remote games this component has no job; deactivating the object also runs
			// OnDisable.
			gameObject.SetActive (false);
		}
	}

	void OnEnable() {
		ClientController.OnEmote += ShowEmote;
		ClientController.OnDisconnected += OnDisconnected;
		ClientController.OnKicked += OnKicked;
		ClientController.OnPlayerEliminated += PlayerEliminated;
	}

	void OnDisable() {
		ClientController.OnEmote -= ShowEmote;
		ClientController.OnDisconnected -= OnDisconnected;
		ClientController.OnKicked -= OnKicked;
		ClientController.OnPlayerEliminated -= PlayerEliminated;

		// Drops the pending reconnect handler so a reconnect that completes after this object is
		// disabled does not call into it.
		if (reconnecting) {
			ClientController.OnReadyToStart -= OnReconnected;
		}
		if (reconnectOverlay != null) {
			reconnectOverlay.Dismiss ();
			reconnectOverlay = null;
		}
	}

	void Update() {
		// A move starts only when none is in flight, one is queued, and the view says it is ready
		// for another.
		if (!processingMove && ClientController.HasQueuedMoves() && viewController.ReadyForMove) {
			processingMove = true;
			StartCoroutine(ProcessNextMove ());
		}
	}

	IEnumerator ProcessNextMove() {
		Move move = ClientController.GetQueuedMove();

		if (move.delay > 0f) {
			yield return new WaitForSeconds (move.delay);
		}

		gameboard.OnReceivedMove (move);
		// Cleared only after the move is applied, so Update can start the next one on a later
		// frame.
		processingMove = false;
	}

	void ShowEmote(EmoteMessage emote) {
		viewController.GetPlayerProfile (emote.playerID).ShowEmote (emote.emoteID);
	}

	public void SendEmote(EmoteID id) {
		ClientController.SendEmote (id);
	}

	void PlayerEliminated(int playerId) {
		if (playerId == gameboard.myPlayerId) {
			localPlayerEliminated = true;
		}
		// Rank is computed before the state changes to Eliminated, so it uses the active count at
		// the moment of elimination.
		gameboard.players [playerId].rank = gameboard.ActivePlayerCount - 1;
		gameboard.players [playerId].playerState = PlayerState.Eliminated;
		PlayerEliminatedNotification.Post (this, playerId, gameboard);
		viewController.GetPlayerProfile (playerId).isEliminated = true;
	}

	void OnDisconnected () {
		if (reconnectOverlay != null) {
			reconnectOverlay.Dismiss ();
			reconnectOverlay = null;
		}

		// A finished game with no reconnect pending is a normal end of the connection, so nothing
		// is shown.
		if (!reconnecting && GameBoardManager.gameBoard != null && GameBoardManager.gameBoard.state == GameBoardState.Finished) {
			return;
		}
		/* Don't show reconnect dialog if local player was kicked/eliminated */
		if (!kicked && !localPlayerEliminated) {
			StartCoroutine (OnDisconnectedCR ());
		}
	}

	IEnumerator OnDisconnectedCR () {
		// A disconnect while a reconnect is pending means the attempt failed, so the player is
		// asked whether to try again.
		if (reconnecting && ClientController.AuthenticationSucceeded) {
			Debug.Log ("reconnect failed");
			reconnecting = false;
			ClientController.OnReadyToStart -= OnReconnected;

			string [] buttons = new string[2]{LocalizationManager.GetLocalizedString ("STRING_YES"), LocalizationManager.GetLocalizedString ("STRING_NO")};
			AnalyticsManager.Log_Gameplay_ReconnectResult (false, ClientController.reconnectInfo.timeSinceConnected.TotalSeconds, ClientController.reconnectInfo.backgrounded);
			GameAlert.Show (LocalizationManager.GetLocalizedString ("STRING_GAME_DISCONNECTED"), buttons,
				(string result) => {
					// "Yes" re-enters OnDisconnected with reconnecting now false, so a new attempt
					// starts if CanAttemptReconnect still allows one.
					if (result == buttons[0]) {
						OnDisconnected();
					} else {
						AppController.ExitGame(false);
					}
				}, false
			);
		} else if (ClientController.reconnectInfo.CanAttemptReconnect() && ClientController.AuthenticationSucceeded) {
			Debug.Log ("attempt reconnect");
			reconnecting = true;

			// Subscribed before the reconnect request so the ready signal cannot arrive
			// unobserved.
			ClientController.OnReadyToStart += OnReconnected;
			reconnectOverlay = ActivityOverlay.Show ("STRING_RECONNECT_OVERLAY_MESSAGE");
			// Lets at least one frame render with the overlay before the reconnect request goes
			// out.
			yield return new WaitForSeconds (0.1f);
			ClientController.ReconnectToPreviousGame ();
		} else {
			Debug.Log ("Unable to reconnect, exiting game");
			AppController.ExitGame(false);
		}
	}

	void OnReconnected () {
		AnalyticsManager.Log_Gameplay_ReconnectResult (true, ClientController.reconnectInfo.timeSinceConnected.TotalSeconds, ClientController.reconnectInfo.backgrounded);
		reconnecting = false;
		if (reconnectOverlay != null) {
			reconnectOverlay.Dismiss ();
			reconnectOverlay = null;
		}
		// The handler is one-shot; a later OnReadyToStart must not run it again.
		ClientController.OnReadyToStart -= OnReconnected;

		/* Let the server know we're ready */
		ClientController.SendReady();
	}

	void OnKicked(string kickMessage) {
		// Set before the dialog so a disconnect that follows the kick does not start a reconnect.
		kicked = true;
		ErrorDialog.Show(LocalizationManager.GetLocalizedString (kickMessage), () => {
			AppController.ExitGame(false);
		});
	}
}
