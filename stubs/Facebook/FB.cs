// Stand-in for the Facebook Unity SDK's FB: Init succeeds, login answers cancelled, Graph calls an error, Canvas.Pay unpaid;
// app events are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // A test's own hook: given "login" (answer {"user_id","access_token"}), "pay" or a Graph query, it returns the raw
        // JSON answer; null keeps the default.
        public static Func<string, string> TestAnswer;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(Action onInitComplete)
        {
            EngineLoop.Defer(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
        }

        /// <summary>
        /// The permissions are ignored here, while the real SDK asks the user for them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            var result = new Result(Ask("login") ?? "{\"cancelled\":true}");
            if (result.Error == null && !result.Cancelled)
                AccessToken.CurrentAccessToken = new AccessToken { UserId = (string)result.ResultDictionary["user_id"], TokenString = (string)result.ResultDictionary["access_token"] };
            Answer(callback, result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // One four-argument overload only, so that FB.API(q, m, cb, null) is not ambiguous.
        public static void API(string query, HttpMethod method, Action<IGraphResult> callback = null, WWWForm formData = null)
        {
            Answer(callback, new Result(Ask(query) ?? "{\"error\":{\"message\":\"Graph API unavailable\",\"type\":\"OAuthException\",\"code\":2500}}"));
        }

        public static void ActivateApp() { Debug.Log("FB: activate app"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB: " + logEvent + " " + valueToSum + " " + string.Join(", ", parameters ?? new Dictionary<string, object>()));
        }

        public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
        {
            Debug.Log("FB: purchase " + amount + " " + currency + " " + string.Join(", ", parameters ?? new Dictionary<string, object>()));
        }

        public static class Canvas
        {
            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, Action<IPayResult> callback)
            {
                Answer(callback, new Result(Ask("pay") ?? "{\"error_code\":1383010,\"error_message\":\"User canceled the order.\"}"));
            }
        }

        public static class Mobile
        {
            /// <summary>
            /// Always cancelled here and never passed to TestAnswer, while the real SDK shows an
            /// invite dialog.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<IResult> callback)
            {
                Answer(callback, new Result("{\"cancelled\":true}"));
            }
        }

        static string Ask(string request) { return TestAnswer == null ? null : TestAnswer(request); }

        static void Answer<T>(Action<T> callback, T result)
        {
            if (callback != null) EngineLoop.Defer(() => callback(result));
        }
    }
}
