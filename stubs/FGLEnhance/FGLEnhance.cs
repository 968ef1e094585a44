// Stand-in for FGLEnhance, the ad SDK: no ad is ever ready, so a rewarded ad calls its "unavailable"
// callback and an interstitial is only logged. Only a test's own call may make a rewarded ad ready
// (StandInRewardedAdReady); then showing it grants its reward at once. Nothing in the game or the Player sets it.
using System;
using UnityEngine;

public static class FGLEnhance
{
    public enum RewardType { Reward }

    // Test hook: when true, a rewarded ad is ready and showing it grants its reward.
    public static bool StandInRewardedAdReady;

    public static bool IsRewardedAdReady(string placement)
    {
        return StandInRewardedAdReady;
    }

    public static void ShowRewardedAd(string placement, Action<RewardType, int> onRewardGranted,
        Action onRewardDeclined, Action onRewardUnavailable)
    {
        if (!StandInRewardedAdReady)
        {
            Debug.Log("FGLEnhance: no rewarded ad ready (" + placement + ")");
            if (onRewardUnavailable != null) onRewardUnavailable();
            return;
        }
        Debug.Log("FGLEnhance: rewarded ad shown (" + placement + ")");
        if (onRewardGranted != null) onRewardGranted(RewardType.Reward, 1);
    }

    public static void ShowInterstitialAd(string placement)
    {
        Debug.Log("FGLEnhance: interstitial ad (" + placement + ") not shown, no ad here");
    }
}
