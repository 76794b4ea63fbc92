// Stand-in for the MoPub Unity SDK: the static ad events the blank test ads raise.
using System;

public static class MoPubManager
{
    public class RewardedVideoData
    {
        public float amount;
    }

    /// <summary>
    /// Clicked and expired are never raised here, unlike the real SDK, which raises them from
    /// native ad callbacks.
    /// </summary>
    public static event Action<string> onInterstitialLoadedEvent, onInterstitialFailedEvent, onInterstitialShownEvent,
        onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialExpiredEvent;

    /// <summary>
    /// Here failed, expired and leaving-application never fire.
    /// </summary>
    public static event Action<string> onRewardedVideoLoadedEvent, onRewardedVideoFailedEvent, onRewardedVideoExpiredEvent,
        onRewardedVideoShownEvent, onRewardedVideoFailedToPlayEvent, onRewardedVideoClosedEvent, onRewardedVideoLeavingApplicationEvent;

    public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;

    static void Raise(Action<string> e, string adUnitId) { if (e != null) e(adUnitId); }

    internal static void InterstitialLoaded(string id) { Raise(onInterstitialLoadedEvent, id); }
    internal static void InterstitialShown(string id) { Raise(onInterstitialShownEvent, id); }
    internal static void InterstitialDismissed(string id) { Raise(onInterstitialDismissedEvent, id); }
    internal static void InterstitialFailed(string id) { Raise(onInterstitialFailedEvent, id); }
    internal static void RewardedVideoLoaded(string id) { Raise(onRewardedVideoLoadedEvent, id); }
    internal static void RewardedVideoShown(string id) { Raise(onRewardedVideoShownEvent, id); }
    internal static void RewardedVideoFailedToPlay(string id) { Raise(onRewardedVideoFailedToPlayEvent, id); }
    internal static void RewardedVideoClosed(string id) { Raise(onRewardedVideoClosedEvent, id); }

    internal static void RewardedVideoReceivedReward(float amount)
    {
        if (onRewardedVideoReceivedRewardEvent != null) onRewardedVideoReceivedRewardEvent(new RewardedVideoData { amount = amount });
    }
}
