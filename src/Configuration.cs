using Newtonsoft.Json;

// Title data "configuration": the ad values and the app settings that can change without a release.
[JsonObject(MemberSerialization.OptIn)]
public class Configuration
{
	[JsonProperty]
	public AdConfiguration adConfiguration = new AdConfiguration();

	[JsonProperty]
	public ConfigurationSettings settings;
}
