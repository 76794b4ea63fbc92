/*
 * Builds and keeps the one board that is played, and records the active game type and turn order.
 * Each Start method sets the game type, chooses the current buy-in, builds a board of the matching
 * subclass, and then sets up seats 1 to 3: their names, which are interactive and, in an unfair
 * game, seat 2's bankroll. An Uber game is a practice game whose deck queue is replaced with decks
 * read from a text resource. RemoveGameBoard clears the board but leaves the game type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZenvaRex;
using UnityEngine;

// Holds the game board statically so that it survives scene changes.
public static class GameBoardManager {
	static GameBoard sharedGameBoard;

	static TurnOrderType _activeTurnOrderType = TurnOrderType.Rotating;
	public static TurnOrderType activeTurnOrderType { get {return _activeTurnOrderType;} }
	public static GameType activeGameType { get; private set; }

	public static GameBoard gameBoard {
		get {
			return sharedGameBoard;
		}
	}

	public static bool IsFTUEGame {
		get {
			// The as-cast is true for FirstGameBoard and any subclass of it.
			return gameBoard != null && gameBoard as FirstGameBoard != null;
		}
	}

	static Queue<Deck> LoadUberDecks() {
		// Stays null when the resource has no non-empty lines, so callers get null rather than an
		// empty queue.
		Queue<Deck> decks = null;

		// read from Resources
		TextAsset textAsset = Resources.Load<TextAsset>("uber-hands");
		string data = textAsset.text;

		// convert decks to uber-decks
		string[] lines = Regex.Split(data, "\r\n|\r|\n");
		if (lines.Length > 0) {
			for (int i=0; i < lines.Length; i++) {
				string line = lines[i];
				if (string.IsNullOrEmpty(line)) continue;
				DeckCollection uberDeck = new DeckCollection(line);
				if (decks == null) {
					decks = new Queue<Deck>();
				}
				decks.Enqueue(uberDeck);
			}
		}

		return decks;
	}

	static void SetLocalLeagueData() {
		// A placeholder buy-in; StartPracticeGame replaces it right away with the configured
		// practice buy-in.
		BuyinDefinition buyin = new BuyinDefinition(String.Empty, String.Empty, "Practice", 0, 1.0f);
		LeagueManager.currentBuyin = buyin;
	}

	public static void StartUberGame() {
		StartPracticeGame(GameType.Uber);
		// Assigned after StartPracticeGame, because that call creates the new board whose queue is
		// set here.
		gameBoard.deckQueue = LoadUberDecks();
	}

	public static void StartIntroGame() {
		activeGameType = GameType.PlayLocal;
		GameModeConfig mode = LeagueManager.GetGameModeInfo("ftue");
		// The first-game buy-in comes from the A/B test value, not from the game mode.
		LeagueManager.currentBuyin = LeagueManager.GetBuyin(ABTestManager.FTUEBuyinId());
		sharedGameBoard = new FirstGameBoard(mode);

		// Seat 2 is the bottom seat and belongs to the human player; seats 1 and 3 are the two
		// opponents.
		gameBoard.players[1].playerName = LocalizationManager.GetLocalizedString ("STRING_FTUE_PLAYER_NAME_1");
		gameBoard.players[2].playerName = LocalizationManager.GetLocalizedString ("STRING_FTUE_PLAYER_NAME_PLAYER");
		gameBoard.players[3].playerName = LocalizationManager.GetLocalizedString ("STRING_FTUE_PLAYER_NAME_2");
		gameBoard.players[2].playerType = PlayerType.Interactive;
	}

	public static void StartPracticeGame(GameType gameType = GameType.PlayLocal) {
		activeGameType = gameType;
		PracticeGame practice = PlayFabManager.TitleData.configuration.settings.practiceGame;
		SetLocalLeagueData();
		LeagueManager.currentBuyin = practice.buyin;
		sharedGameBoard = new PracticeGameBoard (practice.gameMode);

		// Set player 2 (bottom player) to be interactive
		if (gameType != GameType.Watch) {
			gameBoard.players [2].playerType = PlayerType.Interactive;
		}
		// An Uber game also makes seats 1 and 3 interactive, so all three seats take input.
		if (gameType == GameType.Uber) {
			gameBoard.players[1].playerType = PlayerType.Interactive;
			gameBoard.players[3].playerType = PlayerType.Interactive;
		}

		gameBoard.players[1].playerName = LocalizationManager.GetLocalizedString ("STRING_PRACTICE_AI_NAME_1");
		gameBoard.players[2].playerName = LocalizationManager.GetLocalizedString ("STRING_PRACTICE_PLAYER_NAME");
		gameBoard.players[3].playerName = LocalizationManager.GetLocalizedString ("STRING_PRACTICE_AI_NAME_2");

		if (gameType == GameType.Unfair) {
			// Only seat 2's bankroll is raised, to 10000, after the board and names are set.
			gameBoard.players [2].bankroll = 10000;
		}
	}

	public static void StartRemoteGame(GameModeConfig config) {
		activeGameType = GameType.PlayRemote;
		// No buy-in, names or seat types are set here; remote boards take those from elsewhere.
		sharedGameBoard = new NetworkGameBoard (config);
	}

	public static void StartLocalGame(GameModeConfig config) {
		activeGameType = GameType.PlayLocal;
		SetLocalLeagueData();
		sharedGameBoard = new GameBoard (config);
		gameBoard.players [2].playerType = PlayerType.Interactive;
	}

	public static void RemoveGameBoard() {
		sharedGameBoard = null;
	}

}
