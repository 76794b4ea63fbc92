/// <summary>
/// Names the kinds of store; None is zero, so an unset field reads as None.
/// </summary>
public enum StoreType
{
	None,
	Soft,
	Hard
}
