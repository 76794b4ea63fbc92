/*
 * A debug console tab whose button handlers trigger app features on demand: navigation to the main
 * menu or the FTUE scene, login, rewarded and interstitial ads, sample dialogs, a timed activity
 * overlay, backend title switching and account reset. Start fills the labels that describe the
 * device and the stored settings once, and OnEnable refreshes the test report and the XP label
 * each time the tab is shown. Title switching and account reset change stored settings and then
 * quit the application.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class DebugConsoleGeneralTab : DebugConsoleTabPanel
{

    [SerializeField] Text aspectRatioLabel;
    [SerializeField] Text abTestInfo;
    [SerializeField] Text currentTitleLabel;
    [SerializeField] Text XPLabel;
    [SerializeField] Toggle forceAnalyticsToggle;

    void Start()
    {
        aspectRatioLabel.text = SystemInfoManager.IsWidescreenDevice ? "Widescreen" : "Tablet";
        currentTitleLabel.text = LocalUserSettings.lastPlayFabTitleId;
        forceAnalyticsToggle.isOn = LocalUserSettings.isAnalyticsLoggingEnabled;
    }

    void OnEnable()
    {
        abTestInfo.text = ABTestManager.TestReport;
        // N0 adds group separators with no decimals, so 12500 becomes "TNL: 12,500xp" under an
        // English culture.
        XPLabel.text = string.Format("TNL: {0}xp", ProgressionManager.NextLevelXP.ToString("N0"));
    }

    public void OnForceAnalyticsToggleValueChanged(bool value)
    {
        // The stored setting is written only when the toggle value differs from it.
        if (value == LocalUserSettings.isAnalyticsLoggingEnabled) return;

        LocalUserSettings.isAnalyticsLoggingEnabled = value;
    }

    public void GotoMainMenu()
    {
        // When a game board exists and it is the FTUE game, leaving goes through FTUECompleted.
        // With no board, or with any other game, the main menu opens directly.
        if (GameBoardManager.gameBoard != null && GameBoardManager.IsFTUEGame)
        {
            AppController.FTUECompleted(1);
        }
        else
        {
            AppController.ShowMainMenu(null);
        }
    }

    public void GotoMainMenuPrototype()
    {
        GotoMainMenu();
        // The normal exit runs first, and then the prototype menu scene is loaded by name.
        SceneOverlord.LoadScene("MainMenu-Prototype");
    }

    public void StartFTUE()
    {
        AppController.RestartFTUE();
    }

    public void LoginToFacebook()
    {
        // A user who is already signed in gets a message instead of a second login. The callback
        // treats a null error as success and ignores the rewards argument.
        if (!FacebookManager.IsSignedIn)
        {
            AppController.LoginToFacebook("Debug", (Rewards rewards, string error) =>
            {
                if (error == null)
                {
                    ErrorDialog.Show("Login successful");
                }
                else
                {
                    ErrorDialog.Show("Login failed: " + error);
                }
            });
        }
        else
        {
            ErrorDialog.Show("Already logged in");
        }
    }

    public void ShowCVA()
    {
        // A load is requested only when no ad is ready, and the show call follows right away. Any
        // error string from the callback is shown in a dialog, and the reward amount is ignored.
        if (!AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip))
        {
            AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
        }

        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, delegate (string error, int amount)
        {
            if (error != null)
            {
                ErrorDialog.Show(error);
            }
        });
    }

    public void ShowTestCVA()
    {
        // Same flow as ShowCVA, but for the Test ad location.
        if (!AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.Test))
        {
            AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.Test);
        }

        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.Test, delegate (string error, int amount)
        {
            if (error != null)
            {
                ErrorDialog.Show(error);
            }
        });
    }

    public void ShowInterstitial()
    {
        AdManager.PrepareInterstitial(true);
        // The completion callback is empty, so nothing runs after the ad finishes.
        AdManager.ShowInterstitialAd(true, delegate ()
        {

        });
    }

    public void ShowFTUE()
    {
        SceneOverlord.LoadScene("FTUE");
    }

    public void ShowLevelUpDialog()
    {
        LevelUpDialog.Show(88, 888888888, null);
    }

    public void ShowErrorDialog()
    {
        ErrorDialog.Show("Test error");
    }

    public void ShowActivityOverlay()
    {
        StartCoroutine(ShowActivityOverlayCR());
    }

    public void ShowActivityOverlayText()
    {
        StartCoroutine(ShowActivityOverlayCR("STRING_RECONNECT_OVERLAY_MESSAGE"));
    }

    /// <summary>
    /// Shows the overlay, waits two seconds and dismisses it. WaitForSeconds follows
    /// Time.timeScale, so at a time scale of 2 the overlay stays about one real second.
    /// </summary>
    IEnumerator ShowActivityOverlayCR(string message = null)
    {
        var overlay = ActivityOverlay.Show(message);

        yield return new WaitForSeconds(2);

        overlay.Dismiss();
    }

    void SwitchToTitle(string titleId)
    {
        // Choosing the title that is already stored only shows a message. A different id is
        // stored, and then the app quits.
        if (titleId == LocalUserSettings.lastPlayFabTitleId)
        {
            ErrorDialog.Show(string.Format("You are already running title {0}", LocalUserSettings.lastPlayFabTitleId));
        }
        else
        {
            LocalUserSettings.lastPlayFabTitleId = titleId;
            Application.Quit();
        }
    }

    public void SwitchToDevTitle()
    {
        SwitchToTitle("DEV_TITLE_ID");
    }

    public void SwitchToProdTitle()
    {
        SwitchToTitle("PROD_TITLE_ID");
    }

    public void ResetAccount()
    {
        ConfirmDialog.Show(delegate (bool reset)
        {
            if (reset)
            {
                // PlayerPrefs.DeleteAll also erases the stored title id, so the id is read first,
                // written back and saved before quitting; every other stored preference is lost.
                string titleId = LocalUserSettings.lastPlayFabTitleId;
                PlayerPrefs.DeleteAll();
                LocalUserSettings.lastPlayFabTitleId = titleId;
                PlayerPrefs.Save();
                Application.Quit();
            }
        });
    }

    public void GoToUserPage()
    {
        string format = "https://developer.playfab.com/en-us/{0}/players/{1}/virtual-currency";
        // The player's page address is built from the stored title id and the current player id,
        // then opened outside the app.
        string url = string.Format(format, LocalUserSettings.lastPlayFabTitleId, PlayFabManager.PlayFabId);

        Application.OpenURL(url);
    }

    public void Crash()
    {
        Fabric.Crashlytics.Crashlytics.Crash();
    }

}
