namespace Stores
{
	// Names of the catalog items' "flagType" custom data.
	public enum StoreFlagID
	{
		Default,
		BestValue,
		MostPopular
	}
}
