/*
 * JSON model for a catalog item's custom data: promo, image, crossout text, flag type and a list
 * of flags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PlayFab
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CatalogItemCustomData
	{
		[JsonProperty]
		public string promo;

		[JsonProperty]
		public string image;

		[JsonProperty]
		public string crossoutText;

		[JsonProperty]
		public string flagType;

		[JsonProperty]
		public string[] flags;

		public static CatalogItemCustomData Parse(string json)
		{
			// A null string returns null without calling Json.NET, so an item with no custom data
			// gives null here.
			return (json == null) ? null : JsonConvert.DeserializeObject<CatalogItemCustomData>(json);
	 	}
	}
}
