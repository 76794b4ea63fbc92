// Why an offer dialog was asked for; sent with the offer analytics.
public enum SpecialOfferTrigger
{
	FirstGrant,
	Debug,
	Skyscraper,
	LongSession,
	LeaveStore,
	LowCurrency,
	CouldntMatchmakeIntoL1
}
