/*
 * Holds a test definition read from JSON through opt-in serialization: its names, a new-users-only
 * flag and an array of buckets, each pairing a name with an untyped value. Lookups by index check
 * the range, log a failure and return a fallback instead of throwing.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class ABTest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Bucket
	{
		[JsonProperty]
		public string name;

		[JsonProperty]
		public object value;
	}

	[JsonProperty]
	public string name;

	[JsonProperty]
	public string shortName;

	[JsonProperty]
	public Bucket[] buckets;

    [JsonProperty]
    public bool newUsersOnly;

	public int NumberOfBuckets
	{
		get
		{
			// A missing bucket array counts as zero buckets, not as an error.
			return buckets == null ? 0 : buckets.Length;
		}
	}

	public string NameForBucket(int index)
	{
		// An out-of-range index, for example 3 in a three-bucket test, logs an error and yields
		// "Unknown".
		if(index >= buckets.Length || index < 0)
		{
			Debug.LogErrorFormat("Failed to get bucket {0} from test {1}", index, name);
			return "Unknown";
		}

		return buckets[index].name;
	}

	public object ValueForBucket(int index)
	{
        // A negative index returns null without logging, unlike an index past the end, which logs
        // before returning null.
        if (index < 0)
        {
            return null;
        }
		if(index >= buckets.Length)
		{
			Debug.LogErrorFormat("Failed to get bucket {0} from test {1}", index, name);
			return null;
		}

		return buckets[index].value;
	}
}
