using System;
using Newtonsoft.Json;

/// <summary>
/// Limit of offers within a period
/// Sorts by period, longest first
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class OfferLimit : IComparable
{
	[JsonProperty]
	public float period;

	[JsonProperty]
	public int limit;

	/// <summary>
	/// Comparison is reversed so that sorting puts the longest period first, e.g. 86400 before
	/// 3600.
	/// </summary>
	public int CompareTo(object value)
	{
		var other = value as OfferLimit;

		if(other == null)
		{
			// Comparing with null or a non-OfferLimit throws rather than ordering it.
			throw new ArgumentException();
		}

		return other.period.CompareTo(period);
	}
}
