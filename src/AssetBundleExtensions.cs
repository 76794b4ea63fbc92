/*
 * Extension methods that find scene and asset paths in a loaded AssetBundle by matching the end or
 * a part of each path string. GetScenePath prefers a scene variant for the device class and falls
 * back to the plain scene name, while HasAsset is a true/false wrapper over FindAssetPath.
 */
using System;
using UnityEngine;

public static class AssetBundleExtensions
{
    const string WidescreenSuffix = "-phone";
    const string TabletSuffix = "-tablet";

    public static string GetScenePath(this AssetBundle bundle, string sceneName)
    {
        string[] allScenePaths = bundle.GetAllScenePaths();
        string scenePath = null;

        // The variant depends on the device class. For sceneName "Level1", a widescreen device
        // looks for a path ending in "Level1-phone" and any other device for "Level1-tablet".
        string suffix = null;
        if (SystemInfoManager.IsWidescreenDevice)
        {
            suffix = sceneName + WidescreenSuffix;
        }
        else
        {
            suffix = sceneName + TabletSuffix;
        }

        for (int i = 0; i < allScenePaths.Length; i++)
        {
            string path = allScenePaths[i];
            if (path.EndsWith(suffix))
            {
                scenePath = path;
                break;
            }
        }

        // When no variant matched, the first path ending in the plain name is used; the result
        // stays null if neither pass finds a match.
        if(scenePath == null)
        {
            for (int i = 0; i < allScenePaths.Length; i++)
            {
                string path = allScenePaths[i];
                if (path.EndsWith(sceneName))
                {
                    scenePath = path;
                    break;
                }
            }
        }

        return scenePath;
    }

    public static string FindAssetPath(this AssetBundle assetBundle, string name)
    {
        string path = null;

        if (name != null)
        {
            string[] allAssetNames = assetBundle.GetAllAssetNames();
            foreach (string assetName in allAssetNames)
            {
                // The match is a case-insensitive substring test, so the first asset whose path
                // contains the name anywhere is returned, in the order GetAllAssetNames lists
                // them; a null name skips the search and returns null.
                if (assetName.IndexOf(name, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    path = assetName;
                    break;
                }
            }
        }

        return path;
    }

    public static bool HasAsset(this AssetBundle assetBundle, string name)
    {
        string path = assetBundle.FindAssetPath(name);

        return path != null;
    }
}
