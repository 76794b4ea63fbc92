/*
 * Static lookup of ad unit ids keyed by placement name. The static constructor picks one id set by
 * build target and phone versus tablet; if no case matches, configuration stays null and every
 * getter returns null. The rewarded zone arrays list only placements with a non-null id, and
 * AutoLoadRewardedZones holds just the test placement's id.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Mo pub configuration -- all ad zones / id's live here.
/// To set for MoPub compatibility 
/// </summary>
class MoPubConfiguration
{
	/// <summary>
	/// Google Play is tested before the iOS build, so a build matching both gets Android ids. The
	/// editor gets only the interstitial, leaving TestOffer and CurrencyDripCVA null, so AdManager
	/// maps no rewarded placement there.
	/// </summary>
	static MoPubConfiguration() {
		Dictionary<string, string> ids = null;
		if (SystemInfoManager.IsGooglePlay) {
			ids = new Dictionary<string, string>();
			ids.Add(INTERSTITIAL_GAME, SystemInfoManager.IsPhone ? "YOUR_ANDROID_PHONE_INTERSTITIAL_AD_UNIT_ID" : "YOUR_ANDROID_TABLET_INTERSTITIAL_AD_UNIT_ID");
			ids.Add(TEST_LOCATION, SystemInfoManager.IsPhone ? "YOUR_ANDROID_PHONE_TEST_AD_UNIT_ID" : "YOUR_ANDROID_TABLET_TEST_AD_UNIT_ID");
			ids.Add(CURRENCY_DRIP_CVA, SystemInfoManager.IsPhone ? "YOUR_ANDROID_PHONE_CURRENCY_DRIP_AD_UNIT_ID" : "YOUR_ANDROID_TABLET_CURRENCY_DRIP_AD_UNIT_ID");
		} 
		else if(SystemInfoManager.IsBuildIOS) {
			ids = new Dictionary<string, string>();
			ids.Add(INTERSTITIAL_GAME, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_INTERSTITIAL_AD_UNIT_ID" : "YOUR_IOS_TABLET_INTERSTITIAL_AD_UNIT_ID");
			ids.Add(TEST_LOCATION, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_TEST_AD_UNIT_ID" : "YOUR_IOS_TABLET_TEST_AD_UNIT_ID");
			ids.Add(CURRENCY_DRIP_CVA, SystemInfoManager.IsPhone ? "YOUR_IOS_PHONE_CURRENCY_DRIP_AD_UNIT_ID" : "YOUR_IOS_TABLET_CURRENCY_DRIP_AD_UNIT_ID");
		} else if (SystemInfoManager.IsRuntimeEditor) {
			ids = new Dictionary<string, string>();
			ids.Add (INTERSTITIAL_GAME, "YOUR_EDITOR_INTERSTITIAL_AD_UNIT_ID");
		}
		if (ids != null) {
			configuration = ids;
		}

		Debug.Log("MoPubConfiguration: " + JsonConvert.SerializeObject(configuration));
	}

	/// <summary>
	/// Returns null when configuration was never set or the key is absent.
	/// </summary>
	private static string GetValue(string id) {
		string result = null;
		if (configuration != null) {
			configuration.TryGetValue (id, out result);
		}
		return result;
	}

	/// <summary>
	/// Keys used only inside this class to index configuration.
	/// </summary>
	private const string INTERSTITIAL_GAME = "gameStart";
	private const string TEST_LOCATION = "testLocation";
	private const string CURRENCY_DRIP_CVA = "currencyDrip";

	private static Dictionary<string, string> configuration;

	public static string GameInterstitial 
	{
		get
		{
			return GetValue (INTERSTITIAL_GAME);
		}
	}

	public static string CurrencyDripCVA {
		get
		{
			return GetValue(CURRENCY_DRIP_CVA);
		}
	}

	public static string TestOffer {
		get
		{
			return GetValue (TEST_LOCATION);
		}
	}

	/// <summary>
	/// Order is test, currency drip, interstitial; the interstitial is added whenever display ads
	/// are allowed, without the null check the other two get.
	/// </summary>
	public static string[] AllZones
	{
		get
		{
			List<string> allZones = new List<string > ();

			if (TestOffer != null) {
				allZones.Add (TestOffer);
			}

			if (CurrencyDripCVA != null) {
				allZones.Add (CurrencyDripCVA);
			}

			if (AppController.AllowDisplayAds) {
				allZones.Add (GameInterstitial);
			} else {
				Debug.Log("Interstitials disabled by PlayerStateManager");
			}

			Debug.LogFormat ("AllZones: {0}", JsonConvert.SerializeObject (allZones));
			return allZones.ToArray ();
		}
	}

	/// <summary>
	/// Interstitials used by AdManager for requesting ads. 
	/// </summary>
	public static string[] AllInterstitialZones
	{
		get
		{
			return new string[] {
			};
		}
	}

	/// <summary>
	/// AdManager passes this to loadRewardedVideoPluginsForAdUnits during initialization.
	/// </summary>
	public static string[] AllRewardedZones
	{
		get
		{
			List<string> rewardedZones = new List<string>();
			if (TestOffer != null) {
				rewardedZones.Add (TestOffer);
			}
			if (CurrencyDripCVA != null) {
				rewardedZones.Add (CurrencyDripCVA);
			}
			return rewardedZones.ToArray ();
		}
	}

	/// <summary>
	/// AdManager seeds its preparation queue from this and uses it to decide which units to request
	/// again after show and close.
	/// </summary>
	public static string[] AutoLoadRewardedZones 
	{
		get 
		{
			List<string> autoLoadZones = new List<string>();
			if (TestOffer != null) {
				autoLoadZones.Add (TestOffer);
			}
			return autoLoadZones.ToArray ();
		}
	}
}
