/// <summary>
/// Names the turn orders; SeatOrder is zero, so an unset field reads as SeatOrder.
/// </summary>
public enum TurnOrderType
{
	SeatOrder,
	Rotating,
	LowestBalanceFirst
}
