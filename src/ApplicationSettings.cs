/*
 * Holds project-wide settings as a Unity asset (debug toggles, service IDs, forced blackjack
 * scenarios and computer move delay bounds) and hands out one shared instance that is loaded from
 * Resources on first access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ApplicationSettings", menuName = "Configs/ApplicationSettings", order = 1)]
public class ApplicationSettings : ScriptableObject {

    static ApplicationSettings s_settings;

    [Header("Debug Options")]
    public bool debugFacebook;
    public bool debugPlayFab;

    [Header("Playfab")]
    public string PlayFabId;
    public string GoogleProjectId;
    public string PhotonApplicationId;

    [Header("Debug Settings")]
    public bool debugForceInsuranceWithBlackjack;
    public bool debugForceInsuranceNoBlackjack;
    public bool debugForceSplit;
    public bool debugBlackjacksForEveryone;

    [Header("Game Configuration")]
    public float minComputerMoveDelay = 1;
    public float maxComputerMoveDelay = 10;

    public static ApplicationSettings settings {
        get {
            // If no asset named ApplicationSettings sits in a Resources folder, Load returns null,
            // so the getter stays null and retries the load on every access.
            if (s_settings == null) {
                s_settings = Resources.Load<ApplicationSettings>("ApplicationSettings");
            }

            return s_settings;
        }
    }
}
