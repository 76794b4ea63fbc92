using PlayFab.ClientModels;
using Newtonsoft.Json;
using SelbeRen;

#pragma warning disable CS0108

/// <summary>
/// Serializable class for AI play profile based on bets
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BetProfile : AIProfile
{
}

/// <summary>
/// Serializable class for AI play profile based on chat
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ChatProfile : AIProfile
{
    [JsonProperty]
    public string table;

    /// <summary>
    /// The first line is the column header and the first cell of each row is its key.
    /// </summary>
    public CSVTable GetTable()
    {
        // remove headers
        return CSVTable.Parse(table, true, true);
    }
}

/// <summary>
/// Serializable class for AI play profile
/// The AI takes the current attack and defense cards and indexes the configuration table to decide the strategy
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayProfile : AIProfile
{
    [JsonProperty]
    public string table;

    public CSVTable GetTable()
    {
        // remove headers
        return CSVTable.Parse(table, true, true);
    }
}

/// <summary>
/// Serializable class for AI play profile based on delay
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class DelayProfile : AIProfile
{
    [JsonProperty]
    public string table;

    /// <summary>
    /// No row headers, so rows are keyed "2", "3" and so on, and indexedRows is numbered from 0.
    /// </summary>
    public CSVTable GetTable()
    {
        // remove headers
        return CSVTable.Parse(table, true, false);
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class PlayerAIConfiguration {

    [JsonProperty]
    public string cols;

    /// <summary>
    /// Each entry is one line of the AI table, and cols holds the header line.
    /// </summary>
    [JsonProperty]
    public string[] Hard;

    [JsonProperty]
    public string[] Soft;

    [JsonProperty]
    public string[] Pair;
}

/// <summary>
/// Serializable class for BuyinDefinition data
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PracticeGame
{
   [JsonProperty]
   public GameModeConfig gameMode;

   [JsonProperty]
   public BuyinDefinition buyin;
}
