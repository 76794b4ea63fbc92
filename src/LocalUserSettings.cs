/*
 * Wraps Unity PlayerPrefs as typed static properties for per-device settings and flags, each bound
 * to a fixed key string. Private helpers turn an absent key into a caller default, and booleans
 * are stored as the ints 1 and 0 because PlayerPrefs only holds ints, floats and strings. Getters
 * read PlayerPrefs on every access with no cache, and setters write straight through. Only
 * SetTestBucket also calls PlayerPrefs.Save, so for every other write, persistence to disk is left
 * to PlayerPrefs' own flushing.
 */
using UnityEngine;

public static class LocalUserSettings
{
	// only to be used in this static class
	static string GetString(string key)
	{
		if (PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetString(key);
		} else {
			return null;
		}
	}

	static bool GetBool(string key, bool defaultValue=false)
	{
		bool result = defaultValue;

		if (PlayerPrefs.HasKey(key)) {
			// Only a stored 1 reads as true, and 0 or any other int reads as false; defaultValue
			// applies only when the key is missing entirely.
			result = PlayerPrefs.GetInt( key ) == 1 ? true : false;
		}
		return result;
	}

	static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt( key, value ? 1 : 0 );
	}

	static int GetInt(string key, int defaultValue=0)
	{
		int result = defaultValue;
		if( PlayerPrefs.HasKey( key ) )
		{
			result = PlayerPrefs.GetInt( key );
		}
		return result;
	}

	static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt( key, value );
	}

	// ---------------------------------------------
	// Version info
	//
	public static string lastLaunchVersion {
		get { return GetString("lastLaunchVersion"); }
		set { PlayerPrefs.SetString( "lastLaunchVersion", value ); }
	}

	// ----------------------------------------------
	// Reconnect Info
	//
	public static string reconnectInfo {
		get { return GetString("reconnectInfo"); }
		set { PlayerPrefs.SetString( "reconnectInfo", value ); }
	}

	// ---------------------------------------------
	// FTUE flag
	//
	public static bool HasRunFTUE {
		get { return GetBool("hasRunFTUE"); }
		set { SetBool("hasRunFTUE", value); }
	}

	// -------------------------------------------
	// Version Checking
	//
	public static bool ShouldCheckVersion {
		get { return GetBool("shouldCheckVersion"); }
		set { SetBool("shouldCheckVersion", value); }
	}
	
	// -------------------------------------------
	// Facebook Login
	//
	public static int LastFacebookLoginPromptSession {
		// Reads PlayerPrefs directly with a default of 0 instead of going through GetInt, which
		// gives the same result for a missing key.
		get { return PlayerPrefs.GetInt("LastFBLoginPromptSession", 0); }
		set { PlayerPrefs.SetInt("LastFBLoginPromptSession", value); }
	}	
	
	public static bool FTUEFacebookLoginDisplayed {
		get { return GetBool("FTUEFacebookLoginDisplayed"); }
		set { SetBool("FTUEFacebookLoginDisplayed", value); }
	}

	public static bool HasLoggedIntoFacebook {
		get { return GetBool("HasLoggedIntoFacebook"); }
		set { SetBool("HasLoggedIntoFacebook", value); }
	}	
	
	// -------------------------------------------
	// Sound and music
	//
	public static int VolumeLevel {
		// Defaults to 2 when no volume has been stored.
		get { return PlayerPrefs.GetInt( "volumeLevel", 2 ); }
		set { PlayerPrefs.SetInt( "volumeLevel", value ); }
	}

	// -------------------------------------------
	// Localization
	//
	public static SystemLanguage PreferredLanguage {
		get {
			SystemLanguage lang = SystemLanguage.Unknown;
			// The enum is stored as its int value. An unset key falls back to Unknown's own value,
			// which is defined, so the result is Unknown.
			int langInt = PlayerPrefs.GetInt( "PreferredLanguage", (int)SystemLanguage.Unknown );
			// A stored int that matches no SystemLanguage member is ignored, and Unknown is
			// returned instead of an undefined enum value.
			if( System.Enum.IsDefined( typeof(SystemLanguage), langInt ) ) {
				lang = (SystemLanguage)langInt; 
			}
			return lang;
		}
		set { PlayerPrefs.SetInt( "PreferredLanguage", (int)value ); }
	}


	// -------------------------------------------
	// Player Information Section
	//
	public static string lastPlayFabTitleId {
			get { return GetString( "lastPlayFabTitleId" ); }
			set { PlayerPrefs.SetString( "lastPlayFabTitleId", value); }
	}
	
	// ----------------------------------------------
	// FTUE flag
	//
	public static bool isRunningFTUE {
		get { return GetBool("isRunningFTUE"); }
		set { SetBool("isRunningFTUE", value); }
	}
	
	// ----------------------------------------------
	// Analytics logging
	//
	public static bool isAnalyticsLoggingEnabled {
		get { return GetBool("isAnalyticsLoggingEnabled"); }
		set { SetBool("isAnalyticsLoggingEnabled", value); }
	}

	public static int lastCompletedGameRank {
		// Returns 0 when no rank has been stored.
		get { return GetInt("lastCompletedGameRank"); }
		set { SetInt("lastCompletedGameRank", value); }
	}

	// ----------------------------------------------
	// A/B Testing
	//

	public static int GetTestBucket(string TestName)
	{
			// Each test's bucket lives under its own key made of "abt:" plus the test name, so a
			// test named Foo uses "abt:Foo". -1 means no bucket has been assigned yet.
			return GetInt(string.Format("abt:{0}", TestName), -1);
	}
	public static void SetTestBucket(string TestName, int bucket)
	{
		PlayerPrefs.SetInt(string.Format("abt:{0}", TestName), bucket);
		// Flushes PlayerPrefs right away so the assigned bucket is on disk before the next
		// automatic flush; none of the other setters here do this.
		PlayerPrefs.Save();	
	}

	// ------------------------------------------------------
	// Debug Control
	//
	public static bool SimulateiPhoneX {
		get { return GetBool( "iphoneX" ); }
		set { SetBool( "iphoneX", value ); }
	}

	// ----------------------------------------
	// CVA Collection controls
	// these are as much "serverside stats",
	// but here they easily persist to disk
	//
	public static int MainMenuSessionCount {
		// These session counters are plain stored ints that start at 0. Callers read, change and
		// write them back, and nothing in this class increments them.
		get { return GetInt( "MainMenuSessionCount" ); }
		set { SetInt( "MainMenuSessionCount", value ); }
	}
		
	public static int LastCVACollectionSession {
		get { return GetInt( "LastCVACollectionSession" ); }
		set { SetInt( "LastCVACollectionSession", value ); }
	}

	public static int LastCVACollectionMMSession {
		get { return GetInt( "LastCVACollectionMMSession" ); }
		set { SetInt( "LastCVACollectionMMSession", value ); }
	}
	
	public static string LastPurchasedBuyIn {
		get { return GetString( "LastPurchasedBuyIn" ); }
		set { PlayerPrefs.SetString( "LastPurchasedBuyIn", value ); }
	}

	public static string lastActiveOffer {
		get { return GetString("lastActiveOffer"); }
		set { PlayerPrefs.SetString( "lastActiveOffer", value ); }
	}

	public static string knownOffers {
		get { return GetString("knownOffers"); }
		set { PlayerPrefs.SetString( "knownOffers", value ); }
	}

	
	// ------------------------------------------------------------
	// Settings/Details section
	//
	public static bool isSFXEnabled {
		// The toggles in this section default to true, so each feature counts as on until it is
		// switched off; the earlier boolean flags default to false.
		get { return GetBool("isSFXEnabled", true); }
		set { SetBool("isSFXEnabled", value); }
	}
	
	public static bool isMusicEnabled {
		get { return GetBool("isMusicEnabled", true); }
		set { SetBool("isMusicEnabled", value); }
	}
	
	public static bool isLocalNotificationsEnabled {
		get { return GetBool("isLocalNotificationsEnabled", true); }
		set { SetBool("isLocalNotificationsEnabled", value); }
	}

	public static bool isPlayerChatEnabled{
		get { return GetBool("isPlayerChatEnabled", true); }
		set { SetBool("isPlayerChatEnabled", value); }
	}	

	public static bool isVibrationEnabled {
		get { return GetBool("isVibrationEnabled", true); }
		set { SetBool("isVibrationEnabled", value); }
	}

	public static bool isQualityHigh {
		get { return GetBool("isQualityHigh", true); }
		set { SetBool("isQualityHigh", value); }
	}
}
