// Counters a game server reports when it shuts down.
public class ServerStats
{
	public int TotalConnections;
	public int TotalDisconnects;
	public int UnexpectedDisconnects;
	public int TotalReconnects;
	public int ForcedReconnects;
	public int TotalPlayfabErrors;
	public bool GameStarted;
	public bool GameCompleted;
}
