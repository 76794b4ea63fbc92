/*
 * JSON model for default settings: named A/B test definitions, plus two lists of integer levels.
 * Because serialization is OptIn, only fields marked JsonProperty are read or written. Each nested
 * class maps its fields to JSON keys of the same name, except where a PropertyName is given.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class DefaultSettings
{
    [JsonProperty]
    public ABTests abTests;

    [JsonProperty]
    public LevelEvents levelEvents;
}

/// <summary>
/// Holds one definition per test, each read from the JSON key of the same name. A test missing from
/// the JSON leaves its field null.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ABTests
{
    [JsonProperty]
    public ABTestDefinition mastery;

    [JsonProperty]
    public ABTestDefinition unlockTable;

    [JsonProperty]
    public ABTestDefinition offerTable;

    [JsonProperty]
    public ABTestDefinition ftueAllowSkip;

    [JsonProperty]
    public ABTestDefinition gameOverShowPlayAgain;

    [JsonProperty]
    public ABTestDefinition ftueCharacter;

    [JsonProperty]
    public ABTestDefinition ftuePlayerImageSet;

    [JsonProperty]
    public ABTestDefinition ftueBuyinId;

    [JsonProperty]
    public ABTestDefinition configVariant;

    [JsonProperty]
    public ABTestDefinition currencyDripTable;
}

[JsonObject(MemberSerialization.OptIn)]
public class ABTestDefinition
{
    [JsonProperty]
    public string name;
    
    /// <summary>
    /// The JSON key is "default", which is a C# keyword, so the field takes another name. Because
    /// it is typed object, its runtime type depends on the JSON value Json.NET reads.
    /// </summary>
    [JsonProperty(PropertyName = "default")]
    public object defaultValue;
}

[JsonObject(MemberSerialization.OptIn)]
public class LevelEvents
{
    [JsonProperty]
    public System.Collections.Generic.List<int> appsFlyerLevels;

    [JsonProperty]
    public System.Collections.Generic.List<int> facebookLevels;
}
