/*
 * Shows a finishing-position sprite on the attached Image, chosen by rank; a rank of 0 hides the
 * image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GameRankController : MonoBehaviour
{
    [SerializeField] Sprite[] positionImages;
    Image image;

    void Awake() {
        image = GetComponent<Image>();
        // The image is hidden until a rank is set.
        currentRank = 0;
    }

    /// <summary>
    /// Rank is write-only and must lie between 0 and positionImages.Length; rank 1 shows
    /// positionImages[0] and rank 3 shows positionImages[2].
    /// </summary>
    public int currentRank { 
        set { 
            if (value == 0) {
                image.enabled = false;
            } else {
                image.enabled = true;
                image.sprite = positionImages[value - 1];
            }
        } 
    }
}
