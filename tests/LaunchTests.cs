/*
 * Boots the game from scratch in several starting situations and checks where it lands, reading
 * outcomes from a log of every message, which the constructor subscribes to. Each situation is set
 * up before Program.Boot through saved player or server state, LocalUserSettings or the
 * BUNDLE_VERSION environment variable, and launch alerts are answered by pressing their buttons
 * through Answer. Dispose undoes the log subscription, the variable, the culture and the purchase
 * flag, so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class LaunchTests : GameTest, IDisposable
{
    readonly List<string> log = new List<string>();
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public LaunchTests()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Environment.SetEnvironmentVariable("BUNDLE_VERSION", null);
        CultureInfo.CurrentCulture = culture;
        UnityPurchasing.TestPurchasesSucceed = false;
    }

    void OnLog(string message, string stack, LogType type)
    {
        log.Add(message);
    }

    /// <summary>
    /// Counts logged messages that begin with start; "GameAlert: ", for example, counts every alert
    /// shown so far.
    /// </summary>
    int Count(string start)
    {
        return log.FindAll(m => m.StartsWith(start)).Count;
    }

    // Waits for the launch's alert of that number and presses one of its buttons.
    void Answer(int alert, int button)
    {
        // Waits until exactly alert alerts have been logged, so each answer goes to the alert of
        // that number; buttons count from 0 in the order the alert lists them, so 1 is Play
        // Offline in "[Retry | Play Offline]".
        RunUntil(() => Count("GameAlert: ") == alert);
        Object.FindObjectOfType<GameAlert>().OnButtonClicked(button);
    }

    [Fact]
    public void FirstStartLogsInAndGoesIntoTheTutorial()
    {
        Program.Boot();
        // Without HasRunFTUE set, boot heads for the tutorial.
        RunUntil(() => AppController.State == AppController.ApplicationState.FTUE);

        Assert.Equal(AppController.ApplicationState.FTUE, AppController.State);
        Assert.IsType<FirstGameBoard>(GameBoardManager.gameBoard);
        // A PlayFab id shows that the login completed.
        Assert.False(string.IsNullOrEmpty(PlayFabManager.PlayFabId));
        Assert.Contains(log, m => m.StartsWith("OneSignal: tags") && m.Contains("[tutorial_status, Incomplete]"));
    }

    [Fact]
    public void StartAfterTheTutorialReachesTheMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // A fresh player starts with 2000 SC.
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.Contains(log, m => m.StartsWith("OneSignal: tags") && m.Contains("[tutorial_status, Complete]"));
    }

    [Fact]
    public void AdAndPurchaseRevenueGoesToAppsFlyerInDollarsOnAnyPhone()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && StoreManager.IsReady);
        // The culture changes only after boot, so the revenue values below are formatted while it
        // is German.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a phone that writes decimal commas
        NotificationManager.PostNotification("rewardedVideoCompleted");
        NotificationManager.PostNotification("interstitialAdCompleted");
        UnityPurchasing.TestPurchasesSucceed = true;
        bool bought = false;
        PurchaseManager.MakeRealMoneyPurchase("default", new StoreItem { ItemId = "sc.small" }, "Store", "Debug", r => bought = r.isSuccess);
        RunUntil(() => bought);

        // Revenue is logged with a decimal point whatever the culture: 0.01 per rewarded video and
        // 0.017 per interstitial.
        Assert.Contains(log, m => m.StartsWith("AppsFlyer: ad_rewardedVideo") && m.Contains("[af_revenue, 0.01]"));
        Assert.Contains(log, m => m.StartsWith("AppsFlyer: ad_interstitial") && m.Contains("[af_revenue, 0.017]"));
        Assert.Contains("AppsFlyer: validate receipt 0.693 USD", log);   // 70% of 0.99
    }

    [Fact]
    public void BannedAccountIsToldSoAndPlayOfflineStartsPractice()
    {
        // The saved player is marked banned, so the login leads to the banned alert.
        SavePlayer(new JObject { ["Banned"] = true });
        Program.Boot();
        Answer(1, 1);   // Play Offline

        // The alert shows the login identifier and offers Retry and Play Offline.
        Assert.Contains("GameAlert: This account is banned. ID: " + PlayFabManager.LoginIdentifier + " [Retry | Play Offline]", log);
        Assert.Equal(AppController.ApplicationState.Practice, AppController.State);
        Assert.IsType<PracticeGameBoard>(GameBoardManager.gameBoard);
    }

    [Fact]
    public void OldBundleVersionIsPromptedToUpdateUntilPlayOfflineStartsPractice()
    {
        Environment.SetEnvironmentVariable("BUNDLE_VERSION", "0.9.0");
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        Answer(1, 0);   // Update
        // Pressing Update opens the store page, and the prompt comes back as the second alert,
        // which is answered with Play Offline.
        Answer(2, 1);   // Play Offline
        // Five more seconds of frames let any third alert appear; the counts below allow none.
        EngineLoop.Run(5f);

        Assert.Contains("Application.OpenURL: https://play.google.com/store/apps", log);
        Assert.Equal(2, Count("GameAlert: A new version is available."));
        Assert.Equal(2, Count("GameAlert: "));
        Assert.Equal(AppController.ApplicationState.Practice, AppController.State);
    }

    [Fact]
    public void BlockingNewsIsFetchedAgainOnTryAgainUntilPlayOfflineStartsPractice()
    {
        string body = JsonConvert.SerializeObject(new { location = "launch", blocking = true, message = "Down for maintenance", retryButtonTitle = "Try again" });
        // The news entry is blocking and placed at launch, so boot stops on its message, with its
        // retryButtonTitle on the first button.
        SaveServerState(new { News = new[] { new { Body = body } } });
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        Answer(1, 0);   // Try again
        Answer(2, 1);   // Play Offline
        EngineLoop.Run(5f);

        // Each Try again fetches the title news anew, so two fetches come with two alerts.
        Assert.Equal(2, Count("PlayFab: GetTitleNews"));
        Assert.Equal(2, Count("GameAlert: Down for maintenance [Try again | Play Offline]"));
        Assert.Equal(AppController.ApplicationState.Practice, AppController.State);
    }

    [Fact]
    public void PushTokenOfTheDeviceIsRegisteredOnce()
    {
        Program.Boot();
        RunUntil(() => AppController.State == AppController.ApplicationState.FTUE);
        // Five more seconds give a repeated registration time to show up; there must be none.
        EngineLoop.Run(5f);

        Assert.Equal(1, Count("PlayFab: AndroidDevicePushNotificationRegistration"));
        Assert.Equal(1, Count("AndroidDevicePushNotificationRegistration: Success!"));
    }

    [Fact]
    public void EventsToRecordAreForwardedWithTheirValueScaledTo100()
    {
        // The saved player has one event to record, of value 0.25, for the FB and PF targets, with
        // one parameter.
        SavePlayer(new JObject { ["EventsToRecord"] = JArray.Parse("[{'eventName':'web_purchase','value':0.25,'targets':['FB','PF'],'parameters':{'item':'gems'}}]") });
        Program.Boot();
        RunUntil(() => Count("FB: web_purchase") > 0);

        // 0.25 × 100 = 25, followed by the parameters as [key, value] pairs.
        Assert.Contains("FB: web_purchase 25 [item, gems]", log);
    }
}
