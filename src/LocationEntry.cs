using Newtonsoft.Json;
using UnityEngine;

#pragma warning disable CS0108, CS0659, CS0661, CS0661, CS0660

/// <summary>
/// An entry for the external game network file list
/// Can also be used as a data object that can be written to files
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class LocationEntry
{
    /// <summary>
    ///  Name of the location group
    ///  This should match the keys of buyins to the location group
    /// </summary>
    [JsonProperty]
    public string name;

    /// <summary>
    ///  Name for localized table
    /// </summary>
    [JsonProperty]
    public string nameLocKey;

    /// <summary>
    ///  Name of the sprite to show on handheld buyin
    ///  Located in UICommon atlas
    /// </summary>
    [JsonProperty]
    public string buyinSprite;

    /// <summary>
    /// Path to asset bundle on server
    /// </summary>
    [JsonProperty]
    public string assetBundle;
}
