/*
 * Shape of a news entry read from JSON: a location, a blocking flag, a message and a retry button
 * title.
 */
using Newtonsoft.Json;
using SelbeRen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For title news
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class TitleNewsBody
{
    [JsonProperty]
    public string location;

    [JsonProperty]
    public bool blocking;

    [JsonProperty]
    public string message;

    [JsonProperty]
    public string retryButtonTitle;
}
