/*
 * Loads the first bundle asset whose path starts, ignoring case, with assets/resources/ plus the
 * given name; if no path matches, it loads the asset by the plain name.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LoadAssetBundleFromFile : MonoBehaviour
{
    public static UnityEngine.Object GetObjectFromBundle(AssetBundle assetBundle, string name)
    {
        foreach (string assetName in assetBundle.GetAllAssetNames())
        {
            if (assetName.ToLower().StartsWith("assets/resources/" + name.ToLower()))
            {
                return assetBundle.LoadAsset(assetName);
            }
        }
        // fallback if nothing found:
        return assetBundle.LoadAsset(name);
    }
}
