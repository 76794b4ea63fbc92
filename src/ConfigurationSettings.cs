using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ConfigurationSettings
{
	// Builds older than this are sent to appDownloadUrl.
	[JsonProperty]
	public string MinBundleVersion;

	[JsonProperty]
	public string appDownloadUrl;

	// Players who have spent up to this many dollars still see ads.
	[JsonProperty]
	public double DisableAdsSpendThreshold;

	// Seconds of play before the long-session offer may show.
	[JsonProperty]
	public float specialOfferSessionLengthThreshold;

	[JsonProperty]
	public OfferLimit[] specialOfferRateLimits;

	[JsonProperty]
	public PracticeGame practiceGame;
}
