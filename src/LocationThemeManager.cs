/*
 * Loads the current location's asset bundle from streaming assets in Awake and applies its table
 * background, chip texture, card back and palette to the scene. The palette is exposed statically
 * through the one registered instance and returns null while none is. The turn light, if assigned,
 * takes its color and intensity from the palette. Destroying the manager unloads the bundle and
 * clears the registration.
 */
using System.IO;
using UnityEngine;
using AssetBundles;


public class LocationThemeManager : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer Background;

    [SerializeField]
    Material ChipMaterial;

    [SerializeField]
    Light TurnLight;

    private AssetBundle bundle;

    private LocationPalette palette;
    public static LocationPalette Palette
    {
        get
        {
            if (sharedManager != null)
            {
                return sharedManager.palette;
            }

            return null;
        }
    }

    private static LocationThemeManager sharedManager;

    void Awake()
    {
        if (sharedManager != null)
        {
            // Destroying the previous component runs its OnDestroy at once, which unloads its
            // bundle and nulls sharedManager, so registering this instance must come after.
            DestroyImmediate(sharedManager);
        }

        sharedManager = this;

        string platformFolderForAssetBundles = Utility.GetPlatformName();
        string assetBundleDirectory = Path.Combine("AssetBundles", platformFolderForAssetBundles);

        assetBundleDirectory = Path.Combine(assetBundleDirectory, LocationManager.currentLocation.assetBundle);
        // The resulting path is streamingAssetsPath/AssetBundles/<platform>/<location bundle>, the
        // same layout MainMenuAssetManager.GetStreamingAssetBundlePath builds.
        assetBundleDirectory = Path.Combine(Application.streamingAssetsPath, assetBundleDirectory);

        bundle = AssetBundle.LoadFromFile(assetBundleDirectory);

        Background.sprite = bundle.LoadAsset<Sprite>("Table");
        if (ChipMaterial != null)
        {
            ChipMaterial.mainTexture = bundle.LoadAsset<Texture>("Chip_DIFF");
        }

        CardFactory.SpriteForCardBack = bundle.LoadAsset<Sprite>("CardBack");
        palette = bundle.LoadAsset<LocationPalette>("Palette");
        
        if (TurnLight != null)
        {
            TurnLight.intensity = palette.TurnLightIntensity;
            TurnLight.color = palette.TurnLightColor;
        }
    }

    void OnDestroy()
    {
        if (bundle != null)
        {
            bundle.Unload(true);
        }

        sharedManager = null;
    }
}
