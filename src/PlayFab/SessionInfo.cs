/*
 * Holds player session statistics for Json.NET, serializing only the fields marked JsonProperty;
 * experienceLevel starts at 1.
 */
using System;
using Newtonsoft.Json;

namespace PlayFab {
	[JsonObject(MemberSerialization.OptIn)]
	public class SessionInfo {
		[JsonProperty]
		public int count;
		[JsonProperty]
		public DateTime firstSession;
		[JsonProperty]
		public DateTime lastSession;
		[JsonProperty]
		public int experiencePoints;
		[JsonProperty]
		public int experienceLevel = 1;
	}
}
