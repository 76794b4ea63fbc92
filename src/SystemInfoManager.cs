/*
 * Gives static access to device and platform facts: locale, device type, bundle version and
 * identifier, advertising id, store, network reachability, clipboard and diagnostics. Every
 * property backed by an instance goes through systemInfoImpl, which on first use creates a
 * persistent GameObject carrying the Android implementation. That component loads its Java plugin
 * class in Awake and caches most plugin answers on first read. Reachability arrives as enum names
 * in onReachabilityUpdated, which updates the shared last value and posts a notification only on
 * change. The base component also keeps the newest ten error, exception and assert log lines.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Text;
using Stores;
using UnityEngine.SceneManagement;

public class SystemInfoManager {
    /// <summary>
    /// Name posted to NotificationManager whenever the reachability value changes.
    /// </summary>
    public const string
    ReachabilityUpdatedNotification = "sim:ReachabilityUpdatedNotification";

    /// <summary>
    /// Parsed by name from the plugin's DeviceType string; Uninitialized marks a value that has not
    /// been fetched yet.
    /// </summary>
    public enum DeviceType {
        Uninitialized,
        Phone,
        Tablet,
        Desktop,
        Web,
        Unknown
    }

    /// <summary>
    /// Member names must match the strings passed to onReachabilityUpdated, since those strings are
    /// parsed with Enum.Parse.
    /// </summary>
    public enum Reachability {
        Unknown,
        NotReachable,
        ReachableViaWiFi,
        ReachableViaWWAN
    }

    /// <summary>
    /// Base component holding the cached values, the log buffer and the reachability state. Its
    /// virtual defaults return null, false, true for reachability, "Editor" or 0, and the Android
    /// subclass overrides many of them.
    /// </summary>
    private abstract class SystemInfoImpl : MonoBehaviour {
        private List<string> m_loggedStatements;

        /// <summary>
        /// Starts as Unknown and is changed only by onReachabilityUpdated; IsReachable and
        /// CurrentReachability read it.
        /// </summary>
        public Reachability
        lastReachabilty = Reachability.Unknown;

        #region Overrideable Properties
        public abstract string locale {
            get;
        }
        public abstract DeviceType deviceType {
            get;
        }
        public abstract string bundleVersion {
            get;
        }
        public abstract string bundleIdentifier {
            get;
        }
        #endregion

        protected SystemInfoImpl() {
        }

        protected virtual void Awake() {
            // Keeps the single component alive across scene loads, so cached values and
            // reachability survive.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Always adds the Android implementation, whatever the runtime platform. Unity runs Awake
        /// inside AddComponent on an active object, so the plugin class is ready when this returns.
        /// </summary>
        public static SystemInfoImpl Create(GameObject go) {
            return go.AddComponent<SystemInfoAndroid>();
        }

        #region Mutable Properties
        public List<string>
        loggedStatements {
            get {
                if (m_loggedStatements == null) {
                    m_loggedStatements = new List<string>();
                }
                return m_loggedStatements;
            }
        }

        /// <summary>
        /// Null means the value has not been fetched from the plugin yet; each cached string field
        /// below follows the same rule.
        /// </summary>
        protected string
        _locale = null;

        protected DeviceType
        _deviceType = DeviceType.Uninitialized;

        protected string
        _bundleVersion = null;

        protected string
        _bundleIdentifier = null;

        protected string
        _advertisingIdentifier = null;

        /// <summary>
        /// Loaded from Resources on the first read of buildInfo and reused after that.
        /// </summary>
        private BuildInfo
        _buildInfo;
        #endregion

        #region Unity Event Handlers
        /// <summary>
        /// Logs the device summary, then subscribes HandleLog to Unity's log stream.
        /// </summary>
        private void 
        Start() {
            System.Text.StringBuilder
            sb = GetDeviceInfoStringBuilder();
            UnityEngine.Debug.Log(sb.ToString());

            Application.logMessageReceived += HandleLog;

        }
        #endregion

        public virtual System.Text.StringBuilder
        GetDeviceInfoStringBuilder() {
            System.Text.StringBuilder
            sb = new System.Text.StringBuilder();

            sb.AppendLine("*********");
            sb.AppendLine(SystemInfo.deviceModel);
            sb.AppendLine(SystemInfoManager.deviceType.ToString());
            sb.AppendLine(SystemInfo.deviceName);
            sb.AppendLine(SystemInfo.deviceType.ToString());
            sb.AppendLine(SystemInfo.maxTextureSize.ToString());
            sb.AppendLine(SystemInfoManager.Platform);
            // ApiLevel here is the instance property, so the Android override queries the plugin,
            // while the base returns 0.
            sb.AppendFormat("ApiLevel: {0}\n", ApiLevel);

            sb.AppendFormat("Memory: {0} MB\n", SystemInfo.systemMemorySize.ToString("N0"));

            // Any exception from the drive queries is swallowed; lines already added stay, and the
            // rest of the summary is still returned.
            try {
                DriveInfo[] drives = DriveInfo.GetDrives();
                for (int i = 0; i < drives.Length; ++i) {
                    // Byte counts are divided by 1024 twice to get megabytes: 2147483648 bytes
                    // prints as 2,048.00 with N2 under an English culture.
                    sb.AppendFormat("Drive: '{0}' Free Space: {1} MB, Total Size: {2} MB\n", drives[i].Name, (drives[i].AvailableFreeSpace / 1024f / 1024f).ToString("N2"), (drives[i].TotalSize / 1024f / 1024f).ToString("N2"));
                }
            } catch (Exception) {

            }

            return sb;
        }

        private void 
        HandleLog(string message, string stackTrace, LogType type) {
            // Only errors, exceptions and asserts are kept, wrapped in red rich-text colour tags
            // together with the stack trace.
            string logstring = null;
            switch (type) {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    logstring = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
                    break;
                default:
                    // not logging these
                    return;
			}

			loggedStatements.Add(logstring);

			// Trims from the front so the list holds at most the ten newest entries; the eleventh
			// add drops the oldest.
			while (loggedStatements.Count > 10) {
				loggedStatements.RemoveAt(0);
			}
		}

        // Called via SendMessage
        private void
        onReachabilityUpdated(string value) {
            UnityEngine.Debug.Log("onReachabilityUpdated: " + value);

            // Enum.Parse throws for a string that is not a Reachability name, and in that case
            // nothing is updated or posted.
            Reachability
            reach = (Reachability)Enum.Parse(typeof(Reachability), value);

            // Repeated reports of the same value post no notification.
            if (reach != lastReachabilty) {
                UnityEngine.Debug.Log("updating reachability: " + reach);
                lastReachabilty = reach;
                NotificationManager.PostNotification(SystemInfoManager.ReachabilityUpdatedNotification);
            }
        }
        #region Overrideable Properties
        public virtual string advertisingIdentifier {
            get {
                return null;
            }
        }

        public virtual bool IsAmazonStore {
            get {
                return false;
            }
        }

        public virtual bool IsGoogleStore {
            get {
                return false;
            }
        }

        public virtual bool IsIPhoneStore {
            get {
                return false;
            }
        }

        public virtual bool IsBuildWebGL {
            get {
                return false;
            }
        }

        public virtual bool IsBuildAndroid {
            get {
                return false;
            }
        }

        public virtual bool IsBuildIOS {
            get {
                return false;
            }
        }

        public virtual bool CanOpenApp(string appIdentifier) {
            return false;
        }

        public virtual bool IsReachable {
            get {
                return true;
            }
        }

        public virtual string PlatformIdentifier {
            get {
                return "Editor";
            }
        }

        public virtual float ApiLevel {
            get {
                return 0;
            }
        }

        /// <summary>
        /// The base implementation uses Unity's system copy buffer; the Android override writes
        /// through the plugin instead.
        /// </summary>
        public virtual string ClipboardContents {
            get {
                return GUIUtility.systemCopyBuffer;
            }
            set {
                GUIUtility.systemCopyBuffer = value;
            }
        }

        protected BuildInfo
        buildInfo {
            get {
                if (_buildInfo == null) {
                    _buildInfo = Resources.Load<BuildInfo>("BuildInfo");
                }
                return _buildInfo;
            }
        }
        #endregion

    }

    /// <summary>
    /// Android implementation backed by static calls on a Java plugin class; each string value is
    /// fetched once and cached in the base fields.
    /// </summary>
    private class SystemInfoAndroid : SystemInfoImpl {
        private AndroidJavaClass
        pluginClass;

        public
        SystemInfoAndroid() { }

        #region ISystemDeviceImpl implementation

        protected override
        void Awake() {
            base.Awake();

            // Property getters that call the plugin rely on this having run first.
            pluginClass = new AndroidJavaClass("com.wildcard.core.SystemInfo");
            pluginClass.CallStatic("Initialize");
        }

        public override string
        locale {
            get {
                if (_locale == null) {
                    _locale = pluginClass.CallStatic<string>("SystemLocale");
                }
                return _locale;
            }
        }

        public override SystemInfoManager.DeviceType
        deviceType {
            get {
                if (_deviceType == DeviceType.Uninitialized) {
                    string
                    deviceTypeName = pluginClass.CallStatic<string>("DeviceType");

                    // The plugin's string must match a DeviceType member name exactly. Otherwise
                    // Enum.Parse throws, the value stays Uninitialized, and the next read tries
                    // again.
                    _deviceType = (SystemInfoManager.DeviceType)Enum.Parse(typeof(SystemInfoManager.DeviceType), deviceTypeName);
                }
                return _deviceType;
            }
        }

        public override string
        bundleVersion {
            get {
                if (_bundleVersion == null) {
                    _bundleVersion = pluginClass.CallStatic<string>("FullBundleVersion");
                }
                return _bundleVersion;
            }
        }

        public override string
        bundleIdentifier {
            get {
                if (_bundleIdentifier == null) {
                    _bundleIdentifier = pluginClass.CallStatic<string>("BundleIdentifier");
                }
                return _bundleIdentifier;
            }
        }

        public override string advertisingIdentifier {
            get {
                if (_advertisingIdentifier == null) {
                    _advertisingIdentifier = pluginClass.CallStatic<string>("AdvertisingIdentifier");
                }
                return _advertisingIdentifier;
            }
        }


        bool? isAmazonStore = null;

        public override bool IsAmazonStore {
            get {
                if (!isAmazonStore.HasValue) {

                    // The nullable field marks an answer not yet computed. Outside an Android
                    // device, including the editor, the answer is fixed at false without touching
                    // the plugin.
                    if ((!UnityEngine.Application.isEditor) && (UnityEngine.Application.platform == RuntimePlatform.Android)) {
                        isAmazonStore = pluginClass.CallStatic<bool>("IsPackageFromAmazon");

                    } else {
                        isAmazonStore = false;
                    }

                }

                return isAmazonStore.Value;
            }
        }

        bool? isGooglePlay = null;

        public override bool IsGoogleStore {
            get {
                if (!isGooglePlay.HasValue) {
                    // Google Play is inferred as any install that is not from Amazon, so it reads
                    // true in the editor.
                    isGooglePlay = !IsAmazonStore;
                }
                return isGooglePlay.Value;
            }
        }

        public override bool IsBuildAndroid { get { return true; } }

        public override string
        PlatformIdentifier {
            get {
                // Goes back through the static accessor to the shared instance's IsGoogleStore.
                if (SystemInfoManager.IsGooglePlay) {
                    return "goog";
                } else {
                    return "amzn";
                }
            }
        }

        /// <summary>
        /// The getter returns null, so only writes reach the device clipboard.
        /// </summary>
        public override string ClipboardContents {
            get {
                return null;
            }
            set {
                pluginClass.CallStatic("SetClipboardString", value);
            }
        }

        /// <summary>
        /// Only WiFi or mobile-network reports count. Unknown, the starting value, reads as not
        /// reachable, unlike the base default of true.
        /// </summary>
        public override bool IsReachable {
            get {
                return (lastReachabilty == Reachability.ReachableViaWiFi) ||
                       (lastReachabilty == Reachability.ReachableViaWWAN);
            }
        }

        /// <summary>
        /// Not cached: each read makes a fresh plugin call.
        /// </summary>
        public override float ApiLevel {
            get {
                return pluginClass.CallStatic<float>("GetApiLevel");
            }
        }

        #endregion
    }

    /// <summary>
    /// Created on the first access of any property routed through it; the GameObject is named
    /// SystemInfoManager and persists across scenes.
    /// </summary>
    private static SystemInfoImpl
    s_systemInfoImpl = null;

    private static SystemInfoImpl
    systemInfoImpl {
        get {
            if (s_systemInfoImpl == null) {
                GameObject go = new GameObject("SystemInfoManager");
                s_systemInfoImpl = SystemInfoImpl.Create(go);
            }
            return s_systemInfoImpl;
        }
    }

    /// <summary>
    /// Serialises the diagnostics to JSON, UTF-8 encodes and compresses the text, then
    /// Base64-encodes the bytes so the result is a plain ASCII string.
    /// </summary>
    public static string
    GetDiagnosticInfoCompressed() {
        string
        diagnosticInfo = GetDiagnosticInfo();

        byte[]
        diagnosticInfoBytes = System.Text.Encoding.UTF8.GetBytes(diagnosticInfo);

        return System.Convert.ToBase64String(Compression.Compress(diagnosticInfoBytes));
    }

    public static string
    GetDiagnosticInfo() {
        Dictionary<string, object>
        dictionary = new Dictionary<string, object>();
        dictionary["bundleVersion"] = SystemInfoManager.BundleVersion;
        dictionary["bundleIdentifier"] = SystemInfoManager.BundleIdentifier;
        dictionary["deviceModel"] = UnityEngine.SystemInfo.deviceModel;
        dictionary["unity:deviceType"] = UnityEngine.SystemInfo.deviceType;
        dictionary["deviceType"] = SystemInfoManager.deviceType;
        dictionary["operatingSystem"] = UnityEngine.SystemInfo.operatingSystem;
        dictionary["runtimePlatform"] = UnityEngine.Application.platform;
        dictionary["platform"] = Platform;

        if (!string.IsNullOrEmpty(PlayFabManager.PlayFabId)) {
            dictionary["playFabId"] = PlayFabManager.PlayFabId;
        }

        // StringEnumConverter writes enum values as their names, so deviceType appears as "Phone"
        // rather than 1; playFabId is added only when a non-empty id exists.
        return JsonConvert.SerializeObject(dictionary, Formatting.None,
                                           new Newtonsoft.Json.JsonConverter[] {new StringEnumConverter()});
    }

    public static string
    BundleVersion {
        get {
            return systemInfoImpl.bundleVersion;
        }
    }

    public static string
    BundleIdentifier {
        get {
            return systemInfoImpl.bundleIdentifier;
        }
    }

    public static string
    AdvertisingIdentifier {
        get {
            return systemInfoImpl.advertisingIdentifier;
        }
    }

    /// <summary>
    /// Compares against the platform the app is running on; the overloads return true if any
    /// argument matches.
    /// </summary>
    public static bool
    IsRuntimePlatform(RuntimePlatform platform) {
        return (platform == Application.platform);
    }

    public static bool
    IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2) {
        return IsRuntimePlatform(platform) || IsRuntimePlatform(platform2);
    }

    public static bool
    IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2, RuntimePlatform platform3) {
        return IsRuntimePlatform(platform, platform2) || IsRuntimePlatform(platform3);
    }

    public static string
    Platform {
        get {
            // Defaults to editor, and only runs outside the editor pick a store or platform name;
            // Android splits into amazon or google by the plugin's package check.
            string
            platform = "editor";

            if (!UnityEngine.Application.isEditor) {
                switch (UnityEngine.Application.platform) {
                    case RuntimePlatform.Android:
                        if (SystemInfoManager.IsAmazonStore) {
                            platform = "amazon";
                        } else {
                            platform = "google";
                        }
                        break;

                    case RuntimePlatform.IPhonePlayer:
                        platform = "ios";
                        break;

                    case RuntimePlatform.WebGLPlayer:
                        platform = "facebook";
                        break;

                    default:
                        platform = "unknown";
                        break;
                }
            }

            return platform;
        }
    }

    public static bool
    IsGooglePlay {
        get {
            return systemInfoImpl.IsGoogleStore;
        }
    }

    public static bool
    IsAmazonStore {
        get {
            return systemInfoImpl.IsAmazonStore;
        }
    }

    /// <summary>
    /// Treats any WebGL runtime as the Facebook platform, matching the facebook name that Platform
    /// reports.
    /// </summary>
    public static bool
    IsFacebook {
        get {
            return IsRuntimePlatform(RuntimePlatform.WebGLPlayer);
        }
    }

    public static bool 
    IsBuildWebGL {
        get {
            return systemInfoImpl.IsBuildWebGL;
        }
    }

    public static bool 
    IsBuildIOS {
        get {
            return systemInfoImpl.IsBuildIOS;
        }
    }

    public static bool
    IsBuildAndroid {
        get {
            return systemInfoImpl.IsBuildAndroid;
        }
    }

    /// <summary>
    /// These combine the build flags from the implementation with the actual runtime platform; with
    /// the Android implementation the WebGL and iOS checks are always false.
    /// </summary>
    public static bool
    IsRuntimeWebGL {
        get {
            return IsBuildWebGL && UnityEngine.Application.platform == RuntimePlatform.WebGLPlayer;
        }
    }

    public static bool
    IsRuntimeEditor {
        get {
            return false;
        }
    }

    public static bool
    IsRuntimeIOS {
        get {
            return IsBuildIOS && UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer;
        }
    }

    public static bool
    IsRuntimeAndroid {
        get {
            return IsBuildAndroid && UnityEngine.Application.platform == RuntimePlatform.Android;
        }
    }

    /// <summary>
    /// True only on an Android device whose install is not from Amazon.
    /// </summary>
    public static bool IsRunTimeGooglePlay {
        get {
            return IsRuntimeAndroid && IsGooglePlay;
        }
    }

    public static bool IsRuntimeAmazon {
        get {
            return IsRuntimeAndroid && IsAmazonStore;
        }
    }

    public static DeviceType
    deviceType {
        get {
            return systemInfoImpl.deviceType;
        }
    }

    public static bool
    IsTablet {
        get {
            return deviceType == DeviceType.Tablet;
        }
    }

    public static bool
    IsPhone {
        get {
            return deviceType == DeviceType.Phone;
        }
    }

    public static string
    Locale {
        get {
            return systemInfoImpl.locale;
        }
    }

    public static bool
    CanOpenApp(string appIdentifier) {
        return systemInfoImpl.CanOpenApp(appIdentifier);
    }

    public static string
    PlatformIdentifier {
        get {
            return systemInfoImpl.PlatformIdentifier;
        }
    }

    /// <summary>
    /// Write-only; on Android the text is handed to the plugin's SetClipboardString.
    /// </summary>
    public static string ClipboardContents {
        set {
            systemInfoImpl.ClipboardContents = value;
        }
    }

    #region Connectivity Properties

    public static bool
    IsReachable {
        get {
            return systemInfoImpl.IsReachable;
        }
    }

    /// <summary>
    /// Returns the last value reported through onReachabilityUpdated, or Unknown if none has
    /// arrived yet.
    /// </summary>
    public static Reachability
    CurrentReachability {
        get {
            return systemInfoImpl.lastReachabilty;
        }
    }

    #endregion

    #region Static (Helper) Methods

    public static bool
    IsWidescreenDevice {
        get {
            // A height-to-width ratio below 0.74 counts as widescreen. For example, 1080x1920
            // portrait gives 1.78 and is not widescreen, while 1920x1080 landscape gives 0.5625
            // and is.
            float ratio = ((float)Screen.height) / Screen.width;
            return ratio < 0.74f;
        }
    }


    public static float
    ApiLevel {
        get {
            return systemInfoImpl.ApiLevel;
        }
    }
    #endregion
}
