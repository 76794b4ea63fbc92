// Why a store was opened; sent with the store analytics.
public enum StoreTrigger
{
	CannotAfford,
	Skyscraper,
	Debug
}
