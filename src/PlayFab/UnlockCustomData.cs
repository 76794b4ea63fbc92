/*
 * JSON model for an unlock: a level read from key "l", an XP amount and rewards.
 */
using Newtonsoft.Json;

namespace PlayFab
{
	[JsonObject(MemberSerialization.OptIn)]
	public class UnlockCustomData
	{
		[JsonProperty(PropertyName="l")]
		public int level;

		[JsonProperty]
		public int XP;

		[JsonProperty]
		public Rewards rewards;
	}

}
