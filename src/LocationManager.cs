/*
 * Indexes the locations in PlayFab title data by name and loads one ring sprite per location from
 * a "corerings" asset bundle in streaming assets. One instance is kept across scenes, and the
 * static lookups all go through it, so it must exist before any of them is called. Setup is lazy:
 * the first lookup builds the tables, and if title data is missing they stay null so a later call
 * tries again. Lookups log and return null for empty or unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationManager : MonoBehaviour 
{
    static LocationManager sharedManager;
    static LocationEntry _currentLocation;

    Dictionary<string, LocationEntry> locations; // Key is "Name" of the location to be used for identification
    Dictionary<string, Sprite> locationRings; // Key is "Name" of the location, same as above
    List<string> locationNames;

    private void Awake()
    {
        if (sharedManager == null)
        {
            sharedManager = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Only the duplicate component is destroyed, not its GameObject.
            DestroyImmediate(this);
        }
    }

    void Initialize()
    {
        if (PlayFabManager.TitleData == null ||
            PlayFabManager.TitleData.locations == null)
        {
            Debug.LogError("Failed to initialize LocationManager, title data missing or not initialized");
            return;
        }

        // Built only after the title data check, so a failed setup leaves them null and a later
        // lookup retries.
        locations = new Dictionary<string, LocationEntry>();
        locationRings = new Dictionary<string, Sprite>();
        locationNames = new List<string>();

        LocationEntry[] locationData = PlayFabManager.TitleData.locations;

        string platform = AssetBundles.Utility.GetPlatformName();
        string assetBundleDirectory = System.IO.Path.Combine("AssetBundles", platform);
        assetBundleDirectory = System.IO.Path.Combine(assetBundleDirectory, "corerings");
        // Gives <streamingAssetsPath>/AssetBundles/<platform>/corerings.
        assetBundleDirectory = System.IO.Path.Combine(Application.streamingAssetsPath, assetBundleDirectory);
        AssetBundle bundle = AssetBundle.LoadFromFile(assetBundleDirectory);

        for (int i = 0; i < locationData.Length; i++)
        {
            Debug.LogFormat("Found Location {0}", locationData[i].name);
            // If two entries share a name, the later one wins here but the name is listed twice in
            // locationNames.
            locations[locationData[i].name] = locationData[i];
            locationNames.Add(locationData[i].name);

            // If the bundle did not load, locationRings stays empty, so every ring lookup logs a
            // failure and returns null.
            if(bundle != null)
                locationRings[locationData[i].name] = bundle.LoadAsset<Sprite>(locationData[i].name);
        }
    }

    public static LocationEntry GetLocation(string name)
    {
        if(sharedManager.locations == null)
        {
            sharedManager.Initialize();
        }

        if (sharedManager.locations == null ||
           string.IsNullOrEmpty(name) ||
           !sharedManager.locations.ContainsKey(name))
        {
            Debug.LogErrorFormat("Failed to get location {0}", name);
            return null;
        }

        return sharedManager.locations[name];
    }

    public static LocationEntry currentLocation
    {
        get
        {
            // A found location is cached until set, but a failed lookup returns null uncached, so
            // the next read tries again.
            if (_currentLocation == null)
            {
                if (GameBoardManager.IsFTUEGame)
                {
                    _currentLocation = GetLocation("AtlanticCity");
                }
                else
                {
                    _currentLocation = GetLocation("Practice");
                }
            }
            return _currentLocation;
        }
        set
        {
            _currentLocation = value;
        }
    }


    static public Sprite GetRingSprite()
    {
        return GetRingSprite(currentLocation.name);
    }

    static public Sprite GetRingSprite(string location)
    {
        if (sharedManager.locationRings == null)
            sharedManager.Initialize();

        if (sharedManager.locationRings == null ||
            string.IsNullOrEmpty(location) ||
            !sharedManager.locationRings.ContainsKey(location))
        {
            Debug.LogErrorFormat("Failed to get ring for location {0}", location);
            return null;
        }

        return sharedManager.locationRings[location];
    }

    public static List<string> GetLocationNames()
    {
        // Checks locationRings, but Initialize builds it together with locationNames, so either
        // shows whether setup ran.
        if (sharedManager.locationRings == null)
            sharedManager.Initialize();

        return sharedManager.locationNames;
    }
}
