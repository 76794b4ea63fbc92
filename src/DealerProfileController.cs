/*
 * A player profile variant that declares an empty Start.
 */
using UnityEngine;

public class DealerProfileController : PlayerProfileController
{
	void Start()
	{
	}
}
