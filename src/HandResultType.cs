/// <summary>
/// Names how a hand ends; Win is zero, the default for an unset field.
/// </summary>
public enum HandResultType
{
	Win,
	Loss,
	Push,
	Bust,
	Blackjack,
	Insurance,
	EvenMoney
}
