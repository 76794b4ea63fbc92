// Stand-in for the PlayFab client SDK: settings, errors, the global error event and the Android push plug-in.
using System;
using System.Collections.Generic;

namespace PlayFab
{
    public enum WebRequestType { UnityWww }

    public static class PlayFabSettings
    {
        public static string TitleId;
        public static WebRequestType RequestType;
        public static bool CompressApiData = true;
    }

    public enum PlayFabErrorCode
    {
        AccountBanned, AccountNotFound, InsufficientFunds, InvalidParams, ItemNotFound, LinkedAccountAlreadyClaimed,
        NotAuthenticated, ProfaneDisplayName, ReceiptAlreadyUsed, UsernameNotAvailable, Unknown
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public override string ToString() { return Error + ": " + ErrorMessage; }
    }

    // Google Cloud Messaging on this device: registration becomes ready after Init, and the token is one made here.
    public static class PlayFabGoogleCloudMessaging
    {
        static readonly string s_token = Guid.NewGuid().ToString("N");

        public static event Action<bool> _RegistrationReadyCallback;
        public static event Action<string, string> _RegistrationCallback;

        public static void GetToken() { UnityEngine.EngineLoop.Defer(() => _RegistrationCallback?.Invoke(s_token, null)); }

        internal static void Ready() { UnityEngine.EngineLoop.Defer(() => _RegistrationReadyCallback?.Invoke(true)); }
    }

    public static class PlayFabAndroidPlugin
    {
        public static void Init(string googleProjectId)
        {
            UnityEngine.Debug.Log("PlayFabAndroidPlugin.Init: " + googleProjectId);
            // Only logs and reports push registration ready on a later frame, whereas the PlayFab
            // SDK's Android plug-in starts its native push service here.
            PlayFabGoogleCloudMessaging.Ready();
        }
    }
}

namespace PlayFab.Json { internal class Marker { } }

namespace PlayFab.Events
{
    public class PlayFabEvents
    {
        static readonly PlayFabEvents s_instance = new PlayFabEvents();

        public event Action<SharedModels.PlayFabRequestCommon, PlayFabError> OnGlobalErrorEvent;

        public static PlayFabEvents Init() { return s_instance; }

        internal static void RaiseError(SharedModels.PlayFabRequestCommon request, PlayFabError error)
        {
            s_instance.OnGlobalErrorEvent?.Invoke(request, error);
        }
    }
}
