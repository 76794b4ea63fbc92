/*
 * Tints the sprite with the palette's bet circle color at start, and logs an error when no palette
 * is set.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BetCircle : MonoBehaviour
{
	private void Start()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null && LocationThemeManager.Palette != null)
		{
			spriteRenderer.color = LocationThemeManager.Palette.BetCircleColor;
		}
		else
		{
			Debug.LogError("BetCircle: Missing Palette");
		}
	}
}
