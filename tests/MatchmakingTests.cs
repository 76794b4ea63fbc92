using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MatchmakingTests : GameTest
{
    // Boots to the main menu and clicks the league menu's tile of a buy-in the new player can afford.
    static void PlayBuyin(string buyinId, bool gameServer = true)
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        if (!gameServer) NetworkServer.Shutdown();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        ClickBuyin(buyinId);
    }

    static void ClickBuyin(string buyinId)
    {
        Assert.True(LeagueManager.CanAffordBuyin(buyinId));
        BuyinPanel tile = Object.Instantiate(Resources.Load<GameObject>("BuyinPanel")).GetComponent<BuyinPanel>();
        tile.buyin = LeagueManager.GetBuyin(buyinId);
        RunUntil(() => false, 0.1f);
        tile.GetComponent<Button>().onClick.Invoke();
    }

    // The game server stand-in's board (of its only table).
    static GameBoard ServerBoard()
    {
        object table = ((IList)GameScene.Get(Object.FindObjectOfType<GameServer>(), "tables"))[0];
        return (GameBoard)table.GetType().GetField("board").GetValue(table);
    }

    // What a board holds once its game is over: the seats and the rounds.
    static string Outcome(GameBoard board)
    {
        return JsonConvert.SerializeObject(new object[] { board.players, board.completedRounds });
    }

    static void PlayUntil(GameController game, Func<bool> done)
    {
        GameSceneTests.Play(game, 10, board => GameSceneTests.PlayBasic(game, board), done);
    }

    // The Matchmaking scene is not written: its controller is made as the scene would hold it.
    static MatchmakingController MatchmakingScreen()
    {
        return Object.Instantiate(Resources.Load<GameObject>("MatchmakingController")).GetComponent<MatchmakingController>();
    }

    static GameAlert NextAlert(GameAlert previous = null)
    {
        RunUntil(() => Object.FindObjectOfType<GameAlert>() != null && Object.FindObjectOfType<GameAlert>() != previous);
        return Object.FindObjectOfType<GameAlert>();
    }

    // Nothing listens on the matchmaker's port: each connect fails after the ConnectTimeout, as a real client's.
    [Fact]
    public void WithNoGameServerThePlayerIsOfferedRetryAndCancelRefundsTheBuyin()
    {
        PlayBuyin("buyin-1-1", gameServer: false);
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        Assert.Equal(1500, PlayFabManager.GetCurrencyBalance("SC"));
        MatchmakingController screen = MatchmakingScreen();
        Object.DontDestroyOnLoad(screen.gameObject);   // a panel kept for the next search

        GameAlert alert = NextAlert();
        alert.OnButtonClicked(1);   // Retry: matchmakes and connects again
        alert = NextAlert(alert);
        alert.OnButtonClicked(0);   // Cancel
        screen.gameObject.SetActive(false);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));

        // The same panel shows the next search, whose failure is offered a retry again.
        ClickBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        screen.gameObject.SetActive(true);
        Assert.NotNull(NextAlert(alert));
    }

    [Fact]
    public void AnOnlineMatchPlaysFromTheBuyinTileToTheGameOverAndGrantsTheReward()
    {
        PlayBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        MatchmakingScreen();
        GameController game = GameScene.Load();
        GameBoard client = GameBoardManager.gameBoard;
        PlayUntil(game, () => client.state == GameBoardState.Finished);

        // The view has applied every move as in a player's match (the game over dialog sorts the seats later).
        GameBoard server = ServerBoard();
        Assert.Equal(GameBoardState.Finished, server.state);
        Assert.Equal(Outcome(server), Outcome(client));
        string reward = "reward.buyin-1-1." + server.players[ClientController.playerIndex].rank;
        string received = null;
        ClientController.GetLastReward(r => received = r);
        Assert.Equal(reward, received);
        // A first place's XP brings the level up dialog first.
        GameScene.RunUntil(() => GameSceneTests.GameOver() || Object.FindObjectOfType<LevelUpDialog>() != null);
        Object.FindObjectOfType<LevelUpDialog>()?.Dismiss();
        GameScene.RunUntil(GameSceneTests.GameOver);
        GameSceneTests.ContinueToTheMainMenu();

        // Granted by the server; the played buy-in is used up, so nothing is refunded.
        Assert.NotNull(PlayFabDataStore.InventoryItemForId(reward));
        ItemInstance[] refunded = null;
        PlayFabManager.CancelBuyins((items, error) => refunded = items);
        RunUntil(() => refunded != null);
        Assert.Empty(refunded);

        // The next search of the session waits for its own reward, not this match's.
        ClickBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        received = null;
        ClientController.GetLastReward(r => received = r);
        Assert.Null(received);
    }

    [Fact]
    public void CancelWhileConnectedLeavesTheTableAndRefundsTheBuyin()
    {
        PlayBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        MatchmakingController screen = MatchmakingScreen();
        RunUntil(() => ClientController.CurrentState == ClientController.ClientState.Connected);
        screen.CancelMatchmaking();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));
    }

    [Fact]
    public void AnIdleSeatIsKickedAfterTheConfiguredIdleTurns()
    {
        PlayBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        GameScene.Load();
        GameScene.RunUntil(() => Object.FindObjectOfType<ErrorDialog>() != null, 300);

        // Two turns passed by default moves (serverConfig's maxIdleTurns): out in last place, then dropped.
        Assert.True(ServerBoard().players[ClientController.playerIndex].isEliminated);
        Assert.Equal(ClientController.ClientState.Disconnected, ClientController.CurrentState);
        string reward = null;
        ClientController.GetLastReward(r => reward = r);
        Assert.Equal("reward.buyin-1-1.3", reward);
        Object.FindObjectOfType<ErrorDialog>().Dismiss();
        GameScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
    }

    [Fact]
    public void ADroppedConnectionRejoinsItsSeatAndPlaysOn()
    {
        PlayBuyin("buyin-1-1");
        RunUntil(() => SceneManager.GetActiveScene().name == "Matchmaking");
        GameController game = GameScene.Load();
        var bar = (PlayerBar)GameScene.Get(game, "playerBar");
        PlayUntil(game, () => GameBoardManager.gameBoard.completedRounds.Count == 1 && bar.state == PlayerBarState.Betting);
        // The table waits on the player's turn: no moves come, yet the rejoin's time is saved each second.
        var logs = new List<string>();
        Application.LogCallback onLog = (message, stack, type) => logs.Add(message);
        Application.logMessageReceived += onLog;
        GameScene.RunUntil(() => false, 3);
        Assert.True(logs.FindAll(m => m == "ClientController.SaveReconnectInfo()").Count >= 2);
        // Dropped there; the first rejoin finds no server, the one the player asks for again loads the game once.
        ClientController.LoseConnection();
        GameScene.Frame();
        NetworkServer.Shutdown();
        GameScene.RunUntil(() => Object.FindObjectOfType<GameAlert>() != null);
        Object.FindObjectOfType<GameServer>().Listen(ClientController.reconnectInfo.port);
        logs.Clear();
        Object.FindObjectOfType<GameAlert>().OnButtonClicked(0);   // Yes
        GameScene.RunUntil(() => game == null);
        game = GameScene.Load();
        GameScene.RunUntil(() => false, 1);
        Application.logMessageReceived -= onLog;
        Assert.Single(logs, m => m.StartsWith("SceneManager: loading scene GameScene"));
        GameBoard client = GameBoardManager.gameBoard;
        PlayUntil(game, () => client.state == GameBoardState.Finished);

        Assert.Equal(GameBoardState.Finished, ServerBoard().state);
        Assert.Equal(Outcome(ServerBoard()), Outcome(client));
    }

    [Fact]
    public void CancelBeforeTheMatchmakerAnswersConnectsNowhere()
    {
        PlayBuyin("buyin-1-1");
        MatchmakingScreen().CancelMatchmaking();
        RunUntil(() => false, 3);

        Assert.Equal(ClientController.ClientState.SearchingForMatch, ClientController.CurrentState);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));
    }

    [Fact]
    public void StartSoonAfterADroppedGameTriesToRejoinThenShowsTheMenu()
    {
        var logs = new List<string>();
        Application.LogCallback onLog = (message, stack, type) => logs.Add(message);
        GameBoardManager.RemoveGameBoard();   // static: an earlier test's finished game
        ClientController.reconnectInfo.url = "localhost";
        ClientController.reconnectInfo.port = 7777;
        ClientController.reconnectInfo.buyinID = "buyin-1-1";
        LocalUserSettings.HasRunFTUE = true;
        Application.logMessageReceived += onLog;
        Program.Boot();
        NetworkServer.Shutdown();   // the game is gone with its server
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Application.logMessageReceived -= onLog;
        ClientController.reconnectInfo.Clear();   // static: later tests must not rejoin

        Assert.Contains(logs, m => m.Contains("Client_FailedToReconnectToServer") && m.Contains("[errorCode, 6]"));
        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
    }
}
