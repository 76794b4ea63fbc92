/*
 * A single MonoBehaviour instance drives MoPub interstitial and rewarded video ads, with static
 * entry points that reach its state through sharedManager, so they expect Awake to have run. Awake
 * builds two-way maps between rewarded placements and configured ad unit ids. Start waits for
 * PlayFabManager.onLogin, then subscribes to MoPub events, initializes and raises onInitialized.
 * Interstitials follow a state machine: a request sets RequestingAd, MoPub callbacks set
 * AdAvailable, AdFailed or AdComplete, and Update requests again once nextCheckTime passes.
 * Rewarded availability lives per ad unit in loadedIncentivizedAds, set by MoPub callbacks, and
 * ShowIncentivizedAd stores a single handler that the reward callback invokes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	/// <summary>
	/// Raised inside the onLogin handler right after Initialize, once the MoPub event hooks are
	/// attached.
	/// </summary>
	public static event Action onInitialized;
	/// <summary>
	/// Unknown is what LocationForIdentifier returns for an ad unit id missing from
	/// adUnitToLocation; Awake only ever maps CurrencyDrip and Test.
	/// </summary>
	public enum RewardedAdLocation { Unknown, CurrencyDrip, Test }

	/// Notification posted after an interstitial ad has been displayed and dismissed.
	public const string InterstitialAdCompleted = "interstitialAdCompleted";
	/// Notification posted after an incentivized video ad has been displayed.
	public const string RewardedVideoDisplayed = "rewardedVideoDisplayed";
	/// <summary>
	/// Posted from the reward callback before the stored completion handler runs.
	/// </summary>
	public const string RewardedVideoCompleted = "rewardedVideoCompleted";
	/// <summary>
	/// Posted on every close of a rewarded video, whether or not a reward was received.
	/// </summary>
	public const string RewardedVideoDismissed = "rewardedVideoDismissed";
	/// <summary>
	/// Posted with this manager as sender and the loaded unit's RewardedAdLocation as data.
	/// </summary>
	public const string RewardedVideoAvailable = "rewardedVideoAvailable";

	/// A boolean indicating whether or not to print debug logs
	public bool debugMode;

	//Internal
	private static AdManager sharedManager;
	/// <summary>
	/// Tracks interstitials only and starts at Initializing, which Update ignores, so the first
	/// request comes from _initialize.
	/// </summary>
	private State currentState;
	/// <summary>
	/// Game time after which Update may request again: 10 s after a failure,
	/// minSecondsBetweenInterstitials after a dismissal; expiry leaves it unchanged.
	/// </summary>
	private float nextCheckTime;
	/// <summary>
	/// Set by _ShowInterstitialAd, then invoked and cleared by InterstitialDismissed.
	/// </summary>
	private Action interstitialCompletionHandler;

	// Incentivized
	private Action<string, int> incentivizedCompletionHandler;

	enum State
	{
		Initializing,
		RequestingAd,
		AdAvailable,
		AdComplete,
		AdFailed
	}

	//DEVELOPERS might need to adjust
	public float minSecondsBetweenInterstitials = 15;
	/// <summary>
	/// UTC time of the last show call; MinValue lets the first gap check pass. With a 15 s minimum,
	/// a call 10 s after a show gets 10 &lt;= 15 and is refused; at 16 s it passes.
	/// </summary>
	private DateTime lastDisplayTime = DateTime.MinValue;

	/// <summary>
	/// The latest instance to wake becomes sharedManager. Only placements whose configured id is
	/// non-null get map entries, so IdentifierForLocation returns null for the rest.
	/// </summary>
	private void Awake ()
	{
		sharedManager = this;
		DontDestroyOnLoad (gameObject);

		if ( MoPubConfiguration.TestOffer != null) {
			// Both directions are stored so callbacks carrying only an ad unit id can be turned
			// back into a location.
			this.locationToAdUnit [RewardedAdLocation.Test] = MoPubConfiguration.TestOffer;
			this.adUnitToLocation [MoPubConfiguration.TestOffer] = RewardedAdLocation.Test;
		}

		if (MoPubConfiguration.CurrencyDripCVA != null) {
			this.locationToAdUnit [RewardedAdLocation.CurrencyDrip] = MoPubConfiguration.CurrencyDripCVA;
			this.adUnitToLocation [MoPubConfiguration.CurrencyDripCVA] = RewardedAdLocation.CurrencyDrip;
		}
	}

	void Start ()
	{
		DebugLog ("Starting");
		PlayFabManager.onLogin += () => {
			MoPubManager.onInterstitialClickedEvent += InterstitialClicked;
			MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;
			MoPubManager.onInterstitialExpiredEvent += InterstitialExpired;
			MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
			MoPubManager.onInterstitialLoadedEvent += InterstitialLoaded;
			MoPubManager.onInterstitialShownEvent += InterstitialShown;


			MoPubManager.onRewardedVideoClosedEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoClosedEvent");
				NotificationManager.PostNotification (RewardedVideoDismissed);
				// Only auto-load units are requested again here; other units stay unloaded until
				// LoadRewardedVideos asks for them.
				if (IsAutoLoadRewardedAd (adUnitId)) {
					MoPub.requestRewardedVideo (adUnitId, getMediationSettings());	
				}
				//fix for two display ads in a row, need to flag that I'm not available anymore
				this.loadedIncentivizedAds[adUnitId] = false;
			};

			MoPubManager.onRewardedVideoExpiredEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoExpiredEvent");
				this.loadedIncentivizedAds[adUnitId] = false;
			};

			MoPubManager.onRewardedVideoFailedEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoFailedEvent: " + adUnitId);
				this.loadedIncentivizedAds[adUnitId] = false;
				// Advancing the preparation queue on failure keeps one bad unit from stalling the
				// units after it.
				PrepareRewardedVideos ();
			};

			MoPubManager.onRewardedVideoFailedToPlayEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoFailedToPlayEvent");
				this.loadedIncentivizedAds[adUnitId] = false;
			};

			MoPubManager.onRewardedVideoLeavingApplicationEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoLeavingApplicationEvent");
				this.loadedIncentivizedAds[adUnitId] = false;
			};

			MoPubManager.onRewardedVideoLoadedEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoLoadedEvent: " + adUnitId);
				this.loadedIncentivizedAds[adUnitId] = true;
				NotificationManager.PostNotification (this, RewardedVideoAvailable, LocationForIdentifier(adUnitId));
				// Each load or fail callback moves the preparation queue forward by one unit, so
				// queued units are requested one at a time.
				PrepareRewardedVideos();
			};

			MoPubManager.onRewardedVideoReceivedRewardEvent += (MoPubManager.RewardedVideoData rewardData) => {
				DebugLog ("RewardedVideoReceivedRewardEvent");

				NotificationManager.PostNotification ( RewardedVideoCompleted );

				// The handler stored by ShowIncentivizedAd, if any, is invoked once and then
				// cleared, so a second reward event finds none.
				if (this.incentivizedCompletionHandler != null) {
					// The error argument is null on success; the reward amount is cast to int.
					this.incentivizedCompletionHandler (null, (int)rewardData.amount);
				}
				this.incentivizedCompletionHandler = null;
			};

			MoPubManager.onRewardedVideoShownEvent += (string adUnitId) => {
				DebugLog ("RewardedVideoShownEvent");
				NotificationManager.PostNotification ( RewardedVideoDisplayed );
				// Marked unavailable as soon as playback starts, so HasIncentivizedAd answers
				// false during the video.
				this.loadedIncentivizedAds[adUnitId] = false;

				if (IsAutoLoadRewardedAd (adUnitId)) {
					MoPub.requestRewardedVideo (adUnitId, getMediationSettings());	
				}

				Time.timeScale = 1;
			};

			Initialize ();
			if (onInitialized != null) {
				onInitialized ();
			}
		};
	}

	/// <summary>
	/// Rebuilds the list on every call; it holds only the test placement's id when one is
	/// configured.
	/// </summary>
	static bool IsAutoLoadRewardedAd(string adUnitId) {
		List<string> autoLoadZones = new List<string> (MoPubConfiguration.AutoLoadRewardedZones);
		return autoLoadZones.Contains (adUnitId);
	}

	public void InterstitialLoaded(string adUnitId)
	{
		// AdAvailable is the only state in which HasInterstitial is true and _ShowInterstitialAd
		// shows an ad.
		this.currentState = State.AdAvailable;
		AnalyticsManager.Log_Ads_RequestAd ( true );
		DebugLog ("Interstitial loaded");
	}

	public void InterstitialExpired(string adUnitId)
	{
		DebugLog ("Interstitial expired");
		// The expired ad is gone: Update requests a new one as after a failed load.
		this.currentState = State.AdFailed;
	}

	public void InterstitialFailed(string adUnitId)
	{
		// Update waits 10 s of game time before requesting again.
		this.nextCheckTime = Time.time + 10;
		this.currentState = State.AdFailed;
		AnalyticsManager.Log_Ads_RequestAd ( false );
		DebugLog ("Interstitial failed");
	}

	public void InterstitialShown(string adUnitId)
	{
		DebugLog ("Interstitial shown");
	}

	public void InterstitialClicked(string adUnitId)
	{
		DebugLog ("Interstitial clicked");
	}

	public void InterstitialDismissed(string adUnitId)
	{
		DebugLog ("Interstitial dismissed");
		// Starts the gap before Update requests the next interstitial.
		this.nextCheckTime = Time.time + minSecondsBetweenInterstitials;
		this.currentState = State.AdComplete;

		if ( this.interstitialCompletionHandler != null ) {
			this.interstitialCompletionHandler ();
			this.interstitialCompletionHandler = null;
		}

		NotificationManager.PostNotification ( InterstitialAdCompleted );
	}

	/// <summary>
	/// Silent until Awake has set sharedManager and that instance has debugMode on.
	/// </summary>
	static void DebugLog(string s)
	{
		if (sharedManager != null && sharedManager.debugMode) {
			Debug.Log (s);
		}
	}
		

	public static void ShowInterstitialAd( Action completionHandler ) 
	{
		AdManager.ShowInterstitialAd (false, completionHandler);
	}

	/// <summary>
	/// The handler runs at once when nothing is shown, or after dismissal when an ad is shown; it
	/// is called here without a null check, so callers must pass one.
	/// </summary>
	public static void ShowInterstitialAd( bool force, Action completionHandler ) 
	{
		if ( sharedManager != null )
		{
			if ( CanShowNewInterstitial(force) )
			{
				AnalyticsManager.Log_Ads_DisplayAttempt ( true );
				DebugLog ("Showing Interstitial Ads");
				sharedManager._ShowInterstitialAd( completionHandler );
			}
			else
			{
				AnalyticsManager.Log_Ads_DisplayAttempt ( false );
				completionHandler ();
			}
		}
		else
		{
			DebugLog ("Interstitial Ads not enabled");
			completionHandler ();
		}
	}

	/// <summary>
	/// Returns null for any location without a configured id, Unknown included.
	/// </summary>
	private static string IdentifierForLocation( RewardedAdLocation location )
	{
		string identifier = null;
		sharedManager.locationToAdUnit.TryGetValue (location, out identifier);
		return identifier;
	}
		
	private static RewardedAdLocation LocationForIdentifier( string identifier )
	{
		RewardedAdLocation location = RewardedAdLocation.Unknown;
		sharedManager.adUnitToLocation.TryGetValue (identifier, out location);
		return location;
	}

	/// <summary>
	/// In the editor the handler gets a reward of 1 with nothing shown. Otherwise a missing id or
	/// an unloaded unit calls the handler with an error string and 0; on success the handler waits
	/// for the reward callback, and a close without reward leaves it stored.
	/// </summary>
	public static void ShowIncentivizedAd ( RewardedAdLocation location, Action<string,int> completionHandler )
	{
		if (SystemInfoManager.IsRuntimeEditor) {
			if (completionHandler != null) {
				completionHandler (null, 1);
			}
			return;
		}

		string identifier = IdentifierForLocation (location);
		if (identifier == null) {
			Debug.LogError ("Invalid ad location found");
			if (completionHandler != null) {
				completionHandler ("Invalid ad location found", 0);
			}
			return;
		}
		if( !HasIncentivizedAd ( identifier ) )
		{
			DebugLog ("No incentivizied ad available");
			if (completionHandler != null) {
				completionHandler ("No incentivizied ad available", 0);
			}
			return;
		}

		// Only one handler is held, so a new show replaces any pending one.
		sharedManager.incentivizedCompletionHandler = completionHandler;
		DebugLog ("Showing Incentivized");
		sharedManager.ShowRewardedVideo ( identifier );
	}

	public static bool HasIncentivizedAd ( RewardedAdLocation location )
	{
		string identifier = IdentifierForLocation (location);
		// The null check comes first so HasRewardedVideo never looks up a null id.
		return identifier != null && sharedManager.HasRewardedVideo (identifier);
	}

	static bool HasIncentivizedAd ( string identifier )
	{
		return sharedManager.HasRewardedVideo( identifier );
	}

	public static bool HasInterstitial ()
	{
		return (sharedManager.currentState == State.AdAvailable);
	}

	private void Initialize ()
	{
		this._initialize( );
	}

	/// <summary>
	/// Without force, nothing is requested while display ads are disallowed or during the first
	/// session: SessionCount 1 skips, 2 requests. A skip leaves currentState unchanged, so Update
	/// calls again on later frames.
	/// </summary>
	public static void PrepareInterstitial (bool force = false)
	{
		if (!AppController.AllowDisplayAds && !force) {
			DebugLog ("PrepareInterstitial: Interstitials disabled by PlayerStateManager");
			return;
		}
		DebugLog ("PrepareInterstitial");

		if (force || SessionManager.SessionCount > 1) {
			sharedManager._requestInterstitialAd ();
		} else {
			DebugLog ("Skipping interstitial in session: " + SessionManager.SessionCount);
		}
	}

	/// <summary>
	/// Checks run in order: permission (or force), time gap (skipped when forced), then
	/// availability. A forced call with no ad starts a request but still returns false, so the
	/// current show is skipped.
	/// </summary>
	private static bool CanShowNewInterstitial(bool force)
	{
		if (AppController.AllowDisplayAds || force) {
			//check timeframe since last interstital
			if (!force) {
				TimeSpan timeSinceLastDisplay = DateTime.UtcNow - sharedManager.lastDisplayTime;
				float secondsSinceLastDisplay = (float)timeSinceLastDisplay.TotalSeconds;
				if (secondsSinceLastDisplay <= sharedManager.minSecondsBetweenInterstitials) {
					DebugLog ("Too soon to show new ad");
					return false;
				}
			}
			if (!AdManager.HasInterstitial ()) {
				if (force) {
					AdManager.PrepareInterstitial (force);
				}
				DebugLog ("No display ads available");
				return false;
			}
			return true;
		} else {
			DebugLog ("Display ads disallowed");
		}
		return false;
	}

	/// <summary>
	/// A null queue means preparation has not started: the first call initializes, copies
	/// AutoLoadRewardedZones and recurses to request the first unit. Later calls pop one id each;
	/// once empty the queue stays empty, not null, so further calls only log. With one auto-load
	/// unit: the first call requests it, its load callback finds the queue empty.
	/// </summary>
	private void PrepareRewardedVideos () {
		if (this.rewardedVideosToPrepare == null) {
			MoPub.initializeRewardedVideo ();
			this.rewardedVideosToPrepare = new List<string>( MoPubConfiguration.AutoLoadRewardedZones );
			this.PrepareRewardedVideos ();
		} else {
			if (this.rewardedVideosToPrepare.Count > 0) {
				string identifier = this.rewardedVideosToPrepare [0];
				this.rewardedVideosToPrepare.RemoveAt (0);
				DebugLog ("PrepareRewardedVideos: " + identifier);
				// Marked false before the request so HasRewardedVideo answers false until the load
				// callback.
				this.loadedIncentivizedAds [identifier] = false;
				MoPub.requestRewardedVideo (identifier, getMediationSettings());
			} else {
				DebugLog ("All rewarded videos finished initialization");
			}
		}
	}

	public static void LoadRewardedVideo( RewardedAdLocation location )
	{
		LoadRewardedVideos (location);
	}

	/// <summary>
	/// Only issues requests; loadedIncentivizedAds turns true in the load callback. Unmapped
	/// locations are logged and skipped.
	/// </summary>
	public static void LoadRewardedVideos( params RewardedAdLocation[] locations )
	{
		for (int i = 0; i < locations.Length; i++) {
			string adUnit = IdentifierForLocation (locations [i]);
			if (adUnit == null) {
				Debug.LogErrorFormat ("Could not find rewarded video identifier for location: {0}", locations [i].ToString ());
				continue;
			}
			Debug.LogFormat ("Loading rewarded video ad unit: {0}", adUnit );
			MoPub.requestRewardedVideo (adUnit, getMediationSettings ());
		}
	}
		
	private bool HasRewardedVideo(string identifier)
	{
		bool available = false;
		// An unknown id yields false. A null id makes the lookup throw, so the public overload
		// answers false for a placement with no configured id.
		sharedManager.loadedIncentivizedAds.TryGetValue (identifier, out available);
		return available;
	}

	private void ShowRewardedVideo(  string identifier )
	{
		MoPub.showRewardedVideo(identifier);
	}

	/// <summary>
	/// Builds a new list on each call: one AdColony entry with its dialog flags off on iOS or
	/// Android, an empty list elsewhere.
	/// </summary>
	static private List<MoPubMediationSetting> getMediationSettings() {
		MoPubMediationSetting adColonySettings = new MoPubMediationSetting("AdColony");
		List<MoPubMediationSetting> mediationSettings = new List<MoPubMediationSetting> ();

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			adColonySettings.Add ("showPrePopup", false);
			adColonySettings.Add ("showPostPopup", false);	
			mediationSettings.Add (adColonySettings);
		} else if( Application.platform == RuntimePlatform.Android) {
			adColonySettings.Add ("withConfirmationDialog", false);
			adColonySettings.Add ("withResultsDialog", false);
			mediationSettings.Add (adColonySettings);
		}

		return mediationSettings;
	}

	void Update()
	{
		if (!SystemInfoManager.IsRuntimePlatform (RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {
			return;
		}

		// A successful request sets RequestingAd, which ends these per-frame retries.
		if (this.currentState == State.AdFailed || this.currentState == State.AdComplete)
		{
			if (Time.time > nextCheckTime)
			{
				DebugLog ("Update: reloading ad");
				AdManager.PrepareInterstitial (false);
			}
		}
	}

	private void _initialize ()
	{
		// Off Android and iOS no MoPub calls happen, so no ad ever loads and currentState stays
		// Initializing.
		if (!SystemInfoManager.IsRuntimePlatform (RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)) {
			return;
		}

		//MoPub
		MoPub.loadRewardedVideoPluginsForAdUnits(MoPubConfiguration.AllRewardedZones);
		MoPub.initializeRewardedVideo();

		PrepareInterstitial ();
		PrepareRewardedVideos ();
	}

	private void _requestInterstitialAd(  )
	{
		// Prevents a second request while one is loaded or pending.
		if (this.currentState == State.AdAvailable || this.currentState == State.RequestingAd) {
			return;
		}
		
		DebugLog ("Requesting Interstitial: " + MoPubConfiguration.GameInterstitial);
		this.currentState = State.RequestingAd;
		MoPub.requestInterstitialAd( MoPubConfiguration.GameInterstitial, string.Empty );
	}

	private void _ShowInterstitialAd( Action completionHandler  )
	{
		// When no ad is ready or the platform is not mobile, the handler runs at once so the
		// caller never waits.
		if (this.currentState != State.AdAvailable || !SystemInfoManager.IsRuntimePlatform (RuntimePlatform.Android, RuntimePlatform.IPhonePlayer) ) {
			DebugLog ("Skipping show: " + currentState.ToString());
			if( completionHandler != null )
			{
				completionHandler ();
			}
			return;
		}

		this.interstitialCompletionHandler = completionHandler;
		MoPub.showInterstitialAd(MoPubConfiguration.GameInterstitial);
		DebugLog ("Setting lastDisplayTime");
		// Recorded when the show is requested, not when the ad is dismissed.
		this.lastDisplayTime = DateTime.UtcNow;
	}

	// Incentivized Ad Methods
	private Dictionary<string, bool> loadedIncentivizedAds = new Dictionary<string, bool> ();
	/// <summary>
	/// Stays null until the first PrepareRewardedVideos call, which uses null to mean not yet
	/// started.
	/// </summary>
	private List<string> rewardedVideosToPrepare;
	private Dictionary<RewardedAdLocation, string> locationToAdUnit = new Dictionary<RewardedAdLocation, string> ();
	private Dictionary<string, RewardedAdLocation> adUnitToLocation = new Dictionary<string, RewardedAdLocation> ();
}
