/*
 * JSON model for one game mode's settings: ids, starting chips, bank roll, bet limits, players,
 * decks, hands, rounds and timeout.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class GameModeConfig
{
	[JsonProperty]
	public string id;

	[JsonProperty]
	public string buildId;

	[JsonProperty]
	public int[] baseChips;

	[JsonProperty]
	public int baseBankRoll;

	[JsonProperty]
	public int baseMinBet;

	[JsonProperty]
	public int baseMaxBet;

	[JsonProperty]
	public int maxPlayers;

	[JsonProperty]
	public int deckCount;

	/// <summary>
	/// These initializers act as defaults, because Json.NET keeps them when the JSON omits the key.
	/// </summary>
	[JsonProperty]
	public int maxHands = 2;

	[JsonProperty]
	public int[] rounds = { 3, 6 };

	[JsonProperty]
	public int timeout = 30;
}
