using Newtonsoft.Json;

/// <summary>
/// Configuration file for rewarded video and rewarded interstitial ads
/// This file is downloaded from the server at run time to give the ability to change all the parameters without having to push releases through the stores.
/// Each parameter is described below:
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class AdConfiguration
{
    /// <summary>
    /// Price of inventory for the rewarded interstitial offered to the player every time there is a pending interstitial from the Player Retention Controller
    /// </summary>
    [JsonProperty]
    public float InterstitialAdValue = 0.017f;

    /// <summary>
    /// Price of inventory for rewarded video offered to the player
    /// </summary>
    [JsonProperty]
    public float RewardedVideoValue = 0.010f;
}
