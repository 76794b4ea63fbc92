/*
 * JSON model holding a priority, an array of weights and an aiOnly flag.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class HotStreakCustomData {
	[JsonProperty]
	public int priority;

	[JsonProperty]
	public int[] weights;

	[JsonProperty]
	public bool aiOnly;
}
