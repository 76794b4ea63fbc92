/// <summary>
/// Names the kinds of player; None is zero, so an unset field reads as None.
/// </summary>
public enum PlayerType
{
	None,
	Dealer,
	AI,
	Interactive
}
