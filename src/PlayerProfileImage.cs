/*
 * Shows the profile sprite from FacebookManager on the sibling Image, once at start if signed in
 * and again on each update notification until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PlayerProfileImage : MonoBehaviour
{
	void Start()
	{
		if (FacebookManager.IsSignedIn)
		{
			UpdatePlayerImage();
		}

		NotificationManager.AddObserver("fm:UserProfilePictureUpdated", (n) => UpdatePlayerImage());
	}

	private void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}

	private void UpdatePlayerImage()
	{
		// A null sprite leaves the current image in place.
		Sprite playerSprite = FacebookManager.ProfileSprite;
		if (playerSprite != null)
		{
			GetComponent<Image>().sprite = playerSprite;
		}
	}
}
