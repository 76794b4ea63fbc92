// Stand-in for the Facebook Unity SDK's access token, HttpMethod and result types (read from the raw JSON answer).
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST }

    /// <summary>
    /// Holds only the user id and token string; the real SDK's token also carries its expiry and
    /// permissions.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IPayResult : IResult { long? ErrorCode { get; } }

    // Not public: PlayFab.ClientModels.LoginResult would clash with an SDK type of that name.
    internal class Result : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public long? ErrorCode { get; private set; }

        public Result(string raw)
        {
            RawResult = raw;
            ResultDictionary = Json.Deserialize(raw) as IDictionary<string, object> ?? new Dictionary<string, object>();
            object value;
            if (ResultDictionary.TryGetValue("error", out value))
            {
                var error = value as IDictionary<string, object>;
                Error = error == null ? Convert.ToString(value) : Convert.ToString(error["message"]);
            }
            if (ResultDictionary.TryGetValue("error_code", out value))
            {
                ErrorCode = Convert.ToInt64(value);
                Error = Convert.ToString(ResultDictionary["error_message"]);
            }
            Cancelled = (ResultDictionary.TryGetValue("cancelled", out value) && Equals(value, true)) || ErrorCode == 1383010;
        }
    }
}
