using Newtonsoft.Json;

// Title internal data "aiPlayerIds", read by the game server; the client keeps it only as parsed.
[JsonObject(MemberSerialization.OptIn)]
public class AIPlayerIDTable
{
}
