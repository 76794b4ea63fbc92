// Stand-in for the MoPub Unity SDK: blank test ads that load on a later frame and play through at once.
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    static readonly HashSet<string> loaded = new HashSet<string>();

    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { Debug.Log("MoPub: rewarded units " + string.Join(", ", adUnitIds)); }

    /// <summary>
    /// Does nothing here, while the real SDK sets up its rewarded video system.
    /// </summary>
    public static void initializeRewardedVideo() { }

    public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings)
    {
        Debug.Log("MoPub: request rewarded video " + adUnitId);
        EngineLoop.Defer(() => { loaded.Add("v:" + adUnitId); MoPubManager.RewardedVideoLoaded(adUnitId); });
    }

    public static void showRewardedVideo(string adUnitId)
    {
        if (!loaded.Remove("v:" + adUnitId)) {
            EngineLoop.Defer(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId));
            return;
        }
        Debug.Log("MoPub: show rewarded video " + adUnitId);
        EngineLoop.Defer(() => {
            MoPubManager.RewardedVideoShown(adUnitId);
            // The reward is always 1 here, whatever the real ad unit would grant.
            EngineLoop.Defer(() => { MoPubManager.RewardedVideoReceivedReward(1); MoPubManager.RewardedVideoClosed(adUnitId); });
        });
    }

    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        Debug.Log("MoPub: request interstitial " + adUnitId);
        EngineLoop.Defer(() => { loaded.Add("i:" + adUnitId); MoPubManager.InterstitialLoaded(adUnitId); });
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (!loaded.Remove("i:" + adUnitId)) {
            EngineLoop.Defer(() => MoPubManager.InterstitialFailed(adUnitId));
            return;
        }
        Debug.Log("MoPub: show interstitial " + adUnitId);
        EngineLoop.Defer(() => {
            MoPubManager.InterstitialShown(adUnitId);
            EngineLoop.Defer(() => MoPubManager.InterstitialDismissed(adUnitId));
        });
    }
}
