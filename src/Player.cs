/*
 * Holds one seat's serialized state: identity, rank, bankroll, insurance, hands, its own deck,
 * type, state and statistics. buyinID has no JsonProperty, so it is lost when a player is
 * round-tripped through JSON. The is-flags are derived from playerId, playerType and playerState.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class Player
{
    [JsonProperty] public int playerId;
    [JsonProperty] public int rank;
    [JsonProperty] public string playerName;
    [JsonProperty] public string playFabID;
    public string buyinID;
    [JsonProperty] public int bankroll;
    [JsonProperty] public int insurance;
    [JsonProperty] public PlayerHands hands;
    [JsonProperty] public PlayerType playerType;
    [JsonProperty] public PlayerState playerState;
    /// <summary>
    /// Each player has their own deck.
    /// </summary>
    /// <value>The deck.</value>
    [JsonProperty] public Deck deck;
    [JsonProperty] public PlayerStats statistics = new PlayerStats();

    /// <summary>
    /// Json.NET uses this constructor. It skips the setup done by the other constructors, so hands
    /// comes only from the JSON. The statistics initializer still runs.
    /// </summary>
    [JsonConstructor]
    protected Player() { }
    public Player( int playerId, PlayerType playerType )
    {
        this.playerId = playerId;
        hands = new PlayerHands();
        this.playerType = playerType;
    }
    /// <summary>
    /// Creates an AI player with a starting bankroll. The chained constructor creates an empty hand
    /// list.
    /// </summary>
    public Player( int playerId, int bankroll ) : this( playerId, PlayerType.AI )
    {
        this.bankroll = bankroll;
    }

    public void ClearHands()
    {
        hands.Clear();
    }

    public bool isDealer
    {
        get { return Move.DealerPlayerId == playerId; }
    }

    public bool isEliminated
    {
        get { return playerState == PlayerState.Eliminated; }
    }

    public bool isInteractivePlayer
    {
        get { return playerType == PlayerType.Interactive; }
    }

    public bool isAIPlayer
    {
        get { return playerType == PlayerType.AI; }
    }
}
