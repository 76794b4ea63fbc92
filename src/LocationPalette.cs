/*
 * Per-location colors for the bet circle and turn light, loaded from each location's asset bundle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Palette", menuName = "Location/LocationPalette", order = 1)]
public class LocationPalette : ScriptableObject
{
    public Color BetCircleColor;

    [Header("Turn Light")]
    public Color TurnLightColor = Color.white;
    public float TurnLightIntensity = 3f;
}
