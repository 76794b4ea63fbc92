/*
 * Sends game telemetry to both Unity Analytics and Google Analytics from static logging methods.
 * Each method runs its body through SafeInvoke, which skips the call when IsDisabled and logs any
 * exception instead of throwing. Most methods build a Unity custom event from Parameters key/value
 * pairs, and then a Google Analytics event or timing hit tagged with numbered custom dimensions
 * and metrics. Hits go through the serialized googleAnalytics component of the single
 * sharedManager that Awake registers, so an instance must exist before logging works. Awake also
 * routes PlayFab global errors into a logged event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Events;

/// <summary>
/// Casts the enum member to its integer slot and turns the value into a string, so
/// CustomDimensions.ServerPort with 7777 becomes SetCustomDimension(3, "7777"). A null value throws
/// from ToString.
/// </summary>
public static class HitBuilderExtensions {
    public static T SetInstrumentationMetric<T>(this T builder, InstrumentationManager.CustomMetrics metric, object value) where T : HitBuilder<T>
    {
        return builder.SetCustomMetric((int)metric, value.ToString());
    }

    public static T SetInstrumentationDimension<T>(this T builder, InstrumentationManager.CustomDimensions dimension, object value) where T : HitBuilder<T>
    {
        return builder.SetCustomDimension((int)dimension, value.ToString());
    }
}

public class InstrumentationManager : MonoBehaviour {

    /// <summary>
    /// Logging runs when analytics logging is enabled; otherwise it is skipped only when
    /// AppController.IsDebug is true.
    /// </summary>
    public static bool IsDisabled
    {
        get
        {
            if (LocalUserSettings.isAnalyticsLoggingEnabled)
            {
                return false;
            }
            return AppController.IsDebug;
        }
    }
    
    [SerializeField]
    private GoogleAnalyticsV4 googleAnalytics;
    
    private static InstrumentationManager sharedManager;
    
    /// <summary>
    /// The first instance becomes the shared manager and survives scene loads. A later instance
    /// removes only its own component, leaving its GameObject in place.
    /// </summary>
    void Awake()
    {
        if (sharedManager == null) {
            
            sharedManager = this;
            DontDestroyOnLoad(gameObject);
        
            PlayFabEvents pfEvents = PlayFabEvents.Init();
            // Subscribing to the PlayFab global error event reports every failed PlayFab request
            // without handling inside each call.
            pfEvents.OnGlobalErrorEvent += OnPlayFabError;
        } else {
            Debug.LogError("Duplicate instrumentation manager created, destroying the duplicate");
            UnityEngine.Object.DestroyImmediate(this);
        }
    }

    private void OnPlayFabError(PlayFab.SharedModels.PlayFabRequestCommon request, PlayFabError error)
    {
        SafeInvoke(() => {
            // With PLATFORM_ID set to Client, the Unity event ID is API_Client_ERROR, and the hit
            // action is Failed_ followed by the request class name.
            var eventID = string.Format("API_{0}_ERROR", PLATFORM_ID);
            EventHitBuilder hit = new EventHitBuilder()
                            .SetEventCategory(PLATFORM_ID)
                            .SetEventAction(string.Format("Failed_{0}", request.GetType().Name))
                            .SetEventLabel(error.ErrorMessage);
            var args = Parameters();
            args.Add("api", request.GetType().Name);
            // The builder result is reassigned so that the dimension-tagged builder is the one
            // that gets logged.
            hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.API, request.GetType().Name);
            args.Add("errorCode", error.Error.ToString());
            hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ErrorCode, error.Error.ToString());

            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    void OnDestroy()
    {
        // Flushing on destroy sends queued hits before the manager goes away.
        FlushEvents();
    }

    private void FlushEvents()
    {
        googleAnalytics.DispatchHits();
        UnityEngine.Analytics.Analytics.FlushEvents();
    }

    public static void Log() {
        SafeInvoke(() => {
            var eventID = "Name";
            var args = Parameters("key", "value");
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);
        });
    }
    
    /// <summary>
    /// League and error code are optional. Each is added to both the Unity args and the hit only
    /// when present, so a missing league is never dereferenced.
    /// </summary>
    public static void Log_Client_FailedToConnectToServer(string address, int port, GameModeConfig league, int? errorCode = null)
    {
        SafeInvoke(() =>
        {
            var eventID = "Client_FailedToConnectToServer";
            EventHitBuilder hit = new EventHitBuilder()
                        .SetEventCategory(PLATFORM_ID)
                        .SetEventAction("FailedToConnectToServer")
                        .SetEventValue(1)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerURL, address)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerPort, port);
            // Parameters pairs its arguments as key, value, so this yields the entries address and
            // port.
            var args = Parameters("address", address, "port", port);
            if (league != null)
            {
                args.Add("league", league.id);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.LeagueName, league.id);
            }
            if (errorCode.HasValue)
            {
                args.Add("errorCode", errorCode.Value);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ErrorCode, errorCode);
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    /// <summary>
    /// Same shape as the connect failure, under its own event ID and action, so reconnect failures
    /// are counted apart.
    /// </summary>
    public static void Log_Client_FailedToReconnectToServer(string address, int port, GameModeConfig league, int? errorCode = null)
    {
        SafeInvoke(() =>
        {
            var eventID = "Client_FailedToReconnectToServer";
            EventHitBuilder hit = new EventHitBuilder()
                        .SetEventCategory(PLATFORM_ID)
                        .SetEventAction("FailedToReconnectToServer")
                        .SetEventValue(1)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerURL, address)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerPort, port);
            var args = Parameters("address", address, "port", port);
            if (league != null)
            {
                args.Add("league", league.id);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.LeagueName, league.id);
            }
            if (errorCode.HasValue)
            {
                args.Add("errorCode", errorCode.Value);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ErrorCode, errorCode);
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    /// <summary>
    /// Like the connect failures, but the hit also carries a free-text label.
    /// </summary>
    public static void Log_Client_LostConnectionToServer(string address, int port, GameModeConfig league, string label, int? errorCode = null)
    {
        SafeInvoke(() => {
            var eventID = "Client_LostConnectionToServer";
            EventHitBuilder hit = new EventHitBuilder()
                        .SetEventCategory(PLATFORM_ID)
                        .SetEventAction("LostConnectionToServer")
                        .SetEventLabel(label)
                        .SetEventValue(1)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerURL, address)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ServerPort, port);
            var args = Parameters("address", address, "port", port);
            if (league != null) {
                args.Add("league", league.id);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.LeagueName, league.id);
            }
            if (errorCode.HasValue) {
                args.Add("errorCode", errorCode.Value);
                hit = hit.SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ErrorCode, errorCode);
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    /// <summary>
    /// Reported only to Google Analytics; no Unity custom event is sent.
    /// </summary>
    public static void Log_Client_Matchmaking_Api_Failure(PlayFabErrorCode errorCode)
    {
        SafeInvoke(() => {
            EventHitBuilder hit = new EventHitBuilder()
                        .SetEventCategory(PLATFORM_ID)
                        .SetEventAction("Matchmaking_Api_Failure")
                        .SetEventLabel(errorCode.ToString())
                        .SetEventValue(1);

            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    public enum KickReason {
        Idle_Turns,
        Idle_Time,
        Wrong_PlayerID,
        Failed_Auth,
        Game_Started,
        Game_Over,
        Bad_Ticket,
        Playfab_Error,
        Bad_Buyin,
        Game_Full,
        Not_Ready,
    }

    /// <summary>
    /// The enum name goes into both the Unity args and the hit label, so renaming a KickReason
    /// member changes the reported value.
    /// </summary>
    public static void Log_Server_ClientKicked(KickReason reason)
    {
        SafeInvoke(() => {
            var eventID = "Server_ClientKicked";
            var args = Parameters("reason", reason.ToString());
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Server")
                        .SetEventAction("ClientKicked")
                        .SetEventLabel(reason.ToString())
                        .SetEventValue(1));
        });
    }

    public static void Log_Server_InitializationStart()
    {
        SafeInvoke(() => {
            var eventID = "Server_InitializationStart";
            UnityEngine.Analytics.Analytics.CustomEvent(eventID);

            sharedManager.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Server")
                        .SetEventAction("InitializationStart")
                        .SetEventValue(1));
        });
    }

    public static void Log_Server_InitializationComplete(float time)
    {
        SafeInvoke(() => {
            var eventID = "Server_InitializationComplete";
            var args = Parameters("time", time);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            // Seconds become whole milliseconds by truncation, so 1.2345 s is sent as 1234 ms.
            sharedManager.googleAnalytics.LogTiming(new TimingHitBuilder()
                        .SetTimingCategory("Server")
                        .SetTimingInterval((long)(time * 1000))
                        .SetTimingName("InitializationComplete"));
        });
    }

    public static void Log_Server_BinaryStartTime(float time)
    {
        SafeInvoke(() => {
            var eventID = "Log_Server_BinaryStartTime";
            var args = Parameters("time", time);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogTiming(new TimingHitBuilder()
                        .SetTimingCategory("Server")
                        .SetTimingInterval((long)(time * 1000))
                        .SetTimingName("BinaryStartTime"));
        });
    }

    public static void Log_Server_BinaryListenTime(float time)
    {
        SafeInvoke(() => {
            var eventID = "Log_Server_BinaryListenTime";
            var args = Parameters("time", time);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            sharedManager.googleAnalytics.LogTiming(new TimingHitBuilder()
                        .SetTimingCategory("Server")
                        .SetTimingInterval((long)(time * 1000))
                        .SetTimingName("BinaryListenTime"));
        });
    }

    /// <summary>
    /// Numbering starts at 1 and each later member follows on, so the int cast gives
    /// TotalConnections 2 through ForcedReconnects 9. Reordering the members changes which metric
    /// slot receives which data.
    /// </summary>
    public enum CustomMetrics {
        NumberOfClients = 1,
        TotalConnections,
        TotalDisconnects,
        TotalReconnects,
        TotalPlayfabErrors,
        GameCompleted,
        GameStarted,
        UnexpectedDisconnects,
        ForcedReconnects,
    }
    
    public static void Log_Server_GameStarted(float time, int clients)
    {
        SafeInvoke(() => {
            var eventID = "Server_GameStarted";
            var args = Parameters("time", time, "clients", clients);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            var timingHit = new TimingHitBuilder()
                        .SetTimingCategory("Server")
                        .SetTimingName("GameStarted")
                        .SetTimingInterval((long)(time * 1000))
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.NumberOfClients, clients);
            sharedManager.googleAnalytics.LogTiming(timingHit);
        });
    }

    /// <summary>
    /// The boolean stats go into the Unity args as they are, but become metrics of 1 or 0 on the
    /// hit. The hit also carries UnexpectedDisconnects and ForcedReconnects, which the Unity args
    /// do not.
    /// </summary>
    public static void Log_Server_Shutdown(float time, ServerStats stats)
    {
        SafeInvoke(() => {
            var eventID = "Server_Shutdown";
            var args = Parameters("time", time,
                                "TotalConnections", stats.TotalConnections, 
                                "TotalDisconnects", stats.TotalDisconnects, 
                                "TotalReconnects", stats.TotalReconnects, 
                                "TotalPlayfabErrors", stats.TotalPlayfabErrors, 
                                "GameCompleted", stats.GameCompleted, 
                                "GameStarted", stats.GameStarted);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);
            
            sharedManager.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Server")
                        .SetEventAction("Shutdown")
                        .SetEventValue(1)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.TotalConnections, stats.TotalConnections)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.TotalDisconnects, stats.TotalDisconnects)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.UnexpectedDisconnects, stats.UnexpectedDisconnects)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.TotalReconnects, stats.TotalReconnects)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.ForcedReconnects, stats.ForcedReconnects)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.TotalPlayfabErrors, stats.TotalPlayfabErrors)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.GameCompleted, stats.GameCompleted ? 1 : 0)
                        .SetInstrumentationMetric(InstrumentationManager.CustomMetrics.GameStarted, stats.GameStarted ? 1 : 0));

            // Flushed at once, so the shutdown event is sent right away instead of waiting for a
            // later dispatch.
            sharedManager.FlushEvents();
        });
    }

    public static void Log_Server_NetworkError(float time, int errorCode)
    {
        SafeInvoke(() => {
            var eventID = "Server_NetworkError";
            var args = Parameters("time", time, "errorCode", errorCode);
            UnityEngine.Analytics.Analytics.CustomEvent(eventID, args);

            var hit = new EventHitBuilder()
                        .SetEventCategory("Server")
                        .SetEventAction("NetworkError")
                        .SetEventValue(1)
                        .SetInstrumentationDimension(InstrumentationManager.CustomDimensions.ErrorCode, errorCode);
            
            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    public static void Log_Server_FatalLogError(string gameID)
    {
        SafeInvoke(() => {
            var hit = new EventHitBuilder()
                        .SetEventCategory("Server")
                        .SetEventAction("FatalLogError")
                        .SetEventValue(1)
                        .SetEventLabel(gameID);
            
            sharedManager.googleAnalytics.LogEvent(hit);
        });
    }

    /// <summary>
    /// The dimension slots are fixed explicitly from 1 to 5, and these numbers are what
    /// SetCustomDimension receives.
    /// </summary>
    public enum CustomDimensions {
        ErrorCode = 1,
        ServerURL = 2,
        ServerPort = 3,
        LeagueName = 4,
        API = 5,
    }

    /// <summary>
    /// Used as the category for client-side hits and inside the PlayFab error event ID; server
    /// events use the literal Server instead.
    /// </summary>
    private const string PLATFORM_ID = "Client";

    /// <summary>
    /// Builds a dictionary from alternating key and value arguments, so ("time", 2.5f, "clients",
    /// 4) gives time 2.5 and clients 4. An odd count logs an error and returns null, and a caller's
    /// next Add then throws inside SafeInvoke, where it is only logged. A key that is not a string
    /// fails the cast, and a repeated key makes Add throw.
    /// </summary>
    public static Dictionary<string, object> Parameters(params object[] args) {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (args.Length % 2 != 0) {
            Debug.LogError("InstrumentationManager Error: Parameters requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2) {
            parameters.Add((string)args[i], args[i+1]);
        }
        return parameters;
    }

    /// <summary>
    /// String-only counterpart of Parameters, with the same handling of an odd count and of a
    /// repeated key.
    /// </summary>
    public static Dictionary<string, string> StringParameters(params string[] args) {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        if (args.Length % 2 != 0) {
            Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length-1; i+=2) {
            parameters.Add(args[i], args[i+1]);
        }
        return parameters;
    }

    /// <summary>
    /// Runs a log at most once per PlayFab flag key, log_ followed by the name. The flag is set
    /// before the call, so a log that is disabled or throws is still marked as done and never
    /// retried.
    /// </summary>
    private static void SafeInvokeOnce(string name, Action log)
    {
        var key = "log_" + name;
        if (!PlayFabManager.GetFlag(key))
        {
            PlayFabManager.SetFlag(key);
            SafeInvoke(log);
        }
    }

    /// <summary>
    /// Every logging method funnels through here. Nothing runs while IsDisabled is true, and
    /// exceptions are logged rather than thrown to the caller. That includes those raised by a null
    /// sharedManager or googleAnalytics reference.
    /// </summary>
    private static void SafeInvoke(Action method)
    {
        if (IsDisabled)
        {
            return;
        }

        try
        {
            method();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
}
