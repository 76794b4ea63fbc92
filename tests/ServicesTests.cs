/*
 * Tests services of a launched app: sessions and the queues synced at login, rewarded and
 * interstitial ads, timing analytics, the review and survey prompts, the reset dialog, a Facebook
 * login whose picture fails, the tutorial's listener cleanup and the flow layout's arithmetic.
 * AppTest gives these tests three helpers. Launch boots and waits for the login, Relaunch starts
 * over as a new process on the same files, and ReloadPlayer rereads the player after changes made
 * on the server.
 */
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Launches of the app on this device. Each launch stands for a new process: the engine forgets its
// objects (the files stay), and the game's static caches start empty.
public abstract class AppTest : GameTest
{
    protected static void Launch()
    {
        bool loggedIn = false;
        // The one-shot login observer is added before Boot, so a login that posts during Boot is
        // not missed.
        NotificationManager.AddObserver(PlayFabManager.LoginNotification, true, n => loggedIn = true);
        Program.Boot();
        RunUntil(() => loggedIn);
        Assert.True(loggedIn);
    }

    protected static void Relaunch()
    {
        // Reset keeps persistentDataPath, so saved files carry over, and ForgetProcess clears the
        // statics before the next launch.
        EngineLoop.Reset(Application.persistentDataPath);
        ForgetProcess();
        Launch();
    }

    // Server-side changes to the player, then the game reloads the player's data.
    protected static void ReloadPlayer()
    {
        bool reloaded = false;
        // Only a null error counts as success; on an error reloaded stays false, the wait runs out
        // and the assert fails.
        PlayFabManager.ReloadUserData(error => reloaded = error == null);
        RunUntil(() => reloaded);
        Assert.True(reloaded);
    }
}

public class ServicesTests : AppTest
{
    [Fact]
    public void EachLaunchAndALongBackgroundStartASession()
    {
        int started = 0;
        NotificationManager.AddObserver("sessionStarted", n => started++);
        Launch();
        // The first launch is session 1.
        Assert.Equal(1, SessionManager.SessionCount);
        Assert.True(SessionManager.IsFirstSession);

        EngineLoop.SendApplicationPause(true);
        // A 60-second stay in the background resumes the same session.
        EngineLoop.Frame(60);
        EngineLoop.SendApplicationPause(false);
        Assert.Equal(1, SessionManager.SessionCount);

        EngineLoop.SendApplicationPause(true);
        // 601 seconds in the background is long enough to start a new session on resume.
        EngineLoop.Frame(601);
        EngineLoop.SendApplicationPause(false);
        Assert.Equal(2, SessionManager.SessionCount);
        Assert.Equal(2, started);
        // These values are set before Relaunch so the test can check that they survive it.
        ReviewManager.DeclinedCount = 2;
        PurchaseManager.PreviousPurchaseId();   // flags the previous purchase as logged
        EngineLoop.Frame(0.1f);   // the session is saved on the next frame

        Relaunch();
        // The relaunch is session 3, after the two of the first launch.
        Assert.Equal(3, SessionManager.SessionCount);
        Assert.False(SessionManager.IsFirstSession);
        // The login synced the device's queues: the server holds them and answered the totals.
        Assert.Equal(3, PlayFabDataStore.sessionInfo.count);
        Assert.Empty(PlayFabDataStore.sessionQueue);
        Assert.Equal(2, ReviewManager.DeclinedCount);
        Assert.Empty(PlayFabDataStore.settingsQueue);
        Assert.Empty(PlayFabDataStore.userFlagQueue);
        Assert.True(PurchaseManager.HasLoggedPreviousPurchase);
    }

    [Fact]
    public void RewardedVideoHandsItsRewardToTheCaller()
    {
        Launch();
        string error = null;
        int reward = -1;
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, (e, amount) => { error = e; reward = amount; });
        // With no ad loaded, the handler is answered at once with the error and 0.
        Assert.Equal("No incentivizied ad available", error);
        Assert.Equal(0, reward);

        AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
        RunUntil(() => AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip));
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, (e, amount) => { error = e; reward = amount; });
        RunUntil(() => reward > 0);

        Assert.Null(error);
        // The video pays 1, and showing it uses the loaded ad up.
        Assert.Equal(1, reward);
        Assert.False(AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip));
        Assert.False(AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.Unknown));   // no ad unit

        // A caller with no handler still sees the video through to its close.
        int dismissed = 0;
        NotificationManager.AddObserver(AdManager.RewardedVideoDismissed, n => dismissed++);
        AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
        RunUntil(() => AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip));
        // With a null handler, only the dismissal notification shows that the video ran.
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, null);
        RunUntil(() => dismissed > 0, 5);
        Assert.Equal(1, dismissed);
    }

    [Fact]
    public void AForcedInterstitialLoadsOneEvenInTheFirstSession()
    {
        Launch();
        int completed = 0, notified = 0;
        NotificationManager.AddObserver(AdManager.InterstitialAdCompleted, n => notified++);
        // A second of frames shows that no interstitial loads by itself in the first session.
        RunUntil(() => false, 1);
        Assert.False(AdManager.HasInterstitial());

        AdManager.ShowInterstitialAd(true, () => completed++);
        // A forced show with nothing loaded completes at once and starts a load.
        Assert.Equal(1, completed);
        RunUntil(AdManager.HasInterstitial);
        Assert.True(AdManager.HasInterstitial());

        // A loaded ad that expires is not shown; the next forced show loads a new one.
        Object.FindObjectOfType<AdManager>().InterstitialExpired("YOUR_ANDROID_PHONE_INTERSTITIAL_AD_UNIT_ID");
        Assert.False(AdManager.HasInterstitial());
        AdManager.ShowInterstitialAd(true, () => completed++);
        Assert.Equal(2, completed);
        RunUntil(AdManager.HasInterstitial);

        AdManager.ShowInterstitialAd(true, () => completed++);
        // With an ad loaded, the show completes only after the ad has run, on a later frame.
        RunUntil(() => completed == 3);
        Assert.Equal(3, completed);
        // Only the ad that was actually shown posts InterstitialAdCompleted.
        Assert.Equal(1, notified);
    }

    [Fact]
    public void ServerTimingsGoToGoogleAnalyticsInMilliseconds()
    {
        Launch();
        List<string> timings = new List<string>();
        Application.LogCallback keep = (message, stack, type) => { if (message.StartsWith("GoogleAnalytics: timing")) timings.Add(message); };
        Application.logMessageReceived += keep;
        InstrumentationManager.Log_Server_InitializationComplete(1.25f);
        InstrumentationManager.Log_Server_BinaryStartTime(1.25f);
        InstrumentationManager.Log_Server_BinaryListenTime(1.25f);
        InstrumentationManager.Log_Server_GameStarted(1.25f, 3);
        Application.logMessageReceived -= keep;

        // All four calls log 1.25 seconds as 1250 ms; the trailing space keeps a value such as
        // 12500 from matching.
        Assert.Equal(4, timings.FindAll(m => m.Contains("interval=1250 ")).Count);
    }

    [Fact]
    public void ReviewIsAskedAfterWinsUntilAnsweredOrDeclinedFourTimes()
    {
        Launch();
        // A rank of 1 marks the last game as a win, which is what makes the prompt ask.
        LocalUserSettings.lastCompletedGameRank = 1;
        Assert.True(ReviewManager.ShowReview());
        Assert.False(ReviewManager.ShowReview());   // the win is used up
        // Reviewing the game answers the prompt for good, so a later win doesn't ask again.
        Object.FindObjectOfType<ReviewMeCanvas>().ReviewGame();
        LocalUserSettings.lastCompletedGameRank = 1;
        Assert.False(ReviewManager.ShowReview());

        // Reset clears that answer, so the loop can count declines.
        ReviewManager.Reset();
        for (int i = 0; i < 4; i++) {
            EngineLoop.Frame(0.1f);   // the last dialog closes
            LocalUserSettings.lastCompletedGameRank = 1;
            Assert.True(ReviewManager.ShowReview());
            Object.FindObjectOfType<ReviewMeCanvas>().ReviewLater();
        }
        LocalUserSettings.lastCompletedGameRank = 1;
        // After four ReviewLater answers, a fifth win no longer asks.
        Assert.False(ReviewManager.ShowReview());
    }

    static void SetGamesPlayed(int games)
    {
        // The statistic is written with no callbacks, then the player is reloaded so the game sees
        // it.
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest {
            Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "GamesPlayed", Value = games } } }, null, null);
        ReloadPlayer();
    }

    [Fact]
    public void SurveyIsOfferedOnceAndAgainAfterReset()
    {
        Launch();
        // Adding 11 LV raises the level from 1 to 12.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = "LV", Amount = 11 }, null, null);
        SetGamesPlayed(10);
        Assert.Equal(12, ProgressionManager.Level);

        // The first ask of an app session is skipped; the second finds the prompt made this game.
        Assert.NotEqual(SurveyManager.ShowSurvey(), SurveyManager.ShowSurvey());
        // Showing the prompt records it for this game, so 20 games later it is not offered again.
        Object.FindObjectOfType<SurveyCanvas>().ShowSurvey();
        SetGamesPlayed(20);
        Assert.False(SurveyManager.ShowSurvey());

        // Reset lets the survey be offered again.
        SurveyManager.Reset();
        Assert.True(SurveyManager.ShowSurvey());
    }

    [Fact]
    public void ResetDialogReportsAConfirmedResetOnce()
    {
        List<bool> answers = new List<bool>();
        ResetDialog.Show(answers.Add);
        // The first Reset opens a confirm dialog; confirming it reports true, once.
        Object.FindObjectOfType<ResetDialog>().Reset();
        Object.FindObjectOfType<ConfirmDialog>().Reset();

        Assert.Equal(new[] { true }, answers);
    }

    [Fact]
    public void AFacebookProfileWhosePictureFailsStillAnnouncesThePicture()
    {
        Launch();
        // The login and the /me request get answers, while the picture request gets null, which
        // makes it fail.
        Facebook.Unity.FB.TestAnswer = request => request == "login" ? "{\"user_id\":\"1001\",\"access_token\":\"token-1001\"}"
            : request.StartsWith("/me?") ? "{\"id\":\"1001\",\"name\":\"Player\",\"permissions\":{\"data\":[]}}" : null;
        int pictures = 0;
        NotificationManager.AddObserver(FacebookManager.UserProfilePictureUpdated, n => pictures++);
        FacebookManager.ShowLoginUI(result => { });
        RunUntil(() => pictures > 0, 5);
        // The test answers and the login are cleared, so later tests start logged out.
        Facebook.Unity.FB.TestAnswer = null;
        Facebook.Unity.FB.LogOut();

        Assert.Equal(1, pictures);
        // The failed picture leaves no sprite, yet its update is still announced once.
        Assert.Null(FacebookManager.ProfileSprite);
    }

    [Fact]
    public void ADestroyedTutorialLeavesNoRoundListener()
    {
        FTUEController ftue = new GameObject("FTUE").AddComponent<FTUEController>();
        // One frame lets the controller start and register its listeners; the destroy takes effect
        // at the end of the next frame.
        EngineLoop.Frame(0.1f);
        Object.Destroy(ftue.gameObject);
        EngineLoop.Frame(0.1f);

        int errors = 0;
        Application.LogCallback count = (message, stack, type) => { if (type == LogType.Exception) errors++; };
        Application.logMessageReceived += count;
        NotificationManager.PostNotification(null, GameController.RoundCompletedNotification, null);   // a listener left would fail on it
        Application.logMessageReceived -= count;
        Assert.Equal(0, errors);
    }

    [Fact]
    public void HorizontalFlowLayoutEndsARightAlignedRowAtTheRightPadding()
    {
        GameObject row = new GameObject("Row", typeof(RectTransform));
        ((RectTransform)row.transform).sizeDelta = new Vector2(300, 50);
        RectTransform first = Child(row, 40), second = Child(row, 60);
        HorizontalFlowLayout flow = row.AddComponent<HorizontalFlowLayout>();
        flow.isRight = true;
        flow.padding = new RectOffset(10, 20, 0, 0);
        flow.spacing = 5;
        EngineLoop.Frame(0.1f);

        // The row is 300 wide, so its right edge sits at 150; children are placed from the right,
        // the last one first.
        Assert.Equal(45f, first.localPosition.x);   // 150 - 20 - 60 - 5 - 40 / 2
        // 150 - 20 - 60 / 2 = 100.
        Assert.Equal(100f, second.localPosition.x);
        // Padding, widths and spacing add up: 10 + 40 + 5 + 60 + 20 = 135.
        Assert.Equal(135f, flow.SizeThatFits().x);
    }

    static RectTransform Child(GameObject parent, float width)
    {
        RectTransform child = (RectTransform)new GameObject("Child", typeof(RectTransform)).transform;
        // Each child is 20 high; only its width matters to the row.
        child.sizeDelta = new Vector2(width, 20);
        child.SetParent(parent.transform);
        return child;
    }
}
