/*
 * Wraps the PlayFab client API for a Unity game as one scene-persistent component whose public
 * members are mostly static and reach the single instance through sharedManager. Login runs in
 * stages: a custom-ID or Facebook login, a cloud-script call that loads startup catalogs, then a
 * sync coroutine that sends locally queued sessions, settings and flags. After that it applies the
 * player's inventory, currencies, statistics and title data and posts notifications. Cached player
 * state lives in PlayFabDataStore, which Update saves every frame. Most wrappers turn PlayFab's
 * two callbacks into one handler(result, error). Many of them refuse to run until the state is
 * LoggedIn.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Purchasing;

using PlayFab;
using PlayFab.ClientModels;

using Newtonsoft.Json;

using Facebook.Unity;

#endregion

/// <summary>
/// Awake must run before any static member that goes through sharedManager, such as JoinedABTests,
/// PlayerName, IsNewAccount, GetStatistic or the store and asset-bundle coroutines. Those members
/// read the instance's fields without a null check.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
  #region Statics
	
  #region Config

  /// <summary>
  /// Gates the two Log helpers only. Direct Debug.Log and LogError calls elsewhere in the class
  /// always print.
  /// </summary>
  private static bool debugMode = true;
  
  #endregion
  
  #region Globals
  
  /// <summary>
  /// Set in Awake to the last instance awoken. Static accessors use it to reach per-instance state
  /// such as titleData, accountInfo, userData, statistics and the coroutine runner.
  /// </summary>
  private static PlayFabManager sharedManager = null;
  
  /// <summary>
  /// Keyed by GetStoreCacheKey and filled only by GetStore. Nothing in the class removes entries,
  /// so a store is fetched once per process and later calls get the same PlayfabStore object.
  /// </summary>
  static Dictionary<string,PlayfabStore> storeCache = new Dictionary<string,PlayfabStore>();
  
  #endregion
  
  #region Notifications
    
  // Sent when our attempt to login to PlayFab has completed
  public const string LoginNotification = "playfabLogin";
  
  // Sent when the playfab manger changes state
  public const string StateChangedNotification = "pfm:stateChanged";
  
  /// <summary>
  /// Not posted anywhere in this class.
  /// </summary>
  public const string LeagueUpdatedNotification = "pfm:leagueUpdated";
  
  // Sent when an offer is consumed
  public const string OfferConsumedNotification = "pfm:itemdInstanceConsumed";
  
  /// <summary>
  /// Posted at the end of UpdateInventoryItems. That runs on login, on ReloadInventory, on
  /// ReloadUserData and after an offer is consumed.
  /// </summary>
  public const string InventoryUpdatedNotification = "pfm:inventoryUpdated";
  
  /// <summary>
  /// Posted by Sync only when the onSyncClient call succeeded and the server totals have been
  /// applied.
  /// </summary>
  public const string SyncCompletedNotification = "pfm:syncCompleted";
  
  /// <summary>
  /// Posted after UpdateUserTitleDisplayName succeeds and the cached display name in accountInfo
  /// has been replaced.
  /// </summary>
  public const string PlayerNameUpdatedNotification = "pfm:playerNameUpdated";
  
  #endregion
  
  #endregion
  
  #region Inspector
  
  /// <summary>
  /// Set in the Inspector. When it is empty on a Google Play build, Start logs an error and push
  /// registration is skipped.
  /// </summary>
  public string googleProjectId;
  
  #endregion
  
  #region Constants

  // the default catalog id
  private const string DefaultCatalogId = "Default";
  
  #endregion
  
  #region GCM

  /// <summary>
  /// Cleared when a new GCM token arrives and on each successful login. Update then sends the token
  /// once and sets this back to true, so every login registers the device again.
  /// </summary>
  private bool tokenSent = false;
  
  /// <summary>
  /// Holds the token from OnGCMRegistration. It stays null until GCM reports a non-empty token, and
  /// Update does nothing with push until then.
  /// </summary>
  private string gcmDeviceToken = null;
  
  #endregion
  
  #region Account Data
  
  /// <summary>
  /// The parsed title data from the login payload or from RefreshTitleData. While it is null, the
  /// static TitleData property falls back to the bundled defaults.
  /// </summary>
  TitleData titleData = null;
  
  /// <summary>
  /// Comes from the login result. PlayerName reads through it, and UpdateUserTitleDisplayName
  /// writes the new name back into it.
  /// </summary>
  UserAccountInfo accountInfo = null;
  
  /// <summary>
  /// Replaced by UpdatePlayerInfo. JoinedABTests reads the "abTests" record from it, so that
  /// property needs a completed login or ReloadUserData.
  /// </summary>
  Dictionary<string,UserDataRecord> userData = null;
  
  /// <summary>
  /// Written by HandleLogin from the login result. GetPlayerTags sends it as the player whose tags
  /// are read.
  /// </summary>
  private static string s_PlayFabId = null; 
  
  public static string PlayFabId {
    get {
      return s_PlayFabId;
    }
    set {
      s_PlayFabId = value;
    }
  }
  
  private static string s_SessionTicket = null;
  
  /// <summary>
  /// Holds the session ticket from the last successful login. Only HandleLogin sets it.
  /// </summary>
  public static string SessionTicket {
    get { return s_SessionTicket; }
    private set { s_SessionTicket = value; }
  }
  
  private static System.DateTime s_AccountCreated;
  
  public static System.DateTime AccountCreated {
    get { return s_AccountCreated; }
    private set { s_AccountCreated = value; }
  }
  
  #endregion

  #region State

  /// <summary>
  /// Drives IsLoggedIn, which is true only in LoggedIn. While a login or sync is running, every
  /// guarded wrapper reports not logged in.
  /// </summary>
  private enum State {
    Initializing = 0,
    LoggingIn = 1,
    LoggedIn = 2,
    Syncing = 3,
    Idle = 4
  }

  private PlayFabManager.State currentState = PlayFabManager.State.Initializing;

  /// <summary>
  /// Copied from LoginResult.NewlyCreated, so it is true only when the last login created the
  /// account.
  /// </summary>
  private bool isNewAccount = false;

  #endregion

  #region Logging

  static void Log(string format, params object[] args) {
    if (debugMode) { Debug.Log("PlayFabManager: " + string.Format(format, args)); }
  }
  
  static void Log(string msg) {
    if (debugMode) { Debug.Log("PlayFabManager: " + msg); }
  }

  #endregion

  #region Init

  /// <summary>
  /// Posts StateChangedNotification only when the state actually changes. HandleLogin and Login
  /// also assign currentState directly, and those changes post nothing.
  /// </summary>
  void UpdateCurrentState(PlayFabManager.State state) {
    if (state != currentState) {
      currentState = state;
      NotificationManager.PostNotification(StateChangedNotification);
    }
  }
  
  #endregion
  
  #region TitleData
  
  private static TitleData s_defaultTitleData = null;
  
  /// <summary>
  /// Loaded and parsed on first use from the "title-data" TextAsset in Resources, then kept for the
  /// life of the process. The asset must hold a flat JSON object of string values.
  /// </summary>
  private static TitleData defaultTitleData {
    get {
      if (s_defaultTitleData == null) {
        TextAsset jsonFile = Resources.Load<TextAsset>("title-data");
        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonFile.text);
        s_defaultTitleData = TitleData.Parse(dict);
      }
      return s_defaultTitleData;
    }
  }
  
  /// <summary>
  /// Returns the server title data once login or RefreshTitleData has stored it. Before that, and
  /// when no manager exists, it warns and returns the bundled defaults.
  /// </summary>
  public static TitleData TitleData {
    get {
      if ((sharedManager != null) && (sharedManager.titleData != null)) {
        return sharedManager.titleData;
      }
      Debug.LogWarning("Shared manager doesn't exist or hasn't finished loading title data, using default title data");
      return defaultTitleData;
    }
  }
  
  /// <summary>
  /// Deserializes the "abTests" user-data record on every read, so callers get a fresh dictionary
  /// each time. A player without that record gets an empty dictionary. Both sharedManager and its
  /// userData must be set first.
  /// </summary>
  public static Dictionary<string,JoinedABTests> JoinedABTests {
    get {
	  Dictionary<string,JoinedABTests> joinedABTests;
      if (sharedManager.userData.ContainsKey("abTests")) {
        var userDataRecord = sharedManager.userData["abTests"];
        string json = userDataRecord.Value;
        joinedABTests = JsonConvert.DeserializeObject<Dictionary<string,JoinedABTests>>(json);
      } else {
        joinedABTests = new Dictionary<string,JoinedABTests>();
      }
	  return joinedABTests;
    }
  }
  
  #endregion
  
  #region Player Info

  /// <summary>
  /// Needs accountInfo from a completed login, so it fails before the first login.
  /// </summary>
  public static string PlayerName {
    get { return sharedManager.accountInfo.TitleInfo.DisplayName; }
  }
  
  /// <summary>
  /// Packs the first three dot-separated parts of the bundle version into one int, 8 bits per part,
  /// with the first part highest. For "1.2.3" the loop gives ((1&lt;&lt;8 | 2)&lt;&lt;8) | 3 =
  /// 66051. The version needs at least three parts; any extra parts are ignored.
  /// </summary>
  static int clientVersion {
    get {
      // Calcuate client version code from the bundle version
      int newVersion = 0;
      string[] bundleVersion = SystemInfoManager.BundleVersion.Split('.');
      for (int i = 0; i < 3; i++) {
        int ver = Convert.ToUInt16(bundleVersion[i]);
        newVersion <<= 8;
        newVersion |= ver;
      }
      return newVersion;
    }
  }

  #endregion

  #region Title Data Accessors

  /// <summary>
  /// Locally set values waiting in settingsQueue take precedence over the server's settings. A
  /// value written with SetValue is therefore visible at once, until a successful Sync clears the
  /// queue and replaces settings with the server's copy.
  /// </summary>
  static object GetValue(string settingName) {
    object result = null;
    if (PlayFabDataStore.settingsQueue.ContainsKey(settingName)) {
      result = PlayFabDataStore.settingsQueue[settingName];
    } else if (PlayFabDataStore.settings.ContainsKey(settingName)) {
      result = PlayFabDataStore.settings[settingName];
    }
    return result;
  }
  
  /// <summary>
  /// True when the key exists in either the server settings or the pending queue. A key stored with
  /// a null value still counts.
  /// </summary>
  public static bool HasValue(string settingName) {
    return PlayFabDataStore.settings.ContainsKey(settingName) || PlayFabDataStore.settingsQueue.ContainsKey(settingName);
  }
  
  /// <summary>
  /// The setting is read as a string and then parsed as JSON. A missing key gives default(T), and a
  /// non-JSON string makes the deserializer throw.
  /// </summary>
  public static T GetObjectValue<T>(string settingName) {
    string json = GetStringValue(settingName);
    if (json == null) return default(T);
    return JsonConvert.DeserializeObject<T>(json);
  }
  
  /// <summary>
  /// A missing setting reads as 0. Convert.ToInt32 also accepts stored strings or longs, for
  /// example "12" becomes 12, and throws on text it cannot parse.
  /// </summary>
  public static int GetIntValue(string settingName) {
    object value = GetValue(settingName);
    if (value == null) return 0;
    return Convert.ToInt32(value);
  }
  
  public static bool GetBoolValue(string settingName) {
    object value = GetValue(settingName);
    if (value == null) return false;
    return Convert.ToBoolean(value);
  }
  
  /// <summary>
  /// Non-string values are turned into strings with ToString, so an int 5 comes back as "5". A
  /// missing key gives null.
  /// </summary>
  public static string GetStringValue(string settingName) {
    object value = GetValue(settingName);
    if ((value != null) && (!(value is string))) { value = value.ToString(); }
    return (string)value;
  }
  
  /// <summary>
  /// Every SetValue overload only writes to the pending queue. The server sees the value on the
  /// next login, when Sync sends the queue through onSyncClient.
  /// </summary>
  public static void SetValue(string settingName, int value) {
    PlayFabDataStore.settingsQueue[settingName] = value;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.settingsQueue);
  }
  public static void SetValue(string settingName, bool value) {
    PlayFabDataStore.settingsQueue[settingName] = value;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.settingsQueue);
  }
  
  public static void SetValue(string settingName, string value) {
    PlayFabDataStore.settingsQueue[settingName] = value;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.settingsQueue);
  }

  /// <summary>
  /// Objects are stored as their JSON text through the string overload, so GetObjectValue&lt;T&gt;
  /// reads them back.
  /// </summary>
  public static void SetValue(string settingName, object value) {
    SetValue(settingName, JsonConvert.SerializeObject(value));
  }
  
  #endregion

  #region Flags
  
  /// <summary>
  /// Pending local flags come before server flags, and a flag absent from both reads as false.
  /// </summary>
  public static bool GetFlag(string flagName) {
    if (PlayFabDataStore.userFlagQueue.ContainsKey(flagName)) {
      return PlayFabDataStore.userFlagQueue[flagName];
    } else if (PlayFabDataStore.userFlags.ContainsKey(flagName)) {
      return PlayFabDataStore.userFlags[flagName];
    } else {
      return false;
    }
  }
  
  /// <summary>
  /// Queues a flag only when the server copy is missing or false, so a flag the server already
  /// holds does not resend. Flags can only be set here, never cleared.
  /// </summary>
  public static void SetFlag(string flagName) {
    if (!PlayFabDataStore.userFlags.ContainsKey(flagName) || (PlayFabDataStore.userFlags[flagName] == false)) {
      PlayFabDataStore.userFlagQueue[flagName] = true;
      PlayFabDataStore.MarkDirty(PlayFabDataStore.userFlagQueue);
    }
  }
  
  #endregion

  #region Sessions
  
  /// <summary>
  /// Counts the server total plus sessions recorded locally since the last successful sync. For
  /// example, 10 on the server and 2 queued gives 12.
  /// </summary>
  public static int sessionCount {
    get {
      Log("sessionInfo.count: {0}; sessionQueue.Count: {1}", PlayFabDataStore.sessionInfo.count, PlayFabDataStore.sessionQueue.Count);
      return PlayFabDataStore.sessionInfo.count + PlayFabDataStore.sessionQueue.Count;
    }
  }
  
  /// <summary>
  /// Logs a SessionStart event, which is queued if not logged in, and queues the session for the
  /// next Sync.
  /// </summary>
  public static void RecordSession(DateTime date) {
    LogEvent("SessionStart");
    PlayFabDataStore.sessionQueue.Add(new Session(date));
    PlayFabDataStore.MarkDirty(PlayFabDataStore.sessionQueue);
  }
  
  /// <summary>
  /// Clears the local queue because the server's count now includes the sessions just sent. The
  /// experience fields of sessionInfo are left as they are.
  /// </summary>
  void UpdateSessions(Sessions sessions) {
    PlayFabDataStore.sessionQueue.Clear();
    PlayFabDataStore.sessionInfo.count = sessions.count;
    PlayFabDataStore.sessionInfo.firstSession = sessions.firstSession;
    PlayFabDataStore.sessionInfo.lastSession = sessions.lastSession;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.sessionInfo);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.sessionQueue);
  }

  #endregion

  #region Player Experience
  
  /// <summary>
  /// Updates the local copy first, then sends both values as player statistics. The statistics
  /// update is dropped with an error log when not logged in.
  /// </summary>
  public static void UpdateExperience(int level, int points) {
    PlayFabDataStore.sessionInfo.experienceLevel = level;
    PlayFabDataStore.sessionInfo.experiencePoints = points;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.sessionInfo);
    UpdatePlayerExperience();
  }

  public static int ExperienceLevel {
    get { return PlayFabDataStore.sessionInfo.experienceLevel; }
  }
  
  public static int ExperiencePoints {
    get { return PlayFabDataStore.sessionInfo.experiencePoints; }
  }

  #endregion
  
  #region Player Settings

  /// <summary>
  /// Replaces the local settings wholesale with the server's. It also drops pending values, which
  /// were just sent by Sync.
  /// </summary>
  static void UpdateSettings(Dictionary<string,object> settings) {
    PlayFabDataStore.settings.Clear();
    PlayFabDataStore.settingsQueue.Clear();
    foreach (string key in settings.Keys) {
      PlayFabDataStore.settings[key] = settings[key];
    }
    PlayFabDataStore.MarkDirty(PlayFabDataStore.settings);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.settingsQueue);
  }

  #endregion

  #region Flags
  
  /// <summary>
  /// The server sends only the names of set flags, so each one becomes true. Flags absent from the
  /// list read as false afterwards.
  /// </summary>
  static void UpdateFlags(string[] flags) {
    PlayFabDataStore.userFlags.Clear();
    PlayFabDataStore.userFlagQueue.Clear();
    for (int i = 0; i < flags.Length; i++) {
      PlayFabDataStore.userFlags[flags[i]] = true;
    }
    PlayFabDataStore.MarkDirty(PlayFabDataStore.userFlags);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.userFlagQueue);
  }
  
  #endregion

  #region Player Tags
  
  /// <summary>
  /// Fire-and-forget fetch called after login. On success it replaces PlayFabDataStore.PlayerTags,
  /// and on failure the old tags stay.
  /// </summary>
  static void GetPlayerTags() {
    GetPlayerTags((result, error) => {
      if (error != null) {
        Debug.LogError(error.ErrorMessage);
      } else {
        PlayFabDataStore.PlayerTags = result.Tags.ToArray();
      }
    });
  }
  
  /// <summary>
  /// A name containing a dot must match a tag exactly. A name without one matches any tag that ends
  /// with it, so "vip" matches "title.vip".
  /// </summary>
  public static bool HasPlayerTag(string tagName) {
    bool result = false;
    string[] tags = PlayFabDataStore.PlayerTags;
    bool isFullName = tagName.Contains(".");
    for (int i = 0; i < tags.Length; i++) {
      bool compareResult = false;
      if (isFullName) {
        compareResult = (tags[i] == tagName);
      } else {
        compareResult = tags[i].EndsWith(tagName);
      }
      if (compareResult) {
        result = true;
        break;
      }
    }
    return result;
  }

  #endregion

  #region Inventory

  /// <summary>
  /// Rebuilds both derived lists from the full inventory. Items of class "SpecialOffer" become
  /// offers, and every other item adds its ItemId to PurchasedItems, repeating the id once per
  /// instance. A null inventory leaves both lists empty.
  /// </summary>
  static void UpdateInventoryItems(ItemInstance[] inventory) {
    PlayFabDataStore.PurchasedItems.Clear();
    PlayFabDataStore.offers.Clear();
    PlayFabDataStore.inventory = inventory;
    PlayFabDataStore.MarkDirty(PlayFabDataStore.inventory);
    if (inventory != null) {
      for (int i = 0; i < inventory.Length; i++) {
        ItemInstance item = inventory[i];
        if (item.ItemClass == "SpecialOffer") {
          PlayFabDataStore.offers.Add(item);
        } else {
          PlayFabDataStore.PurchasedItems.Add(item.ItemId);
        }
      }
    }
    PlayFabDataStore.MarkDirty(PlayFabDataStore.PurchasedItems);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.offers);
    NotificationManager.PostNotification(InventoryUpdatedNotification);
  }
  
  #endregion
  
  #region Analytics
  
  /// <summary>
  /// Errors are logged except NotAuthenticated, which the private overload reports after queuing
  /// the event for the next login.
  /// </summary>
  public static void LogEvent(string eventName, Dictionary<string,object> args = null) {
    LogEvent(eventName, args, (result, error) => {
      if ((error != null) && (error.Error != PlayFabErrorCode.NotAuthenticated)) {
        Debug.LogErrorFormat("LogEvent: {0} => {1}", eventName, error.ErrorMessage);
      }
    });
  }
  
  #endregion
  
  #region Utilties
  
  /// <summary>
  /// Pairs arguments as key, value: Parameters("a", 1, "b", 2) gives {a:1, b:2}. An odd count logs
  /// an error and returns an empty dictionary. A non-string key throws on the cast, and a repeated
  /// key throws on Add.
  /// </summary>
  public static Dictionary<string,object> Parameters(params object[] args) {
    Dictionary<string,object> result = new Dictionary<string,object>();
    if (args != null) {
      if (args.Length % 2 != 0) {
        Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments: " + args.Length);
      } else {
        for (int i = 0; i < args.Length - 1; i+= 2) {
          result.Add((string)args[i], args[i + 1]);
        }
      }
    }
    return result;
  }
  
  /// <summary>
  /// Unlike Parameters, a null argument array gives null here rather than an empty dictionary. An
  /// odd count still gives an empty one.
  /// </summary>
  static Dictionary<string,string> StringParameters(params string[] args) {
    Dictionary<string,string> result = null;
    if (args != null) {
      result = new Dictionary<string, string>();
      if (args.Length % 2 != 0) {
        Debug.LogError("Error: StringParameters requires an even number of arguments!");
      } else {
        for (int i = 0; i < args.Length - 1; i+= 2) {
          result.Add(args[i], args[i + 1]);
        }
      }
    }
    return result;
  }
  
  #endregion

  #region Properties

  /// <summary>
  /// False while logging in or syncing, so guarded calls made during those stages short-circuit or
  /// queue.
  /// </summary>
  public static bool IsLoggedIn {
    get { return (sharedManager != null) && (sharedManager.currentState == State.LoggedIn); }
  }

  /// <summary>
  /// Needs sharedManager.
  /// </summary>
  public static bool IsNewAccount {
    get { return sharedManager.isNewAccount; }
  }
  
  /// <summary>
  /// Needs both a completed login and network reachability as reported by SystemInfoManager.
  /// </summary>
  public static bool IsSafeToMakeRequest {
    get {
      bool isSafe = false;
      if (IsLoggedIn && SystemInfoManager.IsReachable) {
        isSafe = true;
      }
      return isSafe;
    }
  }
  
  #endregion
  
  #region Listeners

  /// <summary>
  /// Invoked once at the end of the first successful login and then set to null. Subscribers added
  /// later run on the next successful login.
  /// </summary>
  public static event Action onLogin;

  #endregion
  
  #region Reset

  /// <summary>
  /// Local purchase lists are cleared only when the onResetUser script succeeds. The completion
  /// handler runs in every case, including the not-logged-in shortcut, which arrives as a script
  /// error.
  /// </summary>
  public static void Reset(Action completionHandler) {
    ExecuteCloudScript("onResetUser", null, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("onResetUser error: {0}, {1}", error.ErrorMessage, JsonConvert.SerializeObject(error));
      } else if (result.Error == null) {
        Log(result.Logs.ToString());
        PlayFabDataStore.PendingPurchasedItems.Clear();
        PlayFabDataStore.PurchasedItems.Clear();
        PlayFabDataStore.MarkDirty(PlayFabDataStore.PendingPurchasedItems);
        PlayFabDataStore.MarkDirty(PlayFabDataStore.PurchasedItems);
      } else {
        Debug.LogError(result.Error.Message);
      }
      completionHandler();
    });
  }
  
  #endregion

  #region Debug

  public static void SendTestNotification() {
    Log("SendTestNotification");
    ExecuteCloudScript("onSendTestNotification", Parameters(), (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("onSendTestNotification error: {0}, {1}", error.ErrorMessage, JsonConvert.SerializeObject(error));
      } else if (result.Error != null) {
        Debug.LogError("Failed to send test notification");
      } else {
        Log("Test notification succeeded");
      }
    });
  }

  #endregion
  
  #region Purchase Validation
  
  /// <summary>
  /// The receipt sits in receiptQueue while validation is in flight and is removed after the
  /// handler runs. The platform and store decide which validator is used. On a success from a store
  /// validator or the editor script, the inventory is reloaded in the background. When no branch
  /// matches, the receipt stays queued and the handler is not called.
  /// </summary>
  public static void ValidateReceipt(Product product, Action<PlayFabError> handler) {
    StoreReceipt receipt = new StoreReceipt(product);
    PlayFabDataStore.receiptQueue.Add(receipt);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.receiptQueue);
    // On iOS, ReloadInventory is started before the handler runs. It completes asynchronously, so
    // the handler may still see the old inventory.
    if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.IPhonePlayer)) {
      ValidateReceiptIOS(receipt, (error) => {
        Log("Purchase validation returned");
        if (error != null) {
          Debug.LogError("ERROR: " + error.Error + ": " + error.ErrorMessage);
        } else {
          Log("Purchase validation successful!");
          ReloadInventory(null);
        }
        handler(error);
        PlayFabDataStore.receiptQueue.Remove(receipt);
        PlayFabDataStore.MarkDirty(PlayFabDataStore.receiptQueue);
      });
    } else if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android)) {
      // The Amazon validator returns a result object as well, which is logged alongside the error
      // when both are present.
      if (SystemInfoManager.IsAmazonStore) {
        ValidateReceiptAmazon(receipt, (result, error) => {
          Log("Purchase validation returned");
          if (error != null) {
            Debug.LogError("ERROR: " + error.Error + ": " + JsonConvert.SerializeObject(error));
            if (result != null) {
              Debug.LogError("ERROR: " + error.Error + ": " + JsonConvert.SerializeObject(result));
            }
            handler(error);
          } else {
            Log("Purchase validation successful!");
            handler(error);
            ReloadInventory(null);
          }
          PlayFabDataStore.receiptQueue.Remove(receipt);
          PlayFabDataStore.MarkDirty(PlayFabDataStore.receiptQueue);
        });
      } else if (SystemInfoManager.IsGooglePlay) {
        ValidateReceiptGoogle(receipt, (error) => {
          Log("Purchase validation returned");
          if (error != null) {
            Debug.LogErrorFormat("ERROR: {0}", JsonConvert.SerializeObject(error));
            handler(error);
          } else {
            Log("Purchase validation successful!");
            handler(error);
            ReloadInventory(null);
          }
          PlayFabDataStore.receiptQueue.Remove(receipt);
          PlayFabDataStore.MarkDirty(PlayFabDataStore.receiptQueue);
        });
      }
    } else if (SystemInfoManager.IsRuntimeEditor) {
      // In the editor the purchase goes through the onEditorTestPurchase cloud script with the
      // product id instead of a store receipt.
      var request = new ExecuteCloudScriptRequest {
        FunctionName = "onEditorTestPurchase",
        FunctionParameter = new Dictionary<string, object>() {{ "itemId", product.definition.id }},
        GeneratePlayStreamEvent = true
      };
      ExecuteCloudScript(request, (result, error) => {
        if (error == null) {
          ReloadInventory(null);
        } else {
          Debug.LogErrorFormat("ERROR: {0}", JsonConvert.SerializeObject(error));
        }
        handler(error);
        PlayFabDataStore.receiptQueue.Remove(receipt);
        PlayFabDataStore.MarkDirty(PlayFabDataStore.receiptQueue);
      });
    }
  }
  
  #endregion

  #region Player Experience
  
  /// <summary>
  /// Sends the two values from sessionInfo as statistics. The result is only logged.
  /// </summary>
  static void UpdatePlayerExperience() {
    List<StatisticUpdate> statsUpdate = new List<StatisticUpdate>()
      {
        new StatisticUpdate(){ StatisticName="experiencePoints", Value=PlayFabDataStore.sessionInfo.experiencePoints },
        new StatisticUpdate(){ StatisticName="experienceLevel", Value=PlayFabDataStore.sessionInfo.experienceLevel },
      };
    UpdateUserStatistics(statsUpdate, (result, error) => {
      if (error != null) {
        Debug.LogError("Error: " + error.ErrorMessage);
      } else {
        Log("Successfully updated experience");
      }
    });
  }
  
  #endregion

  #region Statistics
  
  Dictionary<string,StatisticValue> statistics = new Dictionary<string,StatisticValue>();

  /// <summary>
  /// Replaces the whole cache so statistics the server no longer returns disappear. A repeated name
  /// keeps the last value.
  /// </summary>
  void UpdateStatistics(List<StatisticValue> newStatistics) {
    statistics.Clear();
    for (int i = 0; i < newStatistics.Count; i++) {
      StatisticValue currValue = newStatistics[i];
      statistics[currValue.StatisticName] = currValue;
    }
  }

  /// <summary>
  /// Unknown statistics read as 0. Needs sharedManager.
  /// </summary>
  public static int GetStatistic(string key) {
    StatisticValue value = null;
    if (sharedManager.statistics.TryGetValue(key, out value)) {
      return value.Value;
    }
    return 0;
  }
  
  #endregion

  #region Currency
  
  /// <summary>
  /// Returns 0 for a currency the cache does not know yet.
  /// </summary>
  public static int GetCurrencyBalance(string currency) {
    int result = 0;
    if (PlayFabDataStore.currencies.ContainsKey(currency)) {
      PlayFabDataStore.currencies.TryGetValue(currency, out result);
    }
    return result;
  }
  
  /// <summary>
  /// Merges into the cache instead of replacing it, so currencies missing from this payload keep
  /// their old balance. A notification is posted for each currency present, and a null payload
  /// changes nothing.
  /// </summary>
  static void UpdateCurrencies(Dictionary<string,int> virtualCurrencies) {
    if (virtualCurrencies != null) {
      var keys = virtualCurrencies.Keys;
      foreach (string key in keys) {
        PlayFabDataStore.currencies[key] = virtualCurrencies[key];
        CurrencyUpdatedNotification.Post(key);
      }
      PlayFabDataStore.MarkDirty(PlayFabDataStore.currencies);
    }
  }
  
  /// <summary>
  /// The handler always receives true, even when the request failed. Callers use it only as a
  /// completion signal.
  /// </summary>
  public static void SyncCurrency(Action<bool> handler = null) {
    GetUserVirtualCurrencies((result, error) => {
      if (error != null) {
        Debug.LogError("ERROR: " + error.ErrorMessage);
      } else {
        UpdateCurrencies(result.InfoResultPayload.UserVirtualCurrency);
      }
      if (handler != null) { handler(true); }
    });
  }
  
  #endregion

  #region Catalog Items
  
  /// <summary>
  /// Searches only a Default catalog already cached, filled by LoadStartupData or GetCatalog. It
  /// returns null when that catalog has not been loaded yet.
  /// </summary>
  public static CatalogItem GetItemFromDefaultCatalog(string itemId) {
    if (PlayFabDataStore.catalogs.ContainsKey(DefaultCatalogId)) {
      List<CatalogItem> items = PlayFabDataStore.catalogs[DefaultCatalogId].Catalog;
      for (int i = 0; i < items.Count; i++) {
        CatalogItem item = items[i];
        if (item.ItemId == itemId) {
          return item;
        }
      }
    }
    
    return null;
  }

  /// <summary>
  /// Stops at the first item whose id matches. If that item has no "RM" price the handler gets
  /// null, even if a later item shares the id.
  /// </summary>
  public static void GetRealMoneyCatalogItem(string itemId, Action<CatalogItem> handler) {
    if (itemId == null) {
      handler(null);
    } else {
      GetCatalog(null, (items) => {
        CatalogItem item = null;
        // items is null when the catalog request failed; the handler then gets null. In
        // GetRealMoneyCatalogItems it gets an empty array.
        for (int i = 0; items != null && i < items.Length; i++) {
          CatalogItem curr = items[i];
          if (curr.ItemId == itemId) {
            if (curr.VirtualCurrencyPrices.ContainsKey("RM")) {
              item = curr;
            }
            break;
          }
        }
        handler(item);
      });
    }
  }

  /// <summary>
  /// Keeps the Default catalog items that carry an "RM" price. The handler never receives null.
  /// </summary>
  public static void GetRealMoneyCatalogItems(Action<CatalogItem[]> handler) {
    GetCatalog(null, (items) => {
      List<CatalogItem> matchedItems = new List<CatalogItem>();
      for (int i = 0; items != null && i < items.Length; i++) {
        CatalogItem curr = items[i];
        if (curr.VirtualCurrencyPrices.ContainsKey("RM")) {
          matchedItems.Add(curr);
        }
      }
      handler(matchedItems.ToArray());
    });
  }
  
  /// <summary>
  /// Relies on GetRealMoneyCatalogItems always passing an array, possibly empty.
  /// </summary>
  public static void GetRealMoneyCatalogItemIds(Action<string[]> handler) {
    GetRealMoneyCatalogItems((items) => {
      List<string> ids = new List<string>();
      for (int i = 0; i < items.Length; i++) {
        ids.Add(items[i].ItemId);
      }
      handler(ids.ToArray());
    });
  }
  
  #endregion

  #region Purchases
  
  /// <summary>
  /// The id list is checked first. The inventory lookup also covers items added by
  /// AddInventoryItems but not yet listed in PurchasedItems.
  /// </summary>
  public static bool IsPurchased(string id) {
    bool result = PlayFabDataStore.PurchasedItems.Contains(id);
    if (!result) {
      var item = PlayFabDataStore.InventoryItemForId(id);
      result = (item != null);
    }
    return result;
  }
    
  public static List<string> PurchasedItems {
    get { return PlayFabDataStore.PurchasedItems; }
  }
  
  public static void PurchaseItem(string id, string storeId, VirtualCurrencyPrice price, Action<ItemInstance[],PlayFabError> handler) {
    PurchaseItem(id, null, storeId, price, handler);
  }
  
  /// <summary>
  /// Buys one item with virtual currency. On success the returned instances go into the cached
  /// inventory and into PurchasedItems. Balances are then resynced before the handler runs, so it
  /// sees the price deducted.
  /// </summary>
  public static void PurchaseItem(string id, string catalogId, string storeId, VirtualCurrencyPrice price, Action<ItemInstance[],PlayFabError> handler) {
    PurchaseItem(id, catalogId, storeId, price.amount, price.currency, (result, error) => {
	  if (error != null) {
        Debug.LogError(id + ": " + error.ErrorMessage);
        handler(null, error);
      } else {
        Log("purchased: " + id);
        PlayFabDataStore.AddInventoryItems(result.Items);
        if (result.Items.Count > 0) {
          foreach (ItemInstance instance in result.Items) {
            PlayFabDataStore.PurchasedItems.Add(instance.ItemId);
          }
          PlayFabDataStore.MarkDirty(PlayFabDataStore.PurchasedItems);
        }
        SyncCurrency((success) => {
          handler(result.Items.ToArray(), null);
        });
      }
    });
  }
  
  /// <summary>
  /// A quantity other than 1 uses the three-step StartPurchase, PayForPurchase and ConfirmPurchase
  /// order. The order id from the first step ties the later two together, and any failing step ends
  /// the chain with its error. This path updates only currencies locally, not the inventory lists.
  /// </summary>
  public static void PurchaseItem(int quantity, string catalogId, string itemId, string storeId, VirtualCurrencyPrice price, Action<ItemInstance[],PlayFabError> handler) {
    if (quantity == 1) {
      PurchaseItem(itemId, catalogId, storeId, price, handler);
    } else {
      StartPurchase(quantity, catalogId, itemId, storeId, price, (startPurchaseResult, startPurchaseError) => {
        if (startPurchaseError != null) {
          Debug.LogError("ERROR: " + startPurchaseError.ErrorMessage);
          handler(null, startPurchaseError);
        } else {
          string orderId = startPurchaseResult.OrderId;
          PayForPurchase(price, startPurchaseResult, (payForPurchaseResult, payForPurchaseError) => {
            if (payForPurchaseError != null) {
              Debug.LogError("ERROR: " + payForPurchaseError.ErrorMessage);
              handler(null, payForPurchaseError);
            } else {
              ConfirmPurchase(orderId, (confirmPurchaseResult, confirmPurchaseError) => {
                if (confirmPurchaseError != null) {
                  Debug.LogError("ERROR: " + confirmPurchaseError.ErrorMessage);
                  handler(null, confirmPurchaseError);
                } else {
                  Log("Purchase success!");
                  SyncCurrency((success) => {
                    handler(confirmPurchaseResult.Items.ToArray(), null);
                  });
                }
              });
            }
          });
        }
      });
    }
  }
  
  /// <summary>
  /// A script-level failure calls the handler with both arguments null, unlike a transport failure,
  /// which passes the error.
  /// </summary>
  public static void CancelBuyins(Action<ItemInstance[],PlayFabError> handler) {
    var parameters = Parameters();
    ExecuteCloudScript("cancelBuyins", parameters, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("cancelBuyins failed: {0}, {1}", error.ErrorMessage, JsonConvert.SerializeObject(error));
        handler(null, error);
      } else if (result.Error != null) {
        Debug.LogErrorFormat("cancelBuyins failed: {0}, {1}", result.Error.Message, JsonConvert.SerializeObject(result.Logs));
        handler(null, null);
      } else {
        CancelBuyinsResult cancelBuyinsResult = JsonConvert.DeserializeObject<CancelBuyinsResult>(result.FunctionResult.ToString());
        handler(cancelBuyinsResult.cancelledBuyins, null);
      }
    });
  }
  
  #endregion
  
  #region Offers
  
  /// <summary>
  /// Linear search of the offer catalog that LoadOfferCatalog fills after login. It returns null
  /// before that has finished.
  /// </summary>
  public static CatalogItem CatalogItemForOffer(ItemInstance offer) {
    for (int i = 0; i < PlayFabDataStore.offersCatalog.Count; i++) {
      CatalogItem item = PlayFabDataStore.offersCatalog[i];
      if (item.ItemId == offer.ItemId) {
        return item;
      }
    }
    return null;
  }
  
  /// <summary>
  /// Starts from the catalog item's JSON custom data. When that names no purchaseItem, or names
  /// "OfferStairStep", the item instance's own "purchaseItem" value replaces it. If the instance
  /// lacks it, TryGetValue leaves the field null and an error is logged. The result is null when
  /// the offer or its catalog item is missing.
  /// </summary>
  public static OfferCustomData GetOfferCustomData(ItemInstance offer) {
    OfferCustomData offerCustomData = null;
    if (offer != null) {
      CatalogItem catalogItem = CatalogItemForOffer(offer);
      if (catalogItem != null) {
        offerCustomData = JsonConvert.DeserializeObject<OfferCustomData>(catalogItem.CustomData);
        if (offer.CustomData != null) {
          if (string.IsNullOrEmpty(offerCustomData.purchaseItem) || (offerCustomData.purchaseItem == "OfferStairStep")) {
            offer.CustomData.TryGetValue("purchaseItem", out offerCustomData.purchaseItem);
            if (string.IsNullOrEmpty(offerCustomData.purchaseItem)) {
              Debug.LogErrorFormat("Failed to get purchase item from custom data: {0}", offer.CustomData.ToJson());
            }
          }
        }
      } else {
        Debug.LogErrorFormat("Can not find catalog item for offer {0}", offer.ItemId);
      }
    } else {
      Debug.LogError("Can not find item for null offer");
    }
    return offerCustomData;
  }
  
  public static List<ItemInstance> Offers {
    get { return PlayFabDataStore.offers; }
  }
  
  /// <summary>
  /// On success, the script's returned inventory and currencies replace the cached ones. Offers and
  /// PurchasedItems are rebuilt from them before OfferConsumedNotification is posted with the offer
  /// as its object. Failures are only logged.
  /// </summary>
  public static void ConsumeOffer(ItemInstance offer) {
    Debug.Log("ConsumeOffer: " + offer.ItemInstanceId);
    var parameters =
          Parameters(
            "ItemInstanceId", offer.ItemInstanceId
          );
    ExecuteCloudScript("onConsumeOffer", parameters, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("ConsumeOffer failed: {0}, {1}", error.ErrorMessage, JsonConvert.SerializeObject(error));
      } else if (result.Error != null) {
        Debug.LogErrorFormat("ConsumeOffer failed: {0}, {1}", result.Error.Message, JsonConvert.SerializeObject(result.Logs));
      } else {
        Log("ConsumeOffer: " + JsonConvert.SerializeObject(result.Logs));
        Log("ConsumeOffer: " + result.FunctionResult.ToString());
        OnConsumeOfferResult consumeOfferResult = JsonConvert.DeserializeObject<OnConsumeOfferResult>(result.FunctionResult.ToString());
        UpdateInventoryItems(consumeOfferResult.Inventory);
        UpdateCurrencies(consumeOfferResult.VirtualCurrency);
        NotificationManager.PostNotification(null, OfferConsumedNotification, offer);
      }
    });
  }
  
  /// <summary>
  /// Consumes one use on the server. The offer leaves the local list only once its remaining uses
  /// reach 0, so a multi-use offer stays visible.
  /// </summary>
  public static void DismissOffer(ItemInstance offer) {
    ConsumeInventoryItem(1, offer.ItemInstanceId, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("DismissOffer {0} failed: {1}", offer.ItemId, error.ErrorMessage);
      } else if (result.RemainingUses == 0) {
        PlayFabDataStore.offers.Remove(offer);
        PlayFabDataStore.MarkDirty(PlayFabDataStore.offers);
      }
    });
  }
  
  /// <summary>
  /// Removes the offer locally at once and then consumes all its remaining uses. When RemainingUses
  /// is null it sends a count of 0.
  /// </summary>
  public static void RemoveOffer(ItemInstance offer, Action<ConsumeItemResult,PlayFabError> handler = null) {
    PlayFabDataStore.offers.Remove(offer);
    PlayFabDataStore.MarkDirty(PlayFabDataStore.offers);
    int consumeCount = (offer.RemainingUses != null) ? offer.RemainingUses.Value : 0;
    ConsumeInventoryItem(consumeCount, offer.ItemInstanceId, handler);
  }
  
  #endregion

  #region Unity Life Cycle

  /// <summary>
  /// On first run the default title id is stored in local settings, so later launches reuse
  /// whatever lastPlayFabTitleId holds. The object survives scene loads, and this instance becomes
  /// the one every static member uses.
  /// </summary>
  void Awake() {
    if (LocalUserSettings.lastPlayFabTitleId == null) {
      LocalUserSettings.lastPlayFabTitleId = DefaultTitleId;
    }
    PlayFabSettings.TitleId = LocalUserSettings.lastPlayFabTitleId;
    DontDestroyOnLoad(gameObject);
    sharedManager = this;
  }
  
  void DumpPurchases() {
    StringBuilder buffer = new StringBuilder();
    buffer.AppendLine("Purchases:");
    if (PurchasedItems.Count == 0) {
      buffer.AppendLine("\tNone");
    } else {
      foreach (string item in PurchasedItems) {
        buffer.AppendFormat("\t{0}\n", item);
      }
    }
    Debug.LogWarning(buffer.ToString());
  }
  
  #endregion
  
  #region Login Flow
  
  /// <summary>
  /// True once the player has used Facebook login or a custom login id has been saved in
  /// PlayerPrefs.
  /// </summary>
  public static bool CanAutoLogin {
    get {
      return HasLoggedInWithFacebook || HasLoginIdentifier;
    }
  }
  
  private static string DefaultTitleId {
    get { return "YOUR_PLAYFAB_TITLE_ID"; }
  }
  
  /// <summary>
  /// When already logged in, the handler is called directly with success and no new login is made.
  /// </summary>
  public static void SigninWithFacebook(Action<PlayFabSigninResult> handler = null) {
    Log("SigninWithFacebook");
    if (!IsLoggedIn) {
      LoginWithFacebookID(PlayFabSettings.TitleId, (result, error) => {
        sharedManager.HandleLogin(result, error, handler);
      });
    } else {
      handler(PlayFabSigninResult.ResultWithSuccess());
    }
  }
  
  /// <summary>
  /// When already logged in, the inventory is reloaded and then success is reported even if the
  /// reload failed.
  /// </summary>
  public static void Signin(Action<PlayFabSigninResult> handler = null) {
    if (!IsLoggedIn) {
      sharedManager._Signin(handler);
    } else {
      ReloadInventory((reloadError) => {
        if (handler != null) { handler(PlayFabSigninResult.ResultWithSuccess()); }
      });
    }
  }
  
  public static void ConnectToFacebook(Action<PlayFabSigninResult> handler = null) {
    sharedManager._ConnectToFacebook(handler);
  }
  
  /// <summary>
  /// Links the current account to the Facebook token. If that Facebook account already belongs to
  /// another player, it logs in as that player instead, replacing the current session. Other link
  /// errors are only logged and the handler is not called.
  /// </summary>
  public void _ConnectToFacebook(Action<PlayFabSigninResult> handler = null) {
    LinkFacebookAccount((result, error) => {
      HasLoggedInWithFacebook = (error == null);
      if (error != null) {
        if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed) {
          LoginWithFacebookID(PlayFabSettings.TitleId, (loginResult, loginError) => {
            HandleLogin(loginResult, loginError, handler);
          });
        } else {
          Debug.LogError("LinkFacebookAccount: " + error.ErrorMessage);
        }
      } else {
        Log("LinkFacebookAccount: success!");
        HasLoggedInWithFacebook = true;
        handler(PlayFabSigninResult.ResultWithSuccess());
      }
    });
  }
  
  public static void ClearFacebookLogin() {
    HasLoggedInWithFacebook = false;
  }
  
  void _Signin(Action<PlayFabSigninResult> handler = null) {
    Log("_Signin");
    StartCoroutine(Login(handler));
  }
  
  /// <summary>
  /// Kept in PlayerPrefs as 1 or 0 and saved at once. HandleLogin sets it from whether the
  /// logged-in account has a Facebook id.
  /// </summary>
  public static bool HasLoggedInWithFacebook {
    get {
      if (PlayerPrefs.HasKey("pfm:loggedInWithFacebook")) {
        return Convert.ToBoolean(PlayerPrefs.GetInt("pfm:loggedInWithFacebook"));
      }
      return false;
    }
    set {
      PlayerPrefs.SetInt("pfm:loggedInWithFacebook", value ? 1 : 0);
      PlayerPrefs.Save();
    }
  }
  
  #endregion login flow
  
  #region GCM

  /// <summary>
  /// Registers for push only on a Google Play runtime. The two callbacks lead to GetToken and then
  /// to OnGCMRegistration, which stores the token for Update to send.
  /// </summary>
  void Start() {
    if (SystemInfoManager.IsRunTimeGooglePlay) {
      if (!string.IsNullOrEmpty(googleProjectId)) {
        PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGCMReady;
        PlayFabGoogleCloudMessaging._RegistrationCallback += OnGCMRegistration;
        PlayFabAndroidPlugin.Init(googleProjectId);
      } else {
        Debug.LogError("Cannot register for notifications. Missing googleProjectId.");
      }
    }
  }
  
  void OnGCMReady(bool status) {
    Debug.Log("OnGCMReady: " + status);
    if (status) {
      PlayFabGoogleCloudMessaging.GetToken();
    }
  }

  /// <summary>
  /// A new token clears tokenSent, so Update registers it with PlayFab on the next frame once
  /// logged in.
  /// </summary>
  void OnGCMRegistration(string token, string error) {
    Debug.Log("OnGCMRegistration: " + token);
    if (!string.IsNullOrEmpty(token)) {
      Debug.Log("GCM Init Success");
      gcmDeviceToken = token;
      tokenSent = false;
    } else {
      Debug.Log("Push Token was null or empty: ");
    }
  }

  #endregion

  #region Update loop

  /// <summary>
  /// Saves PlayerPrefs only when PlayFabDataStore.Save returns true. After that, and only while
  /// logged in, it sends a pending GCM token once. tokenSent is set right after the request is
  /// started, so a failed registration is not retried until a new token or a new login.
  /// </summary>
  void Update () {
    if (PlayFabDataStore.Save()) {
      PlayerPrefs.Save();
    }
    
    if (!IsLoggedIn) { return; }
      
    if (!tokenSent && (gcmDeviceToken != null)) {
      AndroidDevicePushNotificationRegistrationRequest request =
        new AndroidDevicePushNotificationRegistrationRequest();
      request.DeviceToken = gcmDeviceToken;
      PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
        (result) => {
          Debug.Log("AndroidDevicePushNotificationRegistration: Success!");
        },
        (registrationError) => {
          Debug.LogError("AndroidDevicePushNotificationRegistration: " + registrationError.ErrorMessage);
        });
      tokenSent = true;
    }
  }
  
  void LateUpdate() {
    
  }
  
  #endregion
  
  #region Helpers
  
  /// <summary>
  /// Writes each byte as two lowercase hex digits, so {0xAB, 0x01} gives "ab01".
  /// </summary>
  static string ByteArrayToString(byte[] ba) {
    StringBuilder hex = new StringBuilder(ba.Length * 2);
    foreach (byte b in ba) {
      hex.AppendFormat("{0:x2}", b);
    }
    return hex.ToString();
  }
  
  #endregion
  
  #region Coroutines
  
  /// <summary>
  /// Holds the running Sync so HandleLogin can stop it when another login result arrives. Sync
  /// clears it once the server answers.
  /// </summary>
  Coroutine syncCoroutine = null;
  
  /// <summary>
  /// Sends the sessions, settings and flags queued on this device by cloud script; the server's
  /// totals then replace the local ones. The state reads Syncing until the answer comes. A failed
  /// sync keeps the queues for the next login, and the handler runs either way.
  /// </summary>
  private IEnumerator Sync(Action handler) {
    var done = false;
    ExecuteCloudScriptResult syncResult = null;
    var parameters = Parameters("sessions", PlayFabDataStore.sessionQueue, "settings", PlayFabDataStore.settingsQueue, "flags", PlayFabDataStore.userFlagQueue);
    ExecuteCloudScript("onSyncClient", parameters, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("onSyncClient error: {0}", error.ErrorMessage);
      } else if (result.Error != null) {
        Debug.LogErrorFormat("onSyncClient error: {0}", result.Error.Message);
      } else {
        syncResult = result;
      }
      done = true;
    });
    // The state becomes Syncing only after the request has been sent. The request still passes the
    // IsLoggedIn check in ExecuteCloudScript, while later guarded calls short-circuit until the
    // state returns to LoggedIn.
    UpdateCurrentState(State.Syncing);
    while (!done) { yield return null; }
    syncCoroutine = null;
    if (syncResult != null) {
      OnSyncClientResult onSyncClientResult = JsonConvert.DeserializeObject<OnSyncClientResult>(syncResult.FunctionResult.ToString());
      UpdateSessions(onSyncClientResult.sessions);
      UpdateSettings(onSyncClientResult.settings);
      UpdateFlags(onSyncClientResult.flags);
      NotificationManager.PostNotification(SyncCompletedNotification);
    }
    handler();
  }
  
  #endregion
  
  #region Responses
  
  /// <summary>
  /// Any sync still running from an earlier login is stopped first. A failed login returns the
  /// state to Initializing. Ban errors are not logged as errors, but every outcome is reported to
  /// analytics.
  /// </summary>
  private void HandleLogin(LoginResult loginResult, PlayFabError loginError, Action<PlayFabSigninResult> handler) {
    if (syncCoroutine != null) {
      StopCoroutine(syncCoroutine);
      syncCoroutine = null;
    }
    if (loginError != null) {
      UpdateCurrentState(State.Initializing);
      if (loginError.Error != PlayFabErrorCode.AccountBanned) {
        Debug.LogError("Error logging in player: " + loginError.ErrorMessage);
      }
      AnalyticsManager.Health_PF_Login_Attempt(loginError.Error.ToString());
      if (handler != null) { handler(PlayFabSigninResult.ResultWithError(loginError)); }
    } else {
      tokenSent = false;
      AnalyticsManager.Health_PF_Login_Attempt("Success");
      HasLoggedInWithFacebook = (loginResult.InfoResultPayload.AccountInfo.FacebookInfo != null) &&
        (loginResult.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId != null);
      PlayFabId = loginResult.PlayFabId;
      Log("PlayFabID: " + PlayFabId);
      // Set directly, without a notification, before the startup calls. ExecuteCloudScript and the
      // other guarded wrappers refuse to run unless IsLoggedIn.
      currentState = State.LoggedIn;
      accountInfo = loginResult.InfoResultPayload.AccountInfo;
      isNewAccount = loginResult.NewlyCreated;
      SessionTicket = loginResult.SessionTicket;
      AccountCreated = loginResult.InfoResultPayload.AccountInfo.Created;
      if (loginResult.NewlyCreated) {
        Log("(new account)");
      } else {
        Log("(existing account)");
      }
      
      // Asks the loadStartupData script for four catalogs, which LoadStartupData stores in
      // PlayFabDataStore.catalogs. Later GetCatalog calls for those versions are then answered
      // from the cache.
      var loadStartupDataRequest = new LoadStartupDataRequest {
        catalogVersions = new string[] { DefaultCatalogId, "Buyins", "CurrencyDrip", "Experience"}
      };
      // If this fails, the handler gets the error but the state stays LoggedIn, and Sync, player
      // info and the login notifications never run for this login.
      LoadStartupData(loadStartupDataRequest, (result, error) => {
        if (error != null) {
          Debug.LogErrorFormat("LoadStartupData failed: {0}", error.ErrorMessage);
          if (handler != null) { handler(PlayFabSigninResult.ResultWithError(error)); }
          return;
        }
        syncCoroutine = StartCoroutine(Sync(() => {
          LoadOfferCatalog();
          UpdatePlayerInfo(loginResult.InfoResultPayload);
          // The sync left the state at Syncing, so this posts a StateChangedNotification.
          UpdateCurrentState(State.LoggedIn);
          FlushEventQueue();
          GetPlayerTags();
          GetPlayerEvents();
          if (handler != null) { handler(PlayFabSigninResult.ResultWithSuccess()); }
          NotificationManager.PostNotification(LoginNotification);
          if (onLogin != null) {
            onLogin();
            onLogin = null; // this should only ever be fired once
          }
        }));
      });
    }
  }
  
  /// <summary>
  /// Converts a script-level error into a PlayFabError with code Unknown, so the caller tests only
  /// one error. On success each returned catalog is cached under its CatalogVersion.
  /// </summary>
  private static void LoadStartupData(LoadStartupDataRequest loadStartupDataRequest, Action<LoadStartupDataResult, PlayFabError> handler) {
    var request = new ExecuteCloudScriptRequest() {
      FunctionParameter = loadStartupDataRequest,
      FunctionName = "loadStartupData",
      GeneratePlayStreamEvent = true
    };
    ExecuteCloudScript(request, (result, error) => {
      LoadStartupDataResult loadStartupDataResult = null;
      if (error == null) {
        if (result.Error != null) {
          Debug.LogErrorFormat("LoadStartupData cloudscript failed: {0}", result.Error.Message);
          error = new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = result.Error.Message };
        } else {
          string data = result.FunctionResult.ToString();
          loadStartupDataResult = JsonConvert.DeserializeObject<LoadStartupDataResult>(data);
          for (int i = 0; i < loadStartupDataResult.catalogs.Length; i++) {
            var cachedCatalog = loadStartupDataResult.catalogs[i];
            PlayFabDataStore.catalogs[cachedCatalog.CatalogVersion] = cachedCatalog.Result;
          }
        }
      } else {
        Debug.LogErrorFormat("LoadStartupData failed: {0}", error.ErrorMessage);
      }
      handler(loadStartupDataResult, error);
    });
  }
  
  /// <summary>
  /// Filters the Default catalog down to "SpecialOffer" items for CatalogItemForOffer. Because
  /// GetCatalogItems checks the cache first, this normally reuses the catalog loaded at startup.
  /// </summary>
  private static void LoadOfferCatalog(Action handler = null) {
    GetCatalogItems(DefaultCatalogId, (result, error) => {
      if (error == null) {
        PlayFabDataStore.offersCatalog.Clear();
        PlayFabDataStore.offersCatalog.AddRange(result.Catalog.FindAll((offer) => {
          return offer.ItemClass == "SpecialOffer";
        }));
        PlayFabDataStore.MarkDirty(PlayFabDataStore.offersCatalog);
      } else {
        Debug.Log("Failed to load the offer catalog");
      }
      if (handler != null) {
        handler();
      }
    });
  }
  
  /// <summary>
  /// Each event returned by the getEventsToRecord script is forwarded to the Facebook app-event
  /// log, to PlayFab events, or to both, as its targets list says.
  /// </summary>
  private void GetPlayerEvents(Action handler = null) {
    var parameters = Parameters();
    ExecuteCloudScript("getEventsToRecord", parameters, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("getEventsToRecord error: {0}, {1}", error.ErrorMessage, error.ToJson());
      } else if (result.Error != null) {
        Debug.LogErrorFormat("getEventsToRecord error: {0}\n{1}", result.Error.Message, result.Logs.ToJson());
      } else {
        EventsToRecordResult eventsToRecordResult = EventsToRecordResult.FromResult(result);
        if (eventsToRecordResult.events != null) {
          for (int i = 0; i < eventsToRecordResult.events.Count; i++) {
            EventToRecord evt = eventsToRecordResult.events[i];
            float? value = null;
            if (evt.value != null) {
              // The server sends value as a fraction; it is sent on as a number 0 - 100.
              // For 0 we convert it to 0.01, because 0 is the same as null.
              value = (evt.value.Value == 0) ? 0.01f : evt.value.Value * 100;
            }
            // Only the Facebook path gets the numeric value. The PlayFab path sends the name and
            // parameters.
            if (evt.targets.Contains("FB")) { FacebookManager.LogAppEvent(evt.eventName, value, evt.parameters); }
            if (evt.targets.Contains("PF")) { PlayFabManager.LogEvent(evt.eventName, evt.parameters); }
          }
        }
      }
      if (handler != null) { handler(); }
    });
  }
  
  #endregion

  #region Store
  
  public static void GetStores(string[] storeIdentifiers, Action<PlayfabStore[],PlayFabError> handler) {
    sharedManager.StartGetStores(storeIdentifiers, handler);
  }
  
  private void StartGetStores(string[] storeIdentifiers, Action<PlayfabStore[],PlayFabError> handler) {
    StartCoroutine(GetStoresCoroutine(storeIdentifiers, handler));
  }
  
  /// <summary>
  /// Fetches stores one at a time, waiting for each callback. The first error stops the loop and
  /// the handler gets only that error, dropping any stores already fetched. Cached stores answer at
  /// once.
  /// </summary>
  private IEnumerator GetStoresCoroutine(string[] storeIdentifiers, Action<PlayfabStore[],PlayFabError> handler) {
    PlayFabError error = null;
    List<PlayfabStore> stores = new List<PlayfabStore>();
    for (int i = 0; i < storeIdentifiers.Length; i++) {
      var done = false;
      string storeIdentifier = storeIdentifiers[i];
      GetStore(storeIdentifier, (store, getStoreError) => {
        if (store != null) {
          stores.Add(store);
        }
        error = getStoreError;
        done = true;
      });
      while (!done) { yield return null; }
      if (error != null) { break; }
    }
    if (error != null) {
      handler(null, error);
    } else {
      handler(stores.ToArray(), null);
    }
  }
  
  /// <summary>
  /// Builds the PlayFab OpenGraph product URL from the title id, the item's catalog version and its
  /// item id, with "none" in the store position.
  /// </summary>
  public static string GetFacebookPurchaseItemURL(CatalogItem item) {
    return string.Format("https://{0}.playfabapi.com/OpenGraphProduct/{0}/none/{1}/{2}", PlayFabSettings.TitleId, item.CatalogVersion, item.ItemId);
  }
  
  public static string GetFacebookPurchaseItemURL(PlayfabStore store, StoreItem item) {
    return string.Format("https://{0}.playfabapi.com/OpenGraphProduct/{0}/{1}/{2}/{3}", PlayFabSettings.TitleId, store.storeId, store.catalogVersion, item.ItemId);
  }
  
  /// <summary>
  /// With a catalog id the key is "catalog:store", for example "Buyins:main". Without one it is the
  /// store id alone, so the same store under different catalogs is cached separately.
  /// </summary>
  static string GetStoreCacheKey(string catalogId, string storeIdentifier) {
    if (catalogId != null) {
      return string.Format("{0}:{1}", catalogId, storeIdentifier);
    }
    return storeIdentifier;
  }
  
  public static void GetStore(string storeIdentifier, Action<PlayfabStore,PlayFabError> handler) {
    GetStore(null, storeIdentifier, handler);
  }
  
  /// <summary>
  /// A cache hit calls the handler synchronously. A miss fetches the store items, which fails with
  /// NotAuthenticated when not logged in, and caches only a successful store.
  /// </summary>
  public static void GetStore(string catalogId, string storeIdentifier, Action<PlayfabStore,PlayFabError> handler) {
    string cacheKey = GetStoreCacheKey(catalogId, storeIdentifier);
    if (storeCache.ContainsKey(cacheKey)) {
      handler(storeCache[cacheKey], null);
    } else {
      GetStoreItems(catalogId, storeIdentifier, (result, error) => {
        PlayfabStore store = null;
        if (error != null) {
          Debug.LogError("GetStore: " + error.ErrorMessage);
        } else {
          store = new PlayfabStore(result);
          storeCache[cacheKey] = store;
        }
        handler(store, error);
      });
    }
  }
  
  #endregion

  #region Title News

  private List<TitleNewsItem> newsItems = null;

  /// <summary>
  /// Keeps the last fetched news on the instance. A failure sets it to null, and the handler
  /// receives null.
  /// </summary>
  public static void GetTitleNews(Action<List<TitleNewsItem>> handler) {
    GetTitleNews((result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("Failed to fetch Title News: {0}", error.ErrorMessage);
        sharedManager.newsItems = null;
      } else {
        sharedManager.newsItems = result.News;
      }
      handler(sharedManager.newsItems);
    });
  }

  #endregion
  
  #region User Combined Info
  
  /// <summary>
  /// A new error object each time, with code NotAuthenticated. Public LogEvent uses that code to
  /// stay quiet about queued events.
  /// </summary>
  private static PlayFabError NotLoggedInError {
    get { return new PlayFabError() { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not logged in to playfab" }; }
  }
  
  #endregion
  
  #region User Inventory
  
  private static void GetUserInventory(Action<GetUserInventoryResult,PlayFabError> handler) {
    GetUserInventoryRequest request = new GetUserInventoryRequest();
    PlayFabClientAPI.GetUserInventory(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// Asks the combined-info call for virtual currency only, so SyncCurrency reads
  /// UserVirtualCurrency from the payload.
  /// </summary>
  private static void GetUserVirtualCurrencies(Action<GetPlayerCombinedInfoResult,PlayFabError> handler) {
    GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
    request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
    request.InfoRequestParameters.GetUserAccountInfo = false;
    request.InfoRequestParameters.GetUserInventory = false;
    request.InfoRequestParameters.GetUserReadOnlyData = false;
    request.InfoRequestParameters.GetUserData = false;
    request.InfoRequestParameters.GetUserVirtualCurrency = true;
    GetUserCombinedInfo(request, handler);
  }
  
  private static void GetUserCombinedInfo(Action<GetPlayerCombinedInfoResult,PlayFabError> handler) {
    GetPlayerCombinedInfoRequest combinedInfoRequest = new GetPlayerCombinedInfoRequest();
    GetUserCombinedInfo(combinedInfoRequest, handler);
  }
  
  /// <summary>
  /// The full set requested at login and by ReloadUserData. It covers everything UpdatePlayerInfo
  /// reads: account, inventory, currency, user data, title data and statistics.
  /// </summary>
  private static GetPlayerCombinedInfoRequestParams StandardInfoRequestParameters {
    get {
      return new GetPlayerCombinedInfoRequestParams() {
        GetUserAccountInfo = true,
        GetUserInventory = true,
        GetUserVirtualCurrency = true,
        GetUserData = true,
        GetTitleData = true,
        GetPlayerStatistics = true
      };
    }
  }
  
  private static GetPlayerCombinedInfoRequestParams OtherPlayerStandardParameters {
    get {
      return new GetPlayerCombinedInfoRequestParams() {
        GetUserAccountInfo = true,
        GetPlayerStatistics = true
      };
    }
  }
  
  private static void GetUserCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    PlayFabClientAPI.GetPlayerCombinedInfo(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// Reads another player's account and statistics. Unlike the private overloads, it does not check
  /// IsLoggedIn first.
  /// </summary>
  public static void GetPlayerCombinedInfo(string playFabID, Action<GetPlayerCombinedInfoResult,PlayFabError> handler) {
    GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
    request.PlayFabId = playFabID;
    request.InfoRequestParameters = OtherPlayerStandardParameters;
    PlayFabClientAPI.GetPlayerCombinedInfo(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void GetUserStatistics(Action<GetPlayerStatisticsResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest();
    PlayFabClientAPI.GetPlayerStatistics(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  #endregion
  
  #region User Account
  
  public static void GetAccountInfo(string playFabID, Action<GetAccountInfoResult,PlayFabError> handler) {
    GetAccountInfoRequest request = new GetAccountInfoRequest();
    request.PlayFabId = playFabID;
    PlayFabClientAPI.GetAccountInfo(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  #endregion

  #region Update Avatar

  public static void UpdateAvatarURL(string imageURL, Action<EmptyResult,PlayFabError> handler) {
    UpdateAvatarUrlRequest request = new UpdateAvatarUrlRequest();
    request.ImageUrl = imageURL;
    PlayFabClientAPI.UpdateAvatarUrl(request, 
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  #endregion

  #region Login
  
  /// <summary>
  /// A second call made while a login is in flight waits for it. If that login succeeded, this call
  /// reports success without logging in again. After a failure, HandleLogin returns the state to
  /// Initializing, so the waiting call starts its own login.
  /// </summary>
  private IEnumerator Login(Action<PlayFabSigninResult> handler = null) {
    Log("Login");
    
    while (currentState == State.LoggingIn) {
      yield return null;
    }
    if (currentState == State.LoggedIn) {
      if (handler != null) { handler(PlayFabSigninResult.ResultWithSuccess()); }
      yield break;
    } else {
      currentState = State.LoggingIn;
      LoginWithCustomID(PlayFabSettings.TitleId, true, LoginIdentifier, (result, error) => {
        HandleLogin(result, error, handler);
      });
    }
  }
    
  private static bool HasLoginIdentifier {
    get {
      return PlayerPrefs.HasKey("pfm:loginIdentifier");
    }
  }
  
  /// <summary>
  /// The first read creates a GUID and stores it in PlayerPrefs. That GUID is the device's custom
  /// login id, so later launches log in to the same account. Setting null deletes it, which makes
  /// the next read create a new one.
  /// </summary>
  public static string LoginIdentifier {
    get {
      string result = null;
      if (HasLoginIdentifier) { result = PlayerPrefs.GetString("pfm:loginIdentifier"); }
      if (result == null) {
        result = System.Guid.NewGuid().ToString();
        LoginIdentifier = result;
      }
      return result;
    }
    private set {
      if (value == null) {
        PlayerPrefs.DeleteKey("pfm:loginIdentifier");
      } else {
        PlayerPrefs.SetString("pfm:loginIdentifier", value);
      }
    }
  }
  
  /// <summary>
  /// The request always asks PlayFab to create the account when none exists. Any failure is retried
  /// once with the same request, and only the retry's error reaches the handler.
  /// </summary>
  private static void LoginWithCustomID(string titleId,
                                        bool createAccount, 
                                        string identifier,
                                        Action<LoginResult,PlayFabError> handler) {
    var request = new LoginWithCustomIDRequest {
      TitleId = titleId,
      CreateAccount = true,
      CustomId = identifier,
      InfoRequestParameters = StandardInfoRequestParameters
    };
    PlayFabClientAPI.LoginWithCustomID(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        PlayFabClientAPI.LoginWithCustomID(request,
          (retryResult) => {
            handler(retryResult, null);
          },
          (retryError) => {
            handler(null, retryError);
          }
        );
      }
    );
  }
  
  private static void LinkFacebookAccount(Action<LinkFacebookAccountResult,PlayFabError> handler) {
    PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest() {
        AccessToken = FacebookManager.AccessToken
      },
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// Never creates an account, so a Facebook user with no PlayFab account gets an error rather than
  /// a new account.
  /// </summary>
  private static void LoginWithFacebookID(string titleId, Action<LoginResult,PlayFabError> handler) {
    Log("LoginWithFacebookID");
    PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest() {
        CreateAccount = false,
        AccessToken = FacebookManager.AccessToken,
        TitleId = titleId,
        InfoRequestParameters = StandardInfoRequestParameters
      }, 
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  
  #endregion

  #region Catalog
  /// <summary>
  /// A null catalog id means Default. The result is cached in PlayFabDataStore.catalogs, and a
  /// failure passes null to the handler.
  /// </summary>
  public static void GetCatalog(string catalogId, Action<CatalogItem[]> handler) {
    if (catalogId == null) {
      catalogId = DefaultCatalogId;
    }
    GetCatalogItemsRequest request = new GetCatalogItemsRequest {
      CatalogVersion = catalogId
    };
    GetCatalogItems(request, (result, error) => {
      CatalogItem[] items = null;
      if (error == null) {
        items = result.Catalog.ToArray();
        PlayFabDataStore.catalogs[catalogId] = result;
      } else {
        Debug.LogError(error.ErrorMessage);
      }
      handler(items);
    });
  }
  
  /// <summary>
  /// Passes null when the catalog could not be loaded or holds no item with that id.
  /// </summary>
  public static void GetCatalogItem(string catalogId, string itemId, Action<CatalogItem> handler) {
    GetCatalog(catalogId, (items) => {
      CatalogItem catalogItem = null;
      if (items != null) {
        for (int i = 0; i < items.Length; i++) {
          if (items[i].ItemId == itemId) {
            catalogItem = items[i];
            break;
          }
        }
      }
      handler(catalogItem);
    });
  }
  
  public static void GetDefaultCatalogItem(string itemId, Action<CatalogItem> handler) {
    GetCatalogItem(DefaultCatalogId, itemId, handler);
  }

  public static void GetAssetBundle(string key, Action<AssetBundle> handler = null) {
    sharedManager.StartGetAssetBundle(key, handler);
  }
  
  private void StartGetAssetBundle(string key, Action<AssetBundle> handler = null) {
    StartCoroutine(GetAssetBundleCoroutine(key, handler));
  }
  
  /// <summary>
  /// Adds a per-platform suffix to the content key, so "ui" on Android becomes "ui_Android". Any
  /// platform not listed throws NotImplementedException.
  /// </summary>
  static string GetPlatformKey(string key) {
    switch (Application.platform) {
    case RuntimePlatform.Android:
      return key + "_Android";
    case RuntimePlatform.IPhonePlayer:
      return key + "_iOS";
    case RuntimePlatform.OSXEditor:
    case RuntimePlatform.OSXPlayer:
      return key + "_StandaloneOSXIntel64";
    case RuntimePlatform.WebGLPlayer:
      return key + "_WebGL";
    case RuntimePlatform.WindowsPlayer:
      return key + "_StandaloneWindows";
    default:
      throw new NotImplementedException("Unsupported platform");
    }
  }

  /// <summary>
  /// Serializes asset-bundle loads. Each coroutine waits until no other one holds it, so only one
  /// content URL fetch or download runs at a time.
  /// </summary>
  private bool assetBundleLoadInProgress = false;
  
  Dictionary<string,string> bundleUrlCache = new Dictionary<string, string>();
  
  Dictionary<string,AssetBundle> bundleCache = new Dictionary<string, AssetBundle>();
  
  /// <summary>
  /// An in-memory bundle is reused first. Otherwise the content download URL is fetched once per
  /// key and cached, and the bundle is loaded through Unity's download cache with version 1. Any
  /// failure leaves the handler with null.
  /// </summary>
  IEnumerator GetAssetBundleCoroutine(string key, Action<AssetBundle> handler) {
    while (assetBundleLoadInProgress) {
      yield return null;
    }

    assetBundleLoadInProgress = true;

    AssetBundle assetBundle = null;

    key = GetPlatformKey(key);
    
    if (bundleCache.ContainsKey(key)) {
      assetBundle = bundleCache[key];
    }

    if (assetBundle == null && !bundleUrlCache.ContainsKey(key)) {
      bool done = false;
      GetContentDownloadUrl(key, (result, error) => {
        if (error != null) {
          Debug.LogError(error.ErrorMessage);
        } else {
          bundleUrlCache[key] = result.URL;
        }
        done = true;
      });
      while (!done) { yield return null; }
    }
    
    string url = null;
    
    if (assetBundle == null && bundleUrlCache.TryGetValue(key, out url)) {
      assetBundleLoadInProgress = true;
      Debug.Log("URL: " + url);
      // Because the version is always 1, Unity's cache serves a bundle already downloaded for this
      // URL rather than fetching it again.
      var www = WWW.LoadFromCacheOrDownload(url, 1);
      yield return www;
      assetBundleLoadInProgress = false;
    
      if (!string.IsNullOrEmpty(www.error)) {
        Debug.LogErrorFormat("Error loading asset bundle from {0} : {1}", url, www.error);
      } else {
        Debug.Log("Successfully loaded asset bundle!");
        assetBundle = www.assetBundle;
        bundleCache[key] = assetBundle;
      }
    }

    assetBundleLoadInProgress = false;

    if (handler != null) {
      handler(assetBundle);
    }
  }
  
  private static void GetContentDownloadUrl(string key, Action<GetContentDownloadUrlResult,PlayFabError> handler) {
    GetContentDownloadUrlRequest request = new GetContentDownloadUrlRequest();
    request.Key = key;
    PlayFabClientAPI.GetContentDownloadUrl(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  
  #endregion
  
  #region Debug
  
  /// <summary>
  /// A transport error is only logged and the handler is not called. A script error passes the
  /// script's error code, and success passes the inventory reload's error, which is null when the
  /// reload worked.
  /// </summary>
  public static void GrantOffer(string offerId, Action<string> handler) {
    ExecuteCloudScript("onGrantDebugOffer", Parameters("offerId", offerId), (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("onSendTestNotification error: {0}, {1}", error.ErrorMessage, JsonConvert.SerializeObject(error));
      } else if (result.Error != null) {
        Debug.LogError(result.Error.Error);
        handler(result.Error.Error);
      } else {
        ReloadInventory((reloadError) => {
          handler(reloadError);
        });
      }
    });
  }
  
  #endregion

  #region Utilities

  /// <summary>
  /// Needs titleData's LoadVariants to run after Parse. The inventory, currencies and statistics
  /// are then replaced from the same payload.
  /// </summary>
  void UpdatePlayerInfo(GetPlayerCombinedInfoResultPayload payload) {
    userData = payload.UserData;
    titleData = TitleData.Parse(payload.TitleData);
    titleData.LoadVariants();
    UpdateInventoryItems(payload.UserInventory.ToArray());
    UpdateCurrencies(payload.UserVirtualCurrency);
    UpdateStatistics(payload.PlayerStatistics);
  }

  /// <summary>
  /// Replaces the inventory and merges currencies from the server. The handler gets an error
  /// message string, or null on success.
  /// </summary>
  public static void ReloadInventory(Action<string> handler = null) {
    if (IsLoggedIn) {
      GetUserInventory((result, error) => {
        if (error != null) {
          if (handler != null) { handler(error.ErrorMessage); }
        } else {
          UpdateInventoryItems(result.Inventory.ToArray());
          UpdateCurrencies(result.VirtualCurrency);
          if (handler != null) { handler(null); }
        }
      });
    } else {
      if (handler != null) { handler("User is not logged in"); }
    }
  }

  /// <summary>
  /// Re-reads the whole player payload and applies it as at login. The handler gets an error
  /// string, or null on success.
  /// </summary>
  public static void ReloadUserData(Action<string> handler = null) {
    if (IsLoggedIn) {
      GetUserCombinedInfo(new GetPlayerCombinedInfoRequest() {
        InfoRequestParameters = StandardInfoRequestParameters
      }, (result, error) => {
        if (error != null) {
          Debug.LogErrorFormat("Failed to GetUserCombinedInfo: {0}", error.ErrorMessage);
          if (handler != null) { handler(error.ErrorMessage); }
        } else if (result != null) {
          sharedManager.UpdatePlayerInfo(result.InfoResultPayload);
          if (handler != null) { handler(null); }
        }
      });
    } else {
      if (handler != null) { handler("User is not logged in"); }
    }
  }

  /// <summary>
  /// Works without login. When no manager exists the parsed data is dropped, but the handler still
  /// gets null.
  /// </summary>
  public static void RefreshTitleData(Action<PlayFabError> handler) {
    GetTitleDataRequest request = new GetTitleDataRequest();
    PlayFabClientAPI.GetTitleData(request,
     (result) => {
      TitleData newTitleData = TitleData.Parse(result.Data);
      newTitleData.LoadVariants();
      if (sharedManager != null) {
        sharedManager.titleData = newTitleData;
      }
      handler(null);
     }, 
     (error) => {
      handler(error);
     }
    );
  }

  #endregion
  
  #region API
  
  /// <summary>
  /// A null catalog or store id is left unset in the request, so PlayFab applies its own defaults.
  /// </summary>
  private static void PurchaseItem(string itemId, string catalogId, string storeId, int price, string currency, Action<PurchaseItemResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    var request = new PurchaseItemRequest();
    request.ItemId = itemId;
    request.Price = price;
    request.VirtualCurrency = currency;
    if (catalogId != null) {
      request.CatalogVersion = catalogId;
    }
    if (storeId != null) {
      request.StoreId = storeId;
    }
    PurchaseItem(request, handler);
  }
  
  private static void GetTitleNews(Action<GetTitleNewsResult,PlayFabError> handler) {
    GetTitleNewsRequest request = new GetTitleNewsRequest();
    PlayFabClientAPI.GetTitleNews(request, 
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void GetPlayerTags(Action<GetPlayerTagsResult,PlayFabError> handler) {
    PlayFabClientAPI.GetPlayerTags(
      new GetPlayerTagsRequest() {
        PlayFabId = PlayFabId
      }, 
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      });
  }
  
  private static void UpdateUserData(Dictionary<string,string> data, Action<UpdateUserDataResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() {
        Data = data
      },
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void UpdateUserStatistics(List<StatisticUpdate> stats, Action<UpdatePlayerStatisticsResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest() {
        Statistics = stats
      },
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void GetStoreItems(string catalogId, string storeId, Action<GetStoreItemsResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    GetStoreItems(new GetStoreItemsRequest() { CatalogVersion = catalogId, StoreId = storeId }, handler);
  }
  
  public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult,PlayFabError> handler) {
    PlayFabClientAPI.GetStoreItems(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  public static void GetCatalogItems(string catalogId, Action<GetCatalogItemsResult,PlayFabError> handler) {
    GetCatalogItemsRequest request = new GetCatalogItemsRequest {
      CatalogVersion = catalogId
    };
    GetCatalogItems(request, handler);
  }
  
  /// <summary>
  /// Answers from PlayFabDataStore.catalogs when the version is cached, so a catalog fetched once
  /// is never refreshed by this path.
  /// </summary>
  private static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult,PlayFabError> handler) {
    string catalogId = request.CatalogVersion;
    if (PlayFabDataStore.catalogs.ContainsKey(catalogId)) {
      handler(PlayFabDataStore.catalogs[catalogId], null);
    } else {
      PlayFabClientAPI.GetCatalogItems(request, (result) => {
        PlayFabDataStore.catalogs[catalogId] = result;
        handler(result, null);
      }, (error) => {
        handler(null, error);
      });
    }
  }

  
  private static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult,PlayFabError> handler) {
    PlayFabClientAPI.PurchaseItem(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// Splits the quantity into lines of at most 25 of the same item. For 60 the lines are 25, 25 and
  /// 10, and a quantity of 0 or less sends no lines.
  /// </summary>
  private static void StartPurchase(int quantity, string catalogId, string itemId, string storeId, VirtualCurrencyPrice price, Action<StartPurchaseResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    StartPurchaseRequest request = new StartPurchaseRequest();
    request.CatalogVersion = catalogId;
    request.Items = new List<ItemPurchaseRequest>();
    if (storeId != null) {
      request.StoreId = storeId;
    }
    while (quantity > 0) {
      ItemPurchaseRequest item = new ItemPurchaseRequest();
      item.ItemId = itemId;
      item.Quantity = (uint)Mathf.Min(quantity, 25);
      quantity -= (int)item.Quantity;
      request.Items.Add(item);
    }
    PlayFabClientAPI.StartPurchase(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// Picks the first payment option whose currency matches the price. If none matches, ProviderName
  /// is left unset and the request is still sent.
  /// </summary>
  private static void PayForPurchase(VirtualCurrencyPrice price, StartPurchaseResult startPurchaseResult, Action<PayForPurchaseResult,PlayFabError> handler) {
    PayForPurchaseRequest request = new PayForPurchaseRequest();
    for (int i = 0; i < startPurchaseResult.PaymentOptions.Count; i++) {
      PaymentOption option = startPurchaseResult.PaymentOptions[i];
      if (option.Currency == price.currency) {
        request.ProviderName = option.ProviderName;
        break;
      }
    }
    request.OrderId = startPurchaseResult.OrderId;
    request.Currency = price.currency;
    PlayFabClientAPI.PayForPurchase(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void ConfirmPurchase(string orderId, Action<ConfirmPurchaseResult,PlayFabError> handler) {
    var request = new ConfirmPurchaseRequest() {
      OrderId = orderId
    };
    PlayFabClientAPI.ConfirmPurchase(request,
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  
  private static void AddUserVirtualCurrency(string currency, int amount, Action<ModifyUserVirtualCurrencyResult, PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest {
      VirtualCurrency = currency,
      Amount = amount
    };
    PlayFabClientAPI.AddUserVirtualCurrency(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  /// <summary>
  /// On success the cached display name is replaced and PlayerNameUpdatedNotification is posted
  /// before the handler runs. The handler also gets failures.
  /// </summary>
  public static void UpdateUserTitleDisplayName(string name, Action<UpdateUserTitleDisplayNameResult,PlayFabError> handler) {
    var request = new UpdateUserTitleDisplayNameRequest {
      DisplayName = name
    };
    UpdateUserTitleDisplayName(request, (result, error) => {
      if (error != null) {
        Debug.LogErrorFormat("Error updating user name: {0}", error.ErrorMessage);
      } else {
        sharedManager.accountInfo.TitleInfo.DisplayName = result.DisplayName;
        NotificationManager.PostNotification(PlayerNameUpdatedNotification);
      }
      handler(result, error);
    });
  }
  
  /// <summary>
  /// A script-level error is logged but not turned into a PlayFabError, so the handler can receive
  /// null for both the result and the error.
  /// </summary>
  public static void CollectCurrencyDrip(string itemInstanceId, Action<CollectCurrencyDripResult,PlayFabError> handler) {
    var request = new ExecuteCloudScriptRequest {
      FunctionName = "collectCurrencyDrip",
      FunctionParameter = Parameters("itemInstanceId", itemInstanceId),
      GeneratePlayStreamEvent = true
    };
    ExecuteCloudScript(request, (result, error) => {
      CollectCurrencyDripResult collectCurrencyDripResult = null;
      if (result != null) {
        if (result.Error != null) {
          Debug.LogError(result.Error.Message);
          Debug.LogError(result.Error.Error);
          Debug.LogError(result.Error.StackTrace);
        } else {
          string data = result.FunctionResult.ToString();
          collectCurrencyDripResult = JsonConvert.DeserializeObject<CollectCurrencyDripResult>(data);
        }
      }
      if (error != null) {
        Debug.LogErrorFormat("Error collecting currency drip: {0}", error.ErrorMessage);
      }
      handler(collectCurrencyDripResult, error);
    });
  }

  public static void CollectCurrencyDripCVA(string itemInstanceId, Action<CollectCurrencyDripCVAResult,PlayFabError> handler) {
    var request = new ExecuteCloudScriptRequest {
      FunctionName = "collectCurrencyDripCVA",
      FunctionParameter = Parameters("itemInstanceId", itemInstanceId),
      GeneratePlayStreamEvent = true
    };
    Debug.Log("PFM.CollectCurrencyDripCVA");
    ExecuteCloudScript(request, (result, error) => {
      CollectCurrencyDripCVAResult collectCurrencyDripResult = null;
      Debug.Log("PFM.CollectCurrencyDripCVA returned");
      if (result != null) {
        if (result.Error != null) {
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.Message);
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.Error);
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.StackTrace);
        } else {
          string data = result.FunctionResult.ToString();
          collectCurrencyDripResult = JsonConvert.DeserializeObject<CollectCurrencyDripCVAResult>(data);
        }
      }
      if (error != null) {
        Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA: Error collecting currency drip: {0}", error.ErrorMessage);
      }
      handler(collectCurrencyDripResult, error);
    });
  }

  /// <summary>
  /// Parses the script's reward field through Rewards.Parse. As with the drip calls, a script error
  /// leaves both handler arguments null.
  /// </summary>
  public static void CollectFacebookReward(Action<Rewards,PlayFabError> handler) {
    var request = new ExecuteCloudScriptRequest {
      FunctionName = "collectFacebookReward",
      GeneratePlayStreamEvent = true
    };
    Debug.Log("PFM.CollectFacebookReward");
    ExecuteCloudScript(request, (result, error) => {
      Rewards rewards = null;
      Debug.Log("PFM.CollectCurrencyDripCVA returned");
      if (result != null) {
        if (result.Error != null) {
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.Message);
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.Error);
          Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA {0}", result.Error.StackTrace);
        } else {
          string data = result.FunctionResult.ToString();
          CollectFacebookRewardResult collectFacebookRewardResult = JsonConvert.DeserializeObject<CollectFacebookRewardResult>(data);
          rewards = Rewards.Parse(collectFacebookRewardResult.reward);
        }
      }
      if (error != null) {
        Debug.LogErrorFormat("PFM.CollectCurrencyDripCVA: Error collecting currency drip: {0}", error.ErrorMessage);
      }
      handler(rewards, error);
    });
  }

  #endregion
  
  #region Coroutines

  /// <summary>
  /// Turns the registration callback into a coroutine. The handler gets true only when no error
  /// came back.
  /// </summary>
  private IEnumerator RegisterForNotificationsCoroutine(Action<bool> handler) {
    var done = false;
    bool success = false;
    RegisterForAndroidNotifications((result, error) => {
      if (error != null) {
        Debug.LogError(error.ErrorMessage);
      }
      success = (error == null);
      done = true;
    });
    Log("Waiting for playfab");
    while (!done) { yield return null; }
    handler(success);
  }
  #endregion
  
  #region Getters/Setters
  
  private static void RegisterForIOSNotifications(byte[] deviceToken, Action<RegisterForIOSPushNotificationResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    RegisterForIOSPushNotificationRequest request = new RegisterForIOSPushNotificationRequest();
    // Formats the token as unbroken lowercase hex, like ByteArrayToString, by stripping the dashes
    // BitConverter inserts.
    string hex = BitConverter.ToString(deviceToken).Replace("-", string.Empty).ToLower();
    request.DeviceToken = hex;
    PlayFabClientAPI.RegisterForIOSPushNotification(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }

  private static void RegisterForAndroidNotifications(Action<AndroidDevicePushNotificationRegistrationResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    AndroidDevicePushNotificationRegistrationRequest request =
      new AndroidDevicePushNotificationRegistrationRequest();
    PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
        (response) => {
          handler(response, null);
        },
        (error) => {
          handler(null, error);
        }
      );
  }
  
  /// <summary>
  /// When not logged in it does not call PlayFab. It passes a result whose Error is
  /// "NotLoggedInError" and a null PlayFabError, so callers meet it in their script-error branch.
  /// </summary>
  private static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      ExecuteCloudScriptResult result = new ExecuteCloudScriptResult();
      ScriptExecutionError error = new ScriptExecutionError();
      error.Error = "NotLoggedInError";
      error.Message = NotLoggedInError.ErrorMessage;
      result.Error = error;
      handler(result, null);
      return;
    }
    PlayFabClientAPI.ExecuteCloudScript(request, (result) => {
      handler(result, null);
    }, (error) => {
      handler(null, error);
    });
  }
  
  /// <summary>
  /// This is the same not-logged-in shortcut as the request overload.
  /// </summary>
  private static void ExecuteCloudScript(string action, object parameters, Action<ExecuteCloudScriptResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      ExecuteCloudScriptResult result = new ExecuteCloudScriptResult();
      ScriptExecutionError error = new ScriptExecutionError();
      error.Error = "NotLoggedInError";
      error.Message = NotLoggedInError.ErrorMessage;
      result.Error = error;
      handler(result, null);
      return;
    }
    // Every call through this overload asks PlayFab to generate a PlayStream event for the script
    // run.
    var request = new ExecuteCloudScriptRequest {
      FunctionName = action,
      FunctionParameter = parameters,
      GeneratePlayStreamEvent = true
    };
    PlayFabClientAPI.ExecuteCloudScript(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  #endregion

  #region Validation

  /// <summary>
  /// PlayFab validates the receipt with the purchase price and currency code from the StoreReceipt.
  /// The handler gets null on success.
  /// </summary>
  private static void ValidateReceiptIOS(StoreReceipt receipt, Action<PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(NotLoggedInError);
      return;
    }
    PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest() {
        ReceiptData = receipt.Receipt, PurchasePrice = receipt.playFabPurchasePrice, CurrencyCode = receipt.currencyCode
      },
      (result) => {
        handler(null);
      },
      (error) => {
        handler(error);
      }
    );
  }

  /// <summary>
  /// The price is cast to uint for the Google request.
  /// </summary>
  private static void ValidateReceiptGoogle(StoreReceipt receipt, Action<PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(NotLoggedInError);
      return;
    }
    ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
    request.ReceiptJson = receipt.Receipt;
    request.PurchasePrice = (uint)receipt.playFabPurchasePrice;
    request.CurrencyCode = receipt.currencyCode;
    request.Signature = receipt.Signature;
    Debug.LogFormat("ValidateReceiptGoogle: {0}", JsonConvert.SerializeObject(request));
    PlayFabClientAPI.ValidateGooglePlayPurchase(request,
      (result) => {
        handler(null);
      },
      (error) => {
        handler(error);
      }
    );
  }

  /// <summary>
  /// Passes the full result along with any error, so ValidateReceipt can log both.
  /// </summary>
  private static void ValidateReceiptAmazon(StoreReceipt receipt, Action<ValidateAmazonReceiptResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    ValidateAmazonReceiptRequest request = new ValidateAmazonReceiptRequest();
    request.ReceiptId = receipt.ReceiptId;
    request.UserId = receipt.UserId;
    request.CurrencyCode = receipt.currencyCode;
    request.PurchasePrice = receipt.playFabPurchasePrice;
    Debug.Log("ValidateReceiptAmazon: " + JsonConvert.SerializeObject(request));
    PlayFabClientAPI.ValidateAmazonIAPReceipt(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }

  private static void ValidateReceiptAmazon(string userId, string receiptId, int purchasePrice, string currencyCode, Action<ValidateAmazonReceiptResult,PlayFabError> handler) {
    if (!IsLoggedIn) {
      handler(null, NotLoggedInError);
      return;
    }
    PlayFabClientAPI.ValidateAmazonIAPReceipt(new ValidateAmazonReceiptRequest() {
        UserId = userId, ReceiptId = receiptId, PurchasePrice = purchasePrice, CurrencyCode = currencyCode
      },
      (result) => {
        handler(result, null);
      }, 
      (error) => {
        handler(null, error);
      }
    );
  }
  #endregion

  #region Inventory

  /// <summary>
  /// With a count of 0, as RemoveOffer sends for an offer without RemainingUses, the request is
  /// still sent.
  /// </summary>
  private static void ConsumeInventoryItem(int count, string itemInstanceId, Action<ConsumeItemResult,PlayFabError> handler) {
    ConsumeItem(new ConsumeItemRequest() { ConsumeCount = count, ItemInstanceId = itemInstanceId }, handler);
  }

  #endregion

  #region Unlock Container
  
  /// <summary>
  /// Granted currencies are added to the cached balances rather than replacing them, so a balance
  /// of 100 with 50 granted becomes 150. A notification is posted for each one.
  /// </summary>
  public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult,PlayFabError> handler) {
    PlayFabClientAPI.UnlockContainerItem(request, 
      (result) => {
        if ((result.VirtualCurrency != null) && (result.VirtualCurrency.Count > 0)) {
          foreach (var item in result.VirtualCurrency) {
            int balance = 0;
            PlayFabDataStore.currencies.TryGetValue(item.Key, out balance);
            PlayFabDataStore.currencies[item.Key] = balance + (int)item.Value;
            CurrencyUpdatedNotification.Post(null, item.Key);
          }
          PlayFabDataStore.MarkDirty(PlayFabDataStore.currencies);
        }
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      });
  }
  #endregion
  
  #region Consume Item
  
  /// <summary>
  /// A null handler is allowed here, because RemoveOffer passes its own optional handler through.
  /// </summary>
  public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult,PlayFabError> handler) {
    PlayFabClientAPI.ConsumeItem(request,
      (result) => {
        if (handler != null) {
          handler(result, null);
        }
      },
      (error) => {
        if (handler != null) {
          handler(null, error);
        }
      }
    );
  }

  #endregion

  #region Event Queueing
  
  /// <summary>
  /// Holds events logged while not logged in. FlushEventQueue sends them after a successful login.
  /// </summary>
  private static List<WriteClientPlayerEventRequest> eventQueue = new List<WriteClientPlayerEventRequest>();

  /// <summary>
  /// Sends every queued event and then empties the queue without waiting for results. Failed writes
  /// are logged and not requeued.
  /// </summary>
  private static void FlushEventQueue() {
    if (IsLoggedIn) {
      for (int i = 0; i < eventQueue.Count; i++) {
        WriteClientPlayerEventRequest nextEvent = eventQueue[i];
        PlayFabClientAPI.WritePlayerEvent(nextEvent, (result) => {
        }, (error) => {
          Debug.LogErrorFormat("Failed to write event {0}", nextEvent.EventName);
        });
      }
      eventQueue.Clear();
    }
  }
  
  /// <summary>
  /// While not logged in the request is queued and the handler gets NotAuthenticated at once. That
  /// includes the Syncing stage of login, which FlushEventQueue covers right after.
  /// </summary>
  private static void LogEvent(string name, Dictionary<string,object> parameters, Action<WriteEventResponse,PlayFabError> handler) {
    WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
    request.EventName = name;
    request.Body = parameters;
    if (!IsLoggedIn) {
      eventQueue.Add(request);
      handler(null, NotLoggedInError);
      return;
    }
    PlayFabClientAPI.WritePlayerEvent(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }
  
  #endregion
  
  #region Display Name
  
  private static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult,PlayFabError> handler) {
    PlayFabClientAPI.UpdateUserTitleDisplayName(request,
      (result) => {
        handler(result, null);
      },
      (error) => {
        handler(null, error);
      }
    );
  }

  #endregion

}
