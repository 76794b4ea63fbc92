using System;

namespace Mastery
{
	// A mastery bundle's custom data: the points each mastery level of the location costs.
	[Serializable]
	public class Map
	{
		public int[] unlockCosts;
	}
}
