/*
 * Dialog for earning a mastery ring. It shows the current location, the coin reward for the next
 * mastery level, and a button naming the next location to play. That location is the first
 * unlocked buy-in after the current one whose location has mastery level 0. PlayNextLocation
 * switches to it, reloads user data and starts matchmaking.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RingObtainedDialog : PresentableGameObject {
    /// <summary>
    /// This class declares the constant but never posts it.
    /// </summary>
    public const string DismissedNotification = "RingObtainedDialog.DimissedNotification";

    [SerializeField]
    private TextMeshProUGUI SubHeadingField;
    [SerializeField]
    private TextMeshProUGUI RewardField;
    [SerializeField]
    private TextMeshProUGUI ButtonField;

    private Action completionHandler;

    /// <summary>
    /// Chosen in Start; the button text and PlayNextLocation both use it.
    /// </summary>
    private BuyinDefinition NextBuyin;

    public static void Show(Action handler) {
        RingObtainedDialog dialog = LoadPrefab<RingObtainedDialog>();
        dialog.completionHandler = handler;
    }

    private void Start() {

        SubHeadingField.text = LocalizationManager.GetLocalizedString("STRING_MASTERY_NEW_RING",
            LocalizationManager.GetLocalizedString(LocationManager.currentLocation.nameLocKey));

        int reward = MasteryManager.GetNextMasteryLevelCoinReward();
        RewardField.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", reward.ToStringC());

        BuyinDefinition[] unlockedBuyins = ProgressionManager.UnlockedBuyins;
        // IndexOf returns -1 when the current buy-in is not unlocked, so the scan starts at 0; if
        // the current buy-in is at index 2, the scan starts at 3.
        int startIndex = Mathf.Max(Array.IndexOf(unlockedBuyins, LeagueManager.currentBuyin) + 1, 0);
        // If no later buy-in has an unmastered location, the current buy-in is kept.
        NextBuyin = LeagueManager.currentBuyin;
        for (int i = startIndex; i < unlockedBuyins.Length; ++i) {
            BuyinDefinition buyin = unlockedBuyins[i];
            if (MasteryManager.GetMasteryLevel(buyin.location) == 0) {
                NextBuyin = buyin;
                break;
            }
        }
        ButtonField.text = LocalizationManager.GetLocalizedString("STRING_MASTERY_NEXT_LOCATION",
            LocalizationManager.GetLocalizedString(LocationManager.GetLocation(NextBuyin.location).nameLocKey));
    }

    public void PlayNextLocation() {
        LeagueManager.currentBuyin = NextBuyin;
        LocationManager.currentLocation = LocationManager.GetLocation(NextBuyin.location);

        ActivityOverlay overlay = ActivityOverlay.Show();
        // The reload's error argument is not checked, so matchmaking starts either way.
        PlayFabManager.ReloadUserData((error) => {
            ClientController.StartMatchmaking(LeagueManager.currentMode.id, (success) => {
                // On failure only the overlay closes; on success the Matchmaking scene loads while
                // the overlay is still up.
                if (success) {
                    SceneOverlord.LoadScene("Matchmaking");
                    AnalyticsManager.Log_Mastery_RingEarnedDialog("Matchmake");
                }
                else {
                    overlay.Dismiss();
                }
            });

        });
    }

    /// <summary>
    /// Logs the dismissal, calls the optional handler, then closes.
    /// </summary>
    public override void Dismiss() {
        AnalyticsManager.Log_Mastery_RingEarnedDialog("Dismiss");
        if (completionHandler != null) {
            completionHandler();
        }
        base.Dismiss();
    }

}
