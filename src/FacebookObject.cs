/*
 * Json.NET models for Facebook product and payment data, plus a sign-in result type.
 * FacebookPurchase, FacebookPurchaseData and FacebookPrice are filled from JSON. FromResult turns
 * a pay result into a FacebookPurchaseResponse, or into null whenever the result carries an error.
 * FacebookSigninResult folds an optional error and a cancel flag into success, cancelled and error
 * states.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

[JsonObject]
public class FacebookObject
{
    [JsonProperty]
    public string id;
}

/// <summary>
/// Opt-in serialization means only fields marked [JsonProperty] are read or written, so catalogItem
/// stays out of the JSON and has to be set in code.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchase : FacebookObject
{
    [JsonProperty]
    public string title;
    [JsonProperty]
    public string titlePlural;
    [JsonProperty]
    public string description;
    [JsonProperty]
    public string type;
    [JsonProperty]
    public string url;
    [JsonProperty]
    public List<FacebookImage> images;
    [JsonProperty]
    public FacebookPurchaseData data;
    public PlayFab.ClientModels.CatalogItem catalogItem;
}

[JsonObject]
public class FacebookPurchaseData
{
    /// <summary>
    /// The snake_case JSON names are mapped onto these C# field names.
    /// </summary>
    [JsonProperty(PropertyName = "plural_title")]
    public string pluralTitle;
    [JsonProperty(PropertyName = "is_product_shareable")]
    public bool isSharable;
    [JsonProperty(PropertyName = "price")]
    public List<FacebookPrice> prices;
}

[JsonObject]
public class FacebookPrice
{
    [JsonProperty]
    public float amount;
    [JsonProperty]
    public string currency;
}

[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchaseResponse
{
    [JsonProperty]
    public string payment_id;
    [JsonProperty]
    public float amount;
    [JsonProperty]
    public string currency;

    public enum PurchaseStatus
    {
        initiated,

        completed
    }

    [JsonProperty]
    public PurchaseStatus status;

    [JsonProperty]
    public string signed_request;

    /// <summary>
    /// Returns null when result.Error is set, so callers must null-check the result. Otherwise it
    /// parses RawResult, and StringEnumConverter lets status arrive as a name such as completed
    /// rather than as a number.
    /// </summary>
    public static FacebookPurchaseResponse FromResult(IPayResult result)
    {
        FacebookPurchaseResponse response = null;
        if (result.Error == null)
        {
            response = JsonConvert.DeserializeObject<FacebookPurchaseResponse>(result.RawResult, new JsonConverter[] { new Newtonsoft.Json.Converters.StringEnumConverter() });
        }

        return response;
    }
}

public class FacebookSigninResult
{
    public FacebookError error;
    public bool IsCancelled;

    /// <summary>
    /// Only error code 190 counts as an invalid token; any other code is a plain error.
    /// </summary>
    public bool IsInvalidToken { get { return error != null && error.code == 190; } }

    public bool IsError { get { return error != null; } }
    public string ErrorMessage { get { return error == null ? null : error.message; } }

    /// <summary>
    /// A cancelled result has no error, yet it is still not a success, so IsSuccess, IsError and
    /// IsCancelled split the results three ways.
    /// </summary>
    public bool IsSuccess { get { return error == null && !IsCancelled; } }

    public static FacebookSigninResult ResultWithSuccess()
    {
        return new FacebookSigninResult();
    }

    public static FacebookSigninResult ResultWithError(FacebookError error)
    {
        return new FacebookSigninResult() { error = error };
    }

    public static FacebookSigninResult ResultWithCancelled()
    {
        return new FacebookSigninResult() { IsCancelled = true };
    }

    /// <summary>
    /// Wraps a bare message in a new FacebookError with only its message set, for failures that
    /// have no Facebook error object.
    /// </summary>
    public static FacebookSigninResult ResultWithError(string error)
    {
        FacebookSigninResult result = new FacebookSigninResult();
        result.error = new FacebookError();
        result.error.message = error;
        return result;
    }
}
