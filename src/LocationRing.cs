/*
 * Once at start, gives the attached image the ring sprite supplied by LocationManager.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class LocationRing : MonoBehaviour
{

    private void Start()
    {
        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        image.sprite = LocationManager.GetRingSprite();
    }
}
