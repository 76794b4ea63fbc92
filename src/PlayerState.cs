/// <summary>
/// A player is Active, zero and so the default, or Eliminated, one.
/// </summary>
public enum PlayerState
{
	Active = 0,
	Eliminated
}
