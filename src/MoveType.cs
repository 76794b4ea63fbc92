/// <summary>
/// Names the moves of a round; None is zero, so an unset move reads as None.
/// </summary>
public enum MoveType
{
	None,
	Bet,
	EndBets,
	Deal,
	Insurance,
	EndInsurance,
	Hit,
	Stand,
	Double,
	Split,
	FlipCard,
	EndRound,
	GameOver
}
