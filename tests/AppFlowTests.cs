/*
 * Drives the app from Program.Boot through a settings reset, a reset at the launch prompt,
 * Facebook logins and debug tagging, then checks the app state, saved settings and notifications.
 * The constructor hooks OnLog into Unity's log so that a logged "Application.Quit" sets quit,
 * which the reset tests assert. Dispose unhooks it, clears FB.TestAnswer and logs out of Facebook
 * so no test carries a login into the next. BootToMainMenu marks the FTUE as run and waits for the
 * MainMenu scene. Panel instantiates a prefab named after the component type, and Answer waits for
 * a GameAlert and presses one of its buttons.
 */
using System;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class AppFlowTests : AppTest, IDisposable
{
    bool quit;

    public AppFlowTests()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        FB.TestAnswer = null;
        FB.LogOut();
    }

    void OnLog(string message, string stack, LogType type)
    {
        // With |= quit stays true once the message has been seen, whatever is logged after it.
        quit |= message == "Application.Quit";
    }

    static void BootToMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
    }

    static T Panel<T>() where T : Component
    {
        // The prefab must be in a Resources folder under the component's type name. If it is
        // missing, Load gives null and Instantiate throws.
        return Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
    }

    static void Answer(int button)
    {
        // The alert can appear some frames after the action that asks for it, so the wait comes
        // before the click.
        RunUntil(() => Object.FindObjectOfType<GameAlert>() != null);
        Object.FindObjectOfType<GameAlert>().OnButtonClicked(button);
    }

    [Fact]
    public void SettingsResetClearsSavedSettingsAndQuits()
    {
        BootToMainMenu();
        Panel<SettingsPanel>().ResetGame();
        Answer(1);   // Reset

        Assert.True(quit);
        Assert.False(LocalUserSettings.HasRunFTUE);
    }

    [Fact]
    public void ResetChosenAtTheCancelledFacebookPromptOfTheLaunchQuitsWithoutAnErrorAlert()
    {
        LocalUserSettings.HasRunFTUE = true;
        LocalUserSettings.HasLoggedIntoFacebook = true;
        Program.Boot();
        Answer(1);   // Reset, on the prompt that the cancelled login shows
        RunUntil(() => quit, 5);

        Assert.True(quit);
        Assert.Null(Object.FindObjectOfType<GameAlert>());
        Assert.False(LocalUserSettings.HasLoggedIntoFacebook);
    }

    [Fact]
    public void FacebookLoginFromSettingsIsCancelledAndTheAppLogsInAgainUnlinked()
    {
        BootToMainMenu();
        int logins = 0, playerChanges = 0;
        NotificationManager.AddObserver(AppController.LoginStartedNotification, n => logins++);
        NotificationManager.AddObserver(AppController.PlayerChangedNotification, n => playerChanges++);
        NotificationManager.PostNotification(FacebookManager.UserSwitchedNotification);
        // A single switch posted before any login sets how many PlayerChanged answers one switch
        // gives, which is the baseline for the check at the end.
        int answersPerSwitch = playerChanges;
        LocalUserSettings.HasRunFTUE = true;   // the switch deleted the saved settings

        Panel<SettingsPanel>().LoginToFacebook();
        RunUntil(() => logins == 1 && AppController.State == AppController.ApplicationState.MainMenu);

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.False(FacebookManager.IsSignedIn);
        Assert.False(PlayFabManager.HasLoggedInWithFacebook);
        // The cancelled login leaves a fresh unlinked account, expected to hold 2000 SC.
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));

        // Each login clears the app's observers before adding them again.
        playerChanges = 0;
        NotificationManager.PostNotification(FacebookManager.UserSwitchedNotification);
        Assert.Equal(answersPerSwitch, playerChanges);
    }

    [Fact]
    public void ASecondFacebookUserIsReportedAsASwitchAndTheFirstIsNot()
    {
        BootToMainMenu();
        string user = "1001";
        // The lambda reads user each time it is called, so setting user to "1002" later makes the
        // next login return the second account. Requests other than login and /me? get null.
        FB.TestAnswer = request => request == "login" ? "{\"user_id\":\"" + user + "\",\"access_token\":\"token-" + user + "\"}"
            : request.StartsWith("/me?") ? "{\"id\":\"" + user + "\",\"name\":\"Player\",\"permissions\":{\"data\":[]}}" : null;
        int switches = 0;
        NotificationManager.AddObserver(FacebookManager.UserSwitchedNotification, n => switches++);

        Panel<SettingsPanel>().LoginToFacebook();
        RunUntil(() => FacebookManager.IsSignedIn && AppController.State == AppController.ApplicationState.MainMenu);
        Assert.Equal("1001", FacebookManager.CurrentUser.id);
        // The first sign-in has no earlier user to switch from, so no switch is posted.
        Assert.Equal(0, switches);

        // Signing out keeps the first user known, so the next login as 1002 counts as exactly one
        // switch.
        FacebookManager.Signout();
        user = "1002";
        Panel<SettingsPanel>().LoginToFacebook();
        RunUntil(() => FacebookManager.IsSignedIn && AppController.State == AppController.ApplicationState.MainMenu);
        Assert.Equal("1002", FacebookManager.CurrentUser.id);
        Assert.Equal(1, switches);
    }

    // The tags are fetched at login and kept, so the console collects from the next start on.
    [Theory]
    [InlineData("Debug", true)]
    [InlineData("Tester", false)]
    public void DebugConsoleCollectsTheLogOfAPlayerTaggedDebugInTheSavedState(string tag, bool collects)
    {
        SavePlayer(new JObject { ["Tags"] = new JArray(tag) });
        Launch();
        // The first run lets the login fetch the tags and save them before the relaunch reads
        // them.
        EngineLoop.Run(1f);
        Relaunch();

        Assert.Equal(collects, AppController.IsDebug);
        // An empty Console means no log was collected, which is the expected result for a player
        // tagged only Tester.
        Assert.Equal(collects, DebugListener.Console != "");
    }
}
