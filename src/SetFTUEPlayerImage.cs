/*
 * In first-time games only, sets the two profiles' pictures from an A/B test image set, and gives
 * the second profile a location ring.
 */
using UnityEngine;

public class SetFTUEPlayerImage : MonoBehaviour
{
	[SerializeField]
	private PlayerProfileController[] profiles;
	[SerializeField]
	private Sprite[] profile1Sprites;
	[SerializeField]
	private Sprite[] profile2Sprites;

	void Awake()
	{
		if (!GameBoardManager.IsFTUEGame)
		{
			Destroy(this);
		}
	}
	void Start()
	{
		int imageSet = ABTestManager.FTUEPlayerImageSet();
		// An index past the end of profile1Sprites falls back to set 0.
		if (imageSet >= profile1Sprites.Length)
		{
			imageSet = 0;
		}

		profiles[0].SetPicture(profile1Sprites[imageSet]);
		profiles[1].SetPicture(profile2Sprites[imageSet]);

		profiles[1].SetRing(LocationManager.GetRingSprite("AtlanticCity"));
	}
}
