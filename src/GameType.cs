/// <summary>
/// Names the game kinds; PlayLocal is zero, the default for an unset field.
/// </summary>
public enum GameType
{
	PlayLocal,
	PlayRemote,
	Server,
	Uber,
	Unfair,
	Watch,
	Insurance,
	InsuranceDealer21,
	InsurancePlayer21,
	Splitsville
}
