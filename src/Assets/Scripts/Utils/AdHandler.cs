/*
 * Wraps the FGLEnhance ad calls so each request also stores the current local time in
 * Storage.lastTimeAdSeen. Interstitial requests are also tracked as an event labelled with the
 * caller's name.
 */
using System;

public class AdHandler
{
	public static void ShowRewardedAd( string placement, Action<FGLEnhance.RewardType, int>  onRewardGrantedCallback, Action onRewardDeclinedCallback, Action onRewardUnavailableCallback)
    {
		FGLEnhance.ShowRewardedAd(placement, onRewardGrantedCallback, onRewardDeclinedCallback, onRewardUnavailableCallback);
        // The time is stored on the request itself, not inside any of the reward callbacks.
        sawAd();
    }

	public static void ShowInterstitialAd(string a_from, string placement = "default")
	{ 
		FGLEnhance.ShowInterstitialAd(placement); 
		sawAd();

		Track.Event("watched_interstitial_ad", new System.Collections.Generic.Dictionary<string, object> {{"from", a_from}});
     }

    public static void sawAd()
    {
        Storage.lastTimeAdSeen = DateTime.Now;
    }
}
