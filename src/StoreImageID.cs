namespace Stores
{
	// Names of the catalog items' "image" custom data.
	public enum StoreImageID
	{
		Default,
		Chips1,
		Chips2,
		Chips3,
		Chips4,
		Chips5,
		Chips6
	}
}
