/*
 * Runs the app's lifecycle from one persistent object: startup, sign-in, the first-run tutorial,
 * scene changes, matchmaking entry and exit, and audio and volume. Start sets up audio and PlayFab
 * and launches the StartLoginProcess coroutine. That coroutine runs LoginUser (Facebook or plain
 * PlayFab sign-in, then progression and league data) and then either the tutorial or the version,
 * title-news and reconnect checks, ending in the main menu or a resumed game. The steps share the
 * error field, the reconnect flags and currentState, and recheck the Login state after each wait
 * so that an offline choice can end the flow. Most static members work through the instance that
 * Awake stores, so they need Awake to have run first.
 */
using UnityEngine;
using System.Collections;
using System;

using PlayerPrefs = UnityEngine.PlayerPrefs;
using PlayFab;
using PlayFab.ClientModels;
using FMODUnity;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Collections.Generic;

public class AppController : MonoBehaviour {
    /// <summary>
    /// Posted at the start of every login pass, after any delay and before the Login guard.
    /// </summary>
    public const string LoginStartedNotification = "AppController.LoginStartedNotification";
    /// <summary>
    /// Posted just before the tutorial starts, or after the reconnect check for returning players.
    /// </summary>
    public const string LoginCompleteNotification = "AppController.LoginCompleteNotification";
    /// <summary>
    /// Posted by OnUserSwitched after all PlayerPrefs have been deleted.
    /// </summary>
    public const string PlayerChangedNotification = "PlayerChangedNotification.playerChangedNotification";

    /// <summary>
    /// Button labels are looked up on every read, so alert callbacks can find the pressed button by
    /// comparing its text with the same property.
    /// </summary>
    private string RetryButtonText {
        get {
            return LocalizationManager.GetLocalizedString("STRING_RETRY");
        }
    }

    private string UpdateButtonText {
        get {
            return LocalizationManager.GetLocalizedString("STRING_BUTTON_UPDATE");
        }
    }

    private string PlayOfflineButtonText {
        get {
            return LocalizationManager.GetLocalizedString("STRING_BUTTON_PLAYOFFLINE");
        }
    }

    /// <summary>
    /// Builds a new array on each read with Retry first and Play Offline second; CheckTitleNews
    /// copies it and may replace the first entry.
    /// </summary>
    private string[] RetryAndOfflineAlertButtons {
        get {
            return new string[] { RetryButtonText, PlayOfflineButtonText };
        }
    }

    private string ResetButtonText {
        get {
            return LocalizationManager.GetLocalizedString("STRING_RESET_CONFIRM");
        }
    }

    private string ResetCancelButtonText {
        get {
            return LocalizationManager.GetLocalizedString("STRING_RESET_CANCEL");
        }
    }

    /// <summary>
    /// Cancel comes first and reset second; the callback in LoginUser checks against
    /// ResetButtonText.
    /// </summary>
    private string[] ResetAndCancelButtons {
        get {
            return new string[] { ResetCancelButtonText, ResetButtonText };
        }
    }

    /// <summary>
    /// 600 seconds is ten minutes in the background before OnApplicationPause forces a fresh login
    /// on resume.
    /// </summary>
    private const float AppReloadAfterBackgroundTimeout = 600.0f; // seconds
    /// <summary>
    /// Seconds CancelMatchmakingCR waits after showing the overlay and before it cancels buy-ins.
    /// </summary>
    private const float WaitForConnectionTimeout = 0.5f;
    /// <summary>
    /// Assigned in Awake; static members such as ShowMainMenu and ExitGame read it without a null
    /// check.
    /// </summary>
    private static AppController sharedController = null;

    /// <summary>
    /// UpdateCurrentState changes these, except _PlayGameType, which sets currentState directly and
    /// leaves previousState as it was.
    /// </summary>
    private ApplicationState previousState;
    private ApplicationState currentState;

    /// <summary>
    /// The first failure of the current login pass; LoginUser clears it at the start, each step
    /// runs only while it is null, and StartLoginProcess restarts when it is set.
    /// </summary>
    private string error;

    /// <summary>
    /// Set on each pause outside Login and FTUE and compared with the clock on resume.
    /// </summary>
    private DateTime? appBackgroundedTimeStamp;
    /// <summary>
    /// Set when the player chooses reset after cancelling the Facebook login UI; StartLoginProcess
    /// then calls ResetApplication.
    /// </summary>
    private bool isAppResetRequired;
    /// <summary>
    /// waitingForReconnect holds CheckReconnect in its loop until a reconnect handler clears it;
    /// reconnectSuccessful tells StartLoginProcess whether to resume the game or show the menu.
    /// </summary>
    private bool waitingForReconnect;
    private bool reconnectSuccessful;
    /// <summary>
    /// Once true, LogLaunchEvent records nothing. It is set when a launch finishes and also on the
    /// first pause.
    /// </summary>
    private bool hasLaunched;
    /// <summary>
    /// Raised by every RestartLoginProcess call and sent with each launch event.
    /// </summary>
    private int launchRetryCount;

    // the dimensions of an avatar to request
    public const int AvatarWidth = 128;
    public const int AvatarHeight = 128;
    
    /// <summary>
    /// Registers the singleton, keeps the object through scene loads, and adds a handler that sends
    /// player tags to OneSignal after each "playfabLogin" notification.
    /// </summary>
    void Awake () {
        sharedController = this;

        DontDestroyOnLoad (this);
        gameObject.AddComponent<LocalNotificationManager>();

        DebugListener.Start();
        StoreManager.Load();

        NotificationManager.AddObserver("playfabLogin", (n) => { 
            var tags = new Dictionary<string, string>();

            // A spend total of exactly 0 marks the player as "Nonpayer"; any other value marks
            // them as "Payer".
            tags.Add("user_type", StatisticsManager.TotalDollarsSpent == 0 ? "Nonpayer" : "Payer");
            tags.Add("tutorial_status", LocalUserSettings.HasRunFTUE ? "Complete" : "Incomplete");
            tags.Add("user_id", PlayFabManager.PlayFabId);

            // The name tag is added only while signed in to Facebook, so PlayFab-only players send
            // three tags.
            if (FacebookManager.IsSignedIn) {
                tags["user_name"] = FacebookManager.CurrentUser.first_name;
            }            

            OneSignal.SendTags(tags);
        });
    }

    [SerializeField]
    FMODUnity.StudioEventEmitter musicEmitter;

    [SerializeField]
    FMODUnity.StudioEventEmitter ambientEmitter;

    /// <summary>
    /// The order matters. The state must be Loading before StartLoginProcess runs, and the sound
    /// settings and music start before the login coroutine, which can wait on the network for a
    /// long time.
    /// </summary>
    void Start () {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();
        SessionManager.StartSession();

        // Players who have not finished the tutorial start with the running flag off; StartFTUE
        // turns it on again.
        if (!LocalUserSettings.HasRunFTUE) {
            LocalUserSettings.isRunningFTUE = false;
        }

        LocalUserSettings.LastPurchasedBuyIn = null;

        // Loading rather than Login, because StartLoginProcess exits at once if the state is
        // already Login.
        UpdateCurrentState (ApplicationState.Loading);

        // The VolumeLevel setter applies the saved level to AudioListener, writes it back to
        // LocalUserSettings and posts "SoundUpdated".
        AppController.VolumeLevel = LocalUserSettings.VolumeLevel;

        PlayFabSettings.RequestType = WebRequestType.UnityWww;
        PlayFabSettings.CompressApiData = false;

        ApplySoundSettings();

        StartMusic();

        LogLaunchEvent("Launch_1_Load");
        StartCoroutine(StartLoginProcess());
    }

    /// <summary>
    /// Mutes the FMOD Music and SFX buses to match the settings. An exception is logged and
    /// swallowed, so startup continues with the buses unchanged.
    /// </summary>
    void ApplySoundSettings() {
        try {
            var music = RuntimeManager.GetBus("bus:/Music");
            var sfx = RuntimeManager.GetBus("bus:/SFX");

            music.setMute(!LocalUserSettings.isMusicEnabled);
            sfx.setMute(!LocalUserSettings.isSFXEnabled);
        }
        catch (Exception e) {
            Debug.LogException(e);
            return;
        }
    }

    /// <summary>
    /// Starts each emitter only if it is not already playing, so repeated calls from ShowMainMenu
    /// do not restart the track. A missing emitter logs an error instead of throwing.
    /// </summary>
    void StartMusic() {
        if (musicEmitter == null) {
            Debug.LogError("AppController.musicEmitter is null");
        }
        else if (!musicEmitter.IsPlaying()) {
            musicEmitter.Play();
        }

        if (ambientEmitter == null) {
            Debug.LogError("AppController.ambientEmitter is null");
        }
        else if (!ambientEmitter.IsPlaying()) {
            ambientEmitter.Play();
        }
    }

    /// <summary>
    /// Mirrors StartMusic and is called before any game or tutorial scene loads.
    /// </summary>
    void StopMusic() {
        if (musicEmitter == null) {
            Debug.LogError("AppController.musicEmitter is null");
        }
        else if (musicEmitter.IsPlaying()) {
            musicEmitter.Stop();
        }

        if (ambientEmitter == null) {
            Debug.LogError("AppController.ambientEmitter is null");
        }
        else if (ambientEmitter.IsPlaying()) {
            ambientEmitter.Stop();
        }
    }

    /// <summary>
    /// Unity calls this on both pause and resume. Example: paused at 10:00:00 and resumed at
    /// 10:11:00 gives 660 s, which is more than 600, so login restarts with no delay. Login also
    /// restarts on resume when the network is unreachable and the client cannot attempt a
    /// reconnect.
    /// </summary>
    IEnumerator OnApplicationPause(bool paused) {
        SessionManager.Pause(paused);
        if (paused) {
            AnalyticsManager.Log_Launch_Background();
            // Any backgrounding ends launch-event recording, even in the middle of the first
            // launch.
            hasLaunched = true;

            // If we are paused then just record the current DateTime . When we become 
            // Unpaused we check to see if more than a certain more than a certain amount
            // of time (AppReloadAfterBackgroundTimeout) has passed and reload the game.
        }

        // During Login or the tutorial no timestamp is recorded and no reload is checked, so
        // pausing there cannot trigger a relogin.
        if (currentState == ApplicationState.Login || currentState == ApplicationState.FTUE) {
            Debug.LogFormat("Unpaused in state {0}, no reload", currentState);
            yield break;
        }

        if (paused) {
            appBackgroundedTimeStamp = DateTime.Now;
            Debug.LogFormat("Paused: {0}", appBackgroundedTimeStamp.Value);
        } else {
            // Unpaused 
            Debug.Log("Unpaused");
            if (appBackgroundedTimeStamp.HasValue) {
                Debug.LogFormat("Unpaused: {0} - {1}", 
                    appBackgroundedTimeStamp.Value, DateTime.Now);

                if ((DateTime.Now - appBackgroundedTimeStamp.Value).TotalSeconds > AppReloadAfterBackgroundTimeout ||
                    (!SystemInfoManager.IsReachable && !ClientController.reconnectInfo.CanAttemptReconnect())) {
                    Debug.LogFormat("Suspended for more than {0} seconds, relogging",
                        AppReloadAfterBackgroundTimeout);
                    RestartLoginProcess(0f);
                }            
            }
        }
    }

    /// <summary>
    /// Marks the tutorial as running, logs both launch-screen events together, and loads the
    /// scenes. GameScene loads first in Single mode, replacing the loading scene, and TableScene
    /// and FTUE then load additively on top of it.
    /// </summary>
    IEnumerator StartFTUE() {

        LocalUserSettings.isRunningFTUE = true;

        StopMusic();
            
        AnalyticsManager.Log_FTUE_ShowLaunchScreen("Success");
        AnalyticsManager.Log_FTUE_DismissLaunchScreen();

        UpdateCurrentState(ApplicationState.FTUE);

        GameBoardManager.StartIntroGame();

        SceneOverlord.LoadScene("GameScene", LoadSceneMode.Single);
        SceneOverlord.LoadScene("TableScene", LoadSceneMode.Additive);
        SceneOverlord.LoadScene("FTUE", LoadSceneMode.Additive);
        yield break;
    }

    /// <summary>
    /// Marks the tutorial as done and restarts login at once. The next pass takes the
    /// returning-player branch with its version, news and reconnect checks.
    /// </summary>
    public static void FTUECompleted(int rank) {
        ActivityOverlay.Show();

        LocalUserSettings.HasRunFTUE = true;
        sharedController.RestartLoginProcess(0f);
    }


    /// <summary>
    /// Starts StartLoginProcess directly, without RestartLoginProcess. The state is not reset to
    /// Loading and the retry count does not change, so if the state is still Login the new pass
    /// stops at its guard.
    /// </summary>
    public static void RestartFTUE() {
        LocalUserSettings.HasRunFTUE = false;
        sharedController.StartCoroutine(sharedController.StartLoginProcess());
    }

    /// <summary>
    /// Also serves as the offline choice in the login alerts. Moving the state to Practice ends the
    /// Login loops in CheckAppVersion and CheckTitleNews and skips the rest of StartLoginProcess.
    /// </summary>
    public static void StartPracticeGame() {

        sharedController.StopMusic();

        sharedController.UpdateCurrentState(ApplicationState.Practice);

        GameBoardManager.StartPracticeGame(GameType.PlayLocal);

        SceneOverlord.LoadScene("GameScene", LoadSceneMode.Single);
        SceneOverlord.LoadScene("TableScene", LoadSceneMode.Additive);
    }

    /// <summary>
    /// On success the Matchmaking scene loads and the overlay is left showing. On failure the
    /// overlay closes and buy-ins are cancelled, then inventory and title data reload in sequence.
    /// </summary>
    public static void StartMatchmaking(string mode) {

        AnalyticsManager.Log_FTUE_StartMatchMaking();

        var overlay = ActivityOverlay.Show();

        ClientController.StartMatchmaking(mode, (success) => {
            if (success) {
                SceneOverlord.LoadScene("Matchmaking");
            }
            else {
                overlay.Dismiss();
            
                // cancel buyins and hide the menu just to be safe
                PlayFabManager.CancelBuyins((items, error) => {
                    // A cancel error stops the chain here, so inventory and title data are not
                    // reloaded.
                    if (error != null) {
                        Debug.LogErrorFormat("CancelBuyins: {0}", error.ErrorMessage);
                        return;
                    }
                    else {
                        // A null items array logs no refunds.
                        for (int i = 0; items != null && i < items.Length; i++) {
                            Debug.LogFormat("CancelBuyins: Successfully refunded buyin {0}", items[i].ItemId);
                        }
                    }

                    PlayFabManager.ReloadInventory((errorMessage) => {
                        if (errorMessage != null) {
                            Debug.LogErrorFormat("ReloadInventory: {0}", errorMessage);
                        }

                        PlayFabManager.RefreshTitleData((titleDataError) => {
                            if (titleDataError != null) {
                                Debug.LogErrorFormat("RefreshTitleData: {0}", titleDataError);
                            }
                        });
                    });
                });
            }
        });
    }

    /// <summary>
    /// The coroutine is static, so it runs on the shared controller, which survives scene loads.
    /// </summary>
    public static void CancelMatchmaking() {        
        sharedController.StartCoroutine (CancelMatchmakingCR ());
    }

    /// <summary>
    /// Unlike the failure path in StartMatchmaking, this chain continues after a cancel error and
    /// always finishes with ShowMainMenu once the title-data refresh answers.
    /// </summary>
    private static IEnumerator CancelMatchmakingCR() {

        ActivityOverlay.Show();

        yield return new WaitForSeconds(WaitForConnectionTimeout);

        PlayFabManager.CancelBuyins((items, error) => {
            if (error != null) {
                Debug.LogErrorFormat("CancelMatchmaking: {0}", error.ErrorMessage);
            }

            for (int i = 0; items != null && i < items.Length; i++) {
                Debug.LogFormat("CancelMatchmaking: Successfully refunded buyin {0}", items[i].ItemId);
            }

            PlayFabManager.ReloadInventory((errorMessage) => {
                if (errorMessage != null) {
                    Debug.LogErrorFormat("ReloadInventory: {0}", errorMessage);
                }

                PlayFabManager.RefreshTitleData((titleDataError) => {
                    if (titleDataError != null) {
                        Debug.LogErrorFormat("RefreshTitleData: {0}", titleDataError);
                    }

                    ShowMainMenu();
                });
            });
        });
    }

    /// <summary>
    /// One login pass. Each step that waits rechecks IsCurrentStateLogin, because an alert's
    /// offline choice can move the state to Practice partway through. A failed sign-in schedules a
    /// new pass through RestartLoginProcess and ends this one.
    /// </summary>
    IEnumerator StartLoginProcess(float delay = 0f) {

        Debug.LogFormat("Start Login Process {0}", launchRetryCount);

        // Time.time is scaled game time, so the delay stretches if timeScale is lowered.
        var time = Time.time + delay;
        while (time > Time.time) {
            yield return null;
        }

        NotificationManager.PostNotification(LoginStartedNotification);

        // Drops this controller's observers. RegisterForNotifications adds them again near the end
        // of a successful returning-player pass.
        ClearNotifications();

        // A pass already in Login makes this one exit. RestartLoginProcess sets Loading first so
        // its new pass gets through.
        if (currentState == ApplicationState.Login) {
            yield break;
        }
      
        UpdateCurrentState(ApplicationState.Login);

        Debug.Log("Load loading scene");
        SceneOverlord.LoadSceneAsync("Loading", LoadSceneMode.Single); // layar loading

        // Facebook must finish initialising before LoginUser, because the sign-in branch relies on
        // cached credentials.
        while (FacebookManager.State == FacebookManager.ManagerState.Initializing) {
            yield return null;
        }

        LogLaunchEvent("Launch_2_LoadingScene");

        if (IsCurrentStateLogin) {         // pastiin lagi di state login
            yield return StartCoroutine(LoginUser());       // login
        }

        // Quits without any retry; only the reset choice in LoginUser sets this flag.
        if (isAppResetRequired) {
            ResetApplication();
            yield break;
        }

        if (IsCurrentStateLogin) {
            // LoginUser has already waited for the error alert to close, so the retry starts one
            // second after the player answers.
            if (!PlayFabManager.IsLoggedIn || error != null) {
                RestartLoginProcess(1f);
                yield break;
            }
        }

        // First-time players skip the version, news and reconnect checks and go straight to the
        // tutorial.
        if (!LocalUserSettings.HasRunFTUE) {

            if (IsCurrentStateLogin) {
                NotificationManager.PostNotification(LoginCompleteNotification);
                yield return StartCoroutine(StartFTUE());       // macam tutorial pengenalan game
                hasLaunched = true;
            }

        } else {
            if (IsCurrentStateLogin) {
                yield return StartCoroutine(CheckAppVersion());
            }

            if (IsCurrentStateLogin) {
                yield return StartCoroutine(CheckTitleNews());
            }

            if (IsCurrentStateLogin) {
                yield return StartCoroutine(CheckReconnect());

                NotificationManager.PostNotification(LoginCompleteNotification);
                RegisterForNotifications();

                // A resumed game is told the client is ready instead of loading the main menu.
                if (reconnectSuccessful) {
                    ClientController.SendReady();
                } else {
                    ShowMainMenu();
                }

                hasLaunched = true;
            }
        }
    }

    /// <summary>
    /// Records launch-performance steps, tagged with the retry count, only until the first launch
    /// finishes or the app is first backgrounded.
    /// </summary>
    void LogLaunchEvent(string eventName) {
        if (hasLaunched) {
            // we only record the first launch
            return;
        }

        AnalyticsManager.Log_LaunchPerformanceEvent(eventName, launchRetryCount);
    }

    /// <summary>
    /// Static, so it reads the state through the shared controller.
    /// </summary>
    static bool IsCurrentStateLogin {
        get { return sharedController.currentState == ApplicationState.Login; }
    }

    /// <summary>
    /// The reachability observer acts only in MainMenu and Practice. Losing the connection there
    /// restarts login at once; the other four states ignore it.
    /// </summary>
    void RegisterForNotifications() {
        NotificationManager.AddObserver("UserSwitchedNotification", OnUserSwitched);

        NotificationManager.AddObserver("sim:ReachabilityUpdatedNotification", (n) => {
            if (currentState == ApplicationState.Login || 
                currentState == ApplicationState.FTUE || 
                currentState == ApplicationState.Loading || 
                currentState == ApplicationState.GameInProgress) {
                // don't restart or record errors. Will be handled another way
                return;
            }

            if (!SystemInfoManager.IsReachable) {
                RestartLoginProcess(0f);
            }
        });
    }

    /// <summary>
    /// Wipes all saved preferences before telling listeners the player changed.
    /// </summary>
    void OnUserSwitched(Notification n) {
        PlayerPrefs.DeleteAll(); 
        NotificationManager.PostNotification(PlayerChangedNotification);
    }

    void ClearNotifications() {
        NotificationManager.RemoveObserver(this);
    }

    /// <summary>
    /// Signs in by Facebook if either flag records an earlier Facebook login, and otherwise with
    /// PlayFab alone. Progression and league data then load. Each call is polled through the shared
    /// done flag, and a set error skips every later step. On failure the method shows an alert and
    /// returns only after the player answers.
    /// </summary>
    IEnumerator LoginUser() {
        Debug.Log("LoginUser");
        error = null;

        var done = false;
        var banned = false;

        if (LocalUserSettings.HasLoggedIntoFacebook || PlayFabManager.HasLoggedInWithFacebook) {
            // we make two attempts to signin with facebook
            // first, we attempt to signin with cached credentials (done in FacebookManager.ManagerState.Start)
            // Then we attempt (if necessary) again with ShowLoginUI. This gets new credentials and marks us signed in

            var hasInvalidToken = false;
            // SignIn's return value decides whether to wait. When it is false the wait loop is
            // skipped, and the checks below see the current sign-in state.
            var isSigningIn = FacebookManager.SignIn((result) => {
                hasInvalidToken = result.IsInvalidToken;
                error = result.ErrorMessage;

                done = true;

                if (result.error != null) {
                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.FacebookSigninError, result.error.code.ToString());
                }

                if (result.IsInvalidToken) {
                    // We get an invalidToken if the user wants us to forget them
                    // this can happen if they've changed their password so the next step
                    // (ShowLoginUI) is their opportunity to log back in
                    FB.LogOut();
                }
            });


            // Losing reachability while waiting sets "No Connection" and stops waiting.
            while (isSigningIn && !done) {
                if (!SystemInfoManager.IsReachable) {
                    error = "No Connection";
                    break;
                }

                yield return null;
            }

            if (error == null) {
                // The login UI is the second attempt, used after an invalid token or when the
                // cached sign-in did not leave the player signed in.
                if (hasInvalidToken || !FacebookManager.IsSignedIn) {                                       // kalau login baru pertama kali / kalau di logout dari game
                    done = false;
                    FacebookManager.ShowLoginUI((result) => {
                        Debug.LogFormat("Facebook login ui complete with result: {0}", result.ToJson());

                        // After a cancelled login UI the player can cancel again or reset.
                        // Cancelling leaves an error set, so StartLoginProcess retries. Reset sets
                        // isAppResetRequired, and LoginUser skips its error alert.
                        if (result.IsCancelled) {
                            GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_RESET_PROMPT", error), 
                                ResetAndCancelButtons,
                                (clickedOn) => {
                                    error = "Facebook Login was cancelled";

                                    if (clickedOn == ResetButtonText) {
                                        Debug.Log("reset app");
                                        error = "Reset App";
                                        isAppResetRequired = true;
                                    }                                    

                                    done = true;
                                }, true);
                        }
                        else {

                            if (result.error != null) {
                                AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.FacebookLoginUI, result.error.code.ToString());
                            }

                            error = result.ErrorMessage;
                            done = true;
                        }
                    });

                    while (!done) {
                        yield return null;
                    }
                }
            }

            if (error == null) {
                LogLaunchEvent("Launch_3_FB");

                LocalUserSettings.HasLoggedIntoFacebook = true;
                
                done = false;
                PlayFabManager.SigninWithFacebook((result) => {
                    error = result.ErrorMessage;

                    if (error != null) {
                        // A banned account is not reported as a sign-in failure here; it gets the
                        // PlayerBanned event and the banned alert further down.
                        banned = (result.error.Error == PlayFabErrorCode.AccountBanned);
                        if (!banned) {
                            AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.PlayFabSigninWithFacebook, result.error.Error.ToString());
                        }
                    }

                    done = true;
                });

                while (!done) {
                    yield return null;
                }

                if (error == null) {
                    LogLaunchEvent("Launch_4_PF");
                }

                // The avatar update is not awaited and runs whether or not the PlayFab sign-in
                // succeeded.
                FacebookManager.GetMyPictureURL((avatarURL) => {
                    PlayFabManager.UpdateAvatarURL(avatarURL, (EmptyResult result, PlayFabError err) => {
                        if (err != null) {
                            Debug.LogFormat("Failed to set playfab avatar url to {0}, message {1}", avatarURL, err.ErrorMessage);
                        }
                    });
                }, AvatarWidth, AvatarHeight);
            }            
        }
        else {
            done = false;
            PlayFabManager.Signin((result) => {
                
                error = result.ErrorMessage;

                if (error != null) {
                    banned = (result.error.Error == PlayFabErrorCode.AccountBanned);
                    if (!banned) {
                        AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.PlayFabSignin, result.error.Error.ToString());
                        AnalyticsManager.Log_FTUE_ShowLaunchScreen(result.error.ToString());
                    }
                }

                done = true;
            });

            while (!done) {
                yield return null;
            }

            if (error == null) {
                LogLaunchEvent("Launch_4_PF");
            }
        }

        if (error == null) {
            done = false;

            // Progression loads only after a successful sign-in, and leagues load only after
            // progression.
            ProgressionManager.Load((loadError) => {
                if (loadError != null) {
                    error = loadError;
                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.ProgressionManagerLoad, loadError);
                }

                done = true;
            });

            while (!done) {
                yield return null;
            }

            if (error == null) {
                LogLaunchEvent("Launch_5_Progression");
            }
        }

        if (error == null) {
            done = false;

            LeagueManager.Load((loadError) => {
                if (loadError != null) {
                    error = loadError;

                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.LeagueManagerLoad, loadError);
                }

                done = true;
            });

            while (!done) {
                yield return null;
            }

            if (error == null) {
                LogLaunchEvent("Launch_6_Leagues");
            }
        }

        // Waits until the player answers so that the retry in StartLoginProcess starts only after
        // the alert is closed. The offline choice also starts practice, which moves the state out
        // of Login. A reset request skips the alert: the app quits instead.
        if (error != null && !isAppResetRequired) {
            done = false;
            if (!banned) {
                // Both alerts offer Retry and Play Offline. Retry needs no handling here, because
                // returning with error set makes StartLoginProcess start a new pass.
                GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_ERROR_LOAD", error), 
                    RetryAndOfflineAlertButtons,
                    (clickedOn) => {
                        if (clickedOn == PlayOfflineButtonText) {
                            StartPracticeGame();
                        }

                        done = true;
                    }, true);
            } else {

                AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.PlayerBanned, null);
                GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_ERROR_BANNED", PlayFabManager.LoginIdentifier), 
                    RetryAndOfflineAlertButtons,
                    (clickedOn) => {
                        if (clickedOn == PlayOfflineButtonText) {
                            StartPracticeGame();
                        }

                        done = true;
                    }, true);
            }

            while (!done) {
                yield return null;
            }
        }

        Debug.Log("LoginUser: done");
    }

    /// <summary>
    /// Packs up to four dotted numbers into one ulong: major from bit 48, minor from bit 40,
    /// revision from bit 32, and the fourth part in the low bits. "1.10" gives 10&lt;&lt;40, which
    /// is more than "1.9" with 9&lt;&lt;40, so versions compare as numbers. Minor and revision have
    /// 8 bits each before they run into the next field, and parts past the fourth are ignored.
    /// </summary>
    ulong BundleVersionToInt(string bundleVersion) {
        string[] parts = bundleVersion.Split ('.');
        // Convert.ToUInt64 throws FormatException on an empty or non-numeric part, such as in
        // "1..2".
        ulong major = (parts.Length > 0) ? Convert.ToUInt64 (parts [0]) : 0;
        ulong minor = (parts.Length > 1) ? Convert.ToUInt64 (parts [1]) : 0;
        ulong revision = (parts.Length > 2) ? Convert.ToUInt64 (parts [2]) : 0;
        ulong extra = (parts.Length > 3) ? Convert.ToUInt64 (parts [3]) : 0;

        return (major << 48) + (minor << 40) + (revision << 32) + (extra);
    }

    IEnumerator CheckAppVersion() {
        Debug.Log ("Check App Version");

        // Players tagged Debug skip the check only when ShouldCheckVersion is off.
        if (IsDebug && !LocalUserSettings.ShouldCheckVersion) {
            yield break;
        }

        var bundleVersion = BundleVersionToInt(SystemInfoManager.BundleVersion);
        var minBundleVersion = BundleVersionToInt(PlayFabManager.TitleData.configuration.settings.MinBundleVersion);

        var hasSentEvent = false;

        // An outdated build keeps reshowing the alert. The update button opens the download URL
        // and the loop shows the alert again, while the offline button starts practice, which
        // leaves Login and ends the loop. The failure analytics are sent once.
        if (bundleVersion < minBundleVersion) {

            // An outdated build stays on the update prompt until offline play starts a practice
            // game, which leaves Login.
            while (IsCurrentStateLogin) {
                var done = false;

                var buttons = new string[] { UpdateButtonText, PlayOfflineButtonText };

                if (!hasSentEvent) {
                    hasSentEvent = true;
                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.UpdateRequired, null);
                    AnalyticsManager.Log_FTUE_ShowLaunchScreen("Updated Required");
                }

                GameAlert.Show(LocalizationManager.GetLocalizedString("STRING_ERROR_FORCED_UPDATE"), buttons,
                    (clickedOn) => {
                        if (clickedOn == UpdateButtonText) {
                            Application.OpenURL(PlayFabManager.TitleData.configuration.settings.appDownloadUrl);
                        }
                        else {
                            StartPracticeGame();
                        }

                        done = true;

                    }, true);

                while (!done) {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Fetches title news and uses the first item whose location is "launch" as a launch message.
    /// Without one, body stays null and the loop ends after one fetch. A blocking message is
    /// fetched and shown again after every answer, until it stops blocking or offline play leaves
    /// Login.
    /// </summary>
    IEnumerator CheckTitleNews() {
        Debug.Log ("Check Title News");

        var done = false;

        TitleNewsBody body = null;

        var hasSentEvent = false;

        do {
            done = false;
            body = null;
            PlayFabManager.GetTitleNews((items) => {
                if (items != null) {
                    for (var i = 0; i < items.Count; i++) {
                        var newsBody = items[i].ParseBody();

                        if (newsBody.location == "launch") {
                            body = newsBody;
                            break;
                        }
                    }
                }

                done = true;
            });

            while (!done) {
                yield return null;
            }

            done = false;

            // Works on a copy so that a custom retry title can replace the first label. Play
            // Offline stays second and still matches PlayOfflineButtonText.
            var buttons = new string[RetryAndOfflineAlertButtons.Length];
            Array.Copy(RetryAndOfflineAlertButtons, buttons, buttons.Length);


            if (body != null) {
                if (!String.IsNullOrEmpty(body.retryButtonTitle)) {
                    buttons[0] = body.retryButtonTitle;
                }

                if (!hasSentEvent) {
                    hasSentEvent = true;
                    AnalyticsManager.Health_LaunchFailure(AnalyticsManager.LaunchErrorType.TitleNewsBlocked, null);
                    AnalyticsManager.Log_FTUE_ShowLaunchScreen("Title News Blocking");
                }

                GameAlert.Show(body.message, buttons, (clickedOn) => {
                        if (clickedOn == PlayOfflineButtonText) {
                            StartPracticeGame();
                        }

                        done = true;
                    }, true);

                while (!done) {
                    yield return null;
                }

                // For players tagged Debug, a blocking message is shown once and then let through.
                if (IsDebug) {
                    body.blocking = false;
                }
            }
        } while (body != null && body.blocking && IsCurrentStateLogin);
    }

    /// <summary>
    /// Both flags are reset before the early exit, so a player who cannot reconnect leaves with
    /// reconnectSuccessful false. Otherwise the method subscribes to the client events, asks to
    /// rejoin the previous game, and waits until one of the two handlers clears
    /// waitingForReconnect, then unsubscribes.
    /// </summary>
    IEnumerator CheckReconnect() {
        Debug.Log ("Check reconnect");
      
        reconnectSuccessful = false;
        waitingForReconnect = true;
      
        if (!ClientController.reconnectInfo.CanAttemptReconnect()) {
            LogLaunchEvent("Launch_7_NoReconnect");
            yield break;
        }
      
        ClientController.OnReadyToStart += OnReconnectSuccess;
        ClientController.OnDisconnected += OnReconnectFailure;
      
        ClientController.ReconnectToPreviousGame();
      
        while (waitingForReconnect) {
            yield return null;
        }
        
        ClientController.OnReadyToStart -= OnReconnectSuccess;
        ClientController.OnDisconnected -= OnReconnectFailure;

        LogLaunchEvent("Launch_7_Reconnect");
    }
  
    /// <summary>
    /// Marks the reconnect as successful and logs it with the time since the last connection and
    /// whether the app was backgrounded.
    /// </summary>
    void OnReconnectSuccess() {
        reconnectSuccessful = true;
        waitingForReconnect = false;

        AnalyticsManager.Log_Launch_ReconnectResult(true, 
            ClientController.reconnectInfo.timeSinceConnected.TotalSeconds, ClientController.reconnectInfo.backgrounded);

    }
  
    /// <summary>
    /// Ends the wait with reconnectSuccessful still false, so StartLoginProcess shows the main
    /// menu.
    /// </summary>
    void OnReconnectFailure() {
        waitingForReconnect = false;

        AnalyticsManager.Log_Launch_ReconnectResult(false, 
            ClientController.reconnectInfo.timeSinceConnected.TotalSeconds, ClientController.reconnectInfo.backgrounded);
    }
  
    /// <summary>
    /// Deletes and saves all preferences before quitting, so the next launch starts as a first run.
    /// Application.Quit has no effect in the Unity editor.
    /// </summary>
    public static void ResetApplication() {
        PlayerPrefs.DeleteAll(); 
        PlayerPrefs.Save();
        Application.Quit();
    }

    /// <summary>
    /// Setting Loading lets the new pass get past the Login guard in StartLoginProcess. Every
    /// caller in this class passes 0 or 1, so the 15-second default is not used here.
    /// </summary>
    void RestartLoginProcess(float delay = 15f) {
        launchRetryCount++;
        UpdateCurrentState(ApplicationState.Loading);

        StartCoroutine (StartLoginProcess(delay));
    }

    /// <summary>
    /// Runs on the shared controller, so the flow survives the scene loads that a restart triggers.
    /// </summary>
    public static void LoginToFacebook(string source, System.Action<Rewards, string> handler) {
        sharedController.StartCoroutine(sharedController.LoginToFacebookCoroutine(source, handler));
    }

    /// <summary>
    /// Shows the Facebook login UI, links the PlayFab account and updates the avatar, then always
    /// tries to collect the Facebook reward. With no error, whether cancelled or successful, login
    /// restarts and the handler is not called. The handler gets the rewards and the error only when
    /// an error occurred.
    /// </summary>
    IEnumerator LoginToFacebookCoroutine(string source, System.Action<Rewards, string> handler) {
        var done = false;
        string error = null;
        var cancelled = false;
        Rewards rewards = null;

        FacebookManager.ShowLoginUI((loginResult) => {

            AnalyticsManager.LogCompletedRegistration(source, loginResult != null && loginResult.IsSuccess);

            if (loginResult != null && loginResult.IsSuccess) {
            }
            else if (loginResult == null || loginResult.IsCancelled) {
                cancelled = true;
            }
            else {
                error = loginResult.ErrorMessage;
            }

            done = true;
        });

        while (!done) {
            yield return null;
        }

        if (!cancelled && error == null) {
            done = false;
            PlayFabManager.ConnectToFacebook((result) => {
                error = result.ErrorMessage;
                done = true;
            });

            while (!done) {
                yield return null;
            }

            FacebookManager.GetMyPictureURL((avatarURL) => {
                PlayFabManager.UpdateAvatarURL(avatarURL, (EmptyResult result, PlayFabError err) => {
                    if (err != null) {
                        Debug.LogFormat("Failed to set playfab avatar url to {0}, message {1}", avatarURL, err.ErrorMessage);
                    }
                });
            }, AvatarWidth, AvatarHeight);
        }

        done = false;
        PlayFabManager.CollectFacebookReward((reward, collectError) => {
            rewards = reward;

            if (collectError != null) {
                Debug.LogError(collectError.ErrorMessage);
            }

            done = true;
        });

        while (!done) {
            yield return null;
        }

        if (error == null) {
            RestartLoginProcess(1f);
        } else {
            handler.Invoke(rewards, error);
        }
    }

    public static ApplicationState PreviousState {
        get { return sharedController.previousState; }
    }

    /// <summary>
    /// Ads stay on while total spend is at or below the threshold. With a threshold of 5, a spend
    /// of 5 still shows ads.
    /// </summary>
    public static bool AllowDisplayAds {
        get { return (StatisticsManager.TotalDollarsSpent <= (long)PlayFabManager.TitleData.configuration.settings.DisableAdsSpendThreshold); }
    }

    public static int LevelUpCoinReward {
        get { return 10; }
    }

    public static bool IsDebug {
        get { return PlayFabManager.HasPlayerTag("Debug"); }
    }
    
    /// <summary>
    /// Calling this with the state already current keeps previousState, so it always holds the last
    /// state that differed.
    /// </summary>
    void UpdateCurrentState(ApplicationState state) {
        if (currentState != state) {
            previousState = currentState;
            currentState = state;
        }          
    }

    /// <summary>
    /// True for every session except the first.
    /// </summary>
    bool ShouldWaitForLoading {
        get {
            if (!SessionManager.IsFirstSession) {
                return true;
            }
            return false;
        }
    }

    public enum ApplicationState {
        Loading,
        Login,
        FTUE,
        MainMenu,
        GameInProgress,
        Practice
    }

    public static ApplicationState State {
        get { 
            return sharedController.currentState;
        }
    }

    /// <summary>
    /// Maps the listener volume to a level from 0 to 3: 0 gives 0, up to 0.25 gives 1, up to 0.5
    /// gives 2, and anything higher gives 3.
    /// </summary>
    public static int VolumeLevel {
        get {
            if (AudioListener.volume <= 0f) {
                return 0;
            }
            else if (AudioListener.volume <= 0.25f) {
                return 1;
            }
            else if (AudioListener.volume <= 0.5f) {
                return 2;
            }

            return 3;
        }

        set {
            // Values above 3 wrap to 0, so ToggleSound cycles 0, 1, 2, 3, 0. A negative value
            // matches no branch, so the volume becomes 0 while the negative level is still saved.
            if (value > 3) {
                value = 0;
            }

            var vol = 0f;

            if (value == 0) {
                vol = 0f;
            }
            else if (value == 1) {
                vol = 0.25f;
            }
            else if (value == 2) {
                vol = 0.5f;
            }
            else if (value == 3) {
                vol = 1f;
            }

            AudioListener.volume = vol;

            LocalUserSettings.VolumeLevel = value;

            NotificationManager.PostNotification(sharedController, "SoundUpdated");
        }
    }

    /// <summary>
    /// Reads the level from the current listener volume, so a volume set elsewhere moves the cycle
    /// to the nearest level first.
    /// </summary>
    public static void ToggleSound () {
        VolumeLevel++;
    }

    public static bool IsLoading() {
        return sharedController.currentState == ApplicationState.Loading ;
    }

    /// <summary>
    /// The league id goes through a static field on MainMenuController, which must be set before
    /// the scene loads. Repeated calls do not restart the music.
    /// </summary>
    public static void ShowMainMenu(string selectedLeagueId = null) {      
        sharedController.StartMusic();
        sharedController.UpdateCurrentState(ApplicationState.MainMenu);

        Debug.Log("Loading: Main");
        MainMenuController.loadLeagueIdOnStart = selectedLeagueId;
        SceneOverlord.LoadScene("MainMenu");

        AdManager.PrepareInterstitial(false);
    }

    /// <summary>
    /// Practice restarts the whole login at once. In a game, only remote games leave the server and
    /// remove the board here. A forfeit logs the rank and round, or -1 for both when no board
    /// remains, and passes the current league id on. The main menu opens after user data reloads,
    /// whatever the reload result. In other states nothing happens.
    /// </summary>
    public static void ExitGame(bool forfeit = false) {
        if (sharedController.currentState == ApplicationState.Practice) {
            GameBoardManager.RemoveGameBoard();
            sharedController.RestartLoginProcess(0f);
        } else if (sharedController.currentState == ApplicationState.GameInProgress) {
            string leagueId = null;
            if (GameBoardManager.activeGameType == GameType.PlayRemote) {
                if (forfeit) {
                    leagueId = LeagueManager.currentMode.id;

                    var gameBoard = GameBoardManager.gameBoard;
                    if (gameBoard != null) {
                        AnalyticsManager.Log_Gameplay_PlayerForfeited(gameBoard.myPlayer.rank, gameBoard.CurrentRound);
                    } else {
                        AnalyticsManager.Log_Gameplay_PlayerForfeited(-1, -1);
                    }
                }

                ClientController.Leave();
                GameBoardManager.RemoveGameBoard();
            }

            var overlay = ActivityOverlay.Show();
            PlayFabManager.ReloadUserData((error) => {
                overlay.Dismiss();

                ShowMainMenu(leagueId);
            });
        }
    }

    /// <summary>
    /// Runs on the shared controller, so the coroutine keeps going while GameScene replaces the
    /// current scene.
    /// </summary>
    public static void PlayGameType(GameType gameType, GameModeConfig config = null) {
        sharedController.StartCoroutine(sharedController._PlayGameType(gameType, config));
    }

    IEnumerator _PlayGameType(GameType gameType, GameModeConfig config = null) {

        StopMusic();

        // Game types not listed start no board, but the game scenes still load and the state still
        // changes.
        switch (gameType) {
            case GameType.Watch:
            case GameType.Insurance:
            case GameType.InsuranceDealer21:
            case GameType.InsurancePlayer21:
            case GameType.Splitsville:
            case GameType.Unfair:
                GameBoardManager.StartPracticeGame(gameType);
                break;
            case GameType.PlayLocal:
                // Without a config, a local game uses 3 players, 4 decks, a 100000 bankroll, bets
                // from 10000 to 100000 and a timeout of 30.
                if (config == null) {
                    config = new GameModeConfig {
                        maxPlayers = 3, 
                        deckCount = 4, 
                        baseBankRoll = 100000, 
                        baseMinBet = 10000, 
                        baseMaxBet = 100000, 
                        timeout = 30, 
                    };
                }
                GameBoardManager.StartLocalGame(config);
                break;
            case GameType.Uber:
                GameBoardManager.StartUberGame();
                break;
            case GameType.PlayRemote:            
                GameBoardManager.StartRemoteGame(config);
                break;
        }

        SceneOverlord.LoadScene("GameScene", LoadSceneMode.Single);
        SceneOverlord.LoadScene("TableScene", LoadSceneMode.Additive);

        // Set directly, bypassing UpdateCurrentState, so previousState is not updated. The
        // practice variants above also end in GameInProgress, not Practice, which decides the
        // branch ExitGame takes.
        sharedController.currentState = ApplicationState.GameInProgress;
        yield break;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, and the coroutine runs on the persistent controller, so the
    /// action runs once even across scene loads.
    /// </summary>
    void _RunAfterDelay(float delay, System.Action action) {
        StartCoroutine(RunAfterDelayCoroutine(delay, action));
    }

    IEnumerator RunAfterDelayCoroutine(float delay, System.Action action) {
        yield return new WaitForSeconds(delay);
        action.Invoke();
    }

    public static void RunAfterDelay(float delay, System.Action action) {
        sharedController._RunAfterDelay(delay, action);
    }
}
