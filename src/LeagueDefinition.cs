/*
 * Json.NET reads and writes a league as its id alone, because opt-in serialization skips every
 * unmarked member.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class LeagueDefinition
{
	[JsonProperty]
	public string id;
}
