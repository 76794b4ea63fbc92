/*
 * Maps Facebook SDK login, pay and graph results into one FacebookError shape, returning null when
 * the result reports no error. Graph errors are rebuilt field by field from JSON, while login and
 * pay errors fill only message and, for pay, code.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// OptIn means only members marked JsonProperty are read or written, so a new field needs the
/// attribute.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class FacebookError
{
    [JsonProperty]
    public string message;
    [JsonProperty]
    public string type;
    [JsonProperty]
    public int code;
    [JsonProperty]
    public int error_subcode;
    [JsonProperty]
    public string error_subtitle;
    [JsonProperty]
    public string error_user_msg;
    [JsonProperty]
    public string fbtrace_id;

    public static FacebookError FromResult(Facebook.Unity.ILoginResult result)
    {
        FacebookError error = null;
        if (result.Error != null)
        {
            error = new FacebookError();
            // The message comes from the dictionary's error entry rather than result.Error, and
            // the other fields keep their defaults.
            error.message = (string)result.ResultDictionary["error"];
        }

        return error;
    }

    /// <summary>
    /// Returns null on success. Convert.ToInt32 gives a zero code when ErrorCode is null.
    /// </summary>
    public static FacebookError FromResult(Facebook.Unity.IPayResult result)
    {
        FacebookError error = null;
        if (result.Error != null)
        {
            error = new FacebookError();
            error.code = Convert.ToInt32(result.ErrorCode);
            error.message = result.Error;
        }

        return error;
    }

    public static FacebookError FromResult(Facebook.Unity.IGraphResult result)
    {
        FacebookError error = null;

        if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("error"))
        {
            // Round-tripping through JSON matches keys such as error_subcode to the same-named
            // fields.
            var errorJson = JsonConvert.SerializeObject(result.ResultDictionary["error"]);
            error = JsonConvert.DeserializeObject<FacebookError>(errorJson);
        }
        else if (result.Error != null)
        {
            error = new FacebookError();
            error.message = result.Error;
        }

        return error;
    }
}
