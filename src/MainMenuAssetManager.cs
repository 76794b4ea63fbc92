/*
 * Keeps the "coremainmenu" asset bundle loaded across scene changes and serves its assets by name
 * through a static lookup. Awake registers the instance, loads the bundle and indexes every asset
 * under its lowercased name. getAsset reads that index, and OnDestroy unloads the bundle and
 * clears the registration.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AssetBundles;

public class MainMenuAssetManager : MonoBehaviour
{
    private Dictionary<string, Object> assetDict = new Dictionary<string, Object>();
    private AssetBundle bundle;
    private static MainMenuAssetManager sharedManager;

    public static string GetStreamingAssetBundlePath(string bundleName)
    {
        string platformFolderForAssetBundles = Utility.GetPlatformName();
        string assetBundleDirectory = Path.Combine("AssetBundles", platformFolderForAssetBundles);
        assetBundleDirectory = Path.Combine(assetBundleDirectory, bundleName);
        assetBundleDirectory = Path.Combine(Application.streamingAssetsPath, assetBundleDirectory);
        return assetBundleDirectory;
    }

    public static AssetBundle LoadStreamingAssetBundle(string bundleName)
    {
        string assetBundleDirectory = GetStreamingAssetBundlePath(bundleName);
        return AssetBundle.LoadFromFile(assetBundleDirectory);
    }

    void Awake()
    {
        if (sharedManager != null)
        {
            // The old instance's OnDestroy runs immediately and nulls sharedManager, so this
            // instance must be registered afterwards.
            DestroyImmediate(sharedManager);
        }

        sharedManager = this;

        DontDestroyOnLoad(this);

        bundle = LoadStreamingAssetBundle("coremainmenu");
        Object[] assets = bundle.LoadAllAssets();
        for (int i = 0; i < assets.Length; i++)
        {
            // Two assets whose names differ only in case share one key, and the later one in the
            // array wins.
            assetDict[assets[i].name.ToLower()] = assets[i];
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

    public static T getAsset<T>(string name) where T : Object
    {
        // Lowercasing matches the keys stored in Awake; null comes back with no live manager, an
        // unknown name, or an asset not of type T.
        name = name.ToLower();
        if (sharedManager == null) return null;
        if (!sharedManager.assetDict.ContainsKey(name)) return null;
        return sharedManager.assetDict[name] as T;
    }
}
