using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MatchmakingTests : GameTest
{
    // Boots to the main menu and presses Play on a buy-in the new player can afford, as BuyinPanel does.
    static void PlayBuyin(string buyinId, bool gameServer = true)
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        if (!gameServer) NetworkServer.Shutdown();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Assert.True(LeagueManager.CanAffordBuyin(buyinId));
        LeagueManager.currentBuyin = LeagueManager.GetBuyin(buyinId);
        LocationManager.currentLocation = LocationManager.GetLocation(LeagueManager.currentBuyin.location);
        AppController.StartMatchmaking(LeagueManager.currentMode.id);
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
        MatchmakingScreen();

        GameAlert alert = NextAlert();
        alert.OnButtonClicked(1);   // Retry: matchmakes and connects again
        NextAlert(alert).OnButtonClicked(0);   // Cancel
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));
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
