/*
 * Holds server tuning values read from JSON. Json.NET sets only the members present in the JSON,
 * so any omitted field keeps the default shown here.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using SelbeRen;
using UnityEngine;

/// <summary>
/// Class for downloading server value configuration dynamically
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ServerConfig{
    [JsonProperty]
    public int maxIdleTurns = 2;

    [JsonProperty]
    public int maxReconnectTime = 30;

    [JsonProperty]
    public float maxMatchmakingTime = 5f;

    [JsonProperty]
    public float dummyProfileChance = 0.4f;

    /// <summary>
    /// The default of 600 seconds is ten minutes.
    /// </summary>
    [JsonProperty]
    public float maxGameDurationInSeconds = 600;
    [JsonProperty]
    public float RetryCountForCheckBuyin = 1;
    [JsonProperty]
    public float RetryDelayForCheckBuyin = 5;
    [JsonProperty]
    public float AuthDelayForClosedGame = 2;
}
