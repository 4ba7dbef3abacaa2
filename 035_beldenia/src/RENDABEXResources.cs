/*
 * Resolves assets by name for the mapping and door code. Each getter first tries Resources.Load
 * with the requested type; only if that finds nothing and a bundle has been registered does it ask
 * LoadAssetBundleFromFile.GetObjectFromBundle, casting the result to the requested type. The
 * bundle lives in a static property, so one LoadResources call serves every later lookup.
 */
using UnityEngine;

public static class RENDABEXResources
{
    public static AssetBundle AssetResources { get; private set; }

    public static void LoadResources(AssetBundle mappingResources) {
        // A null bundle is ignored, and the previously registered one stays in use.
        if (mappingResources != null) {
            AssetResources = mappingResources;
        }
    }

    public static GameObject GetGameObjectFromResources(string objName) {
        GameObject prefab = null;
        prefab = Resources.Load(objName, typeof(GameObject)) as GameObject;
        if (prefab == null && AssetResources != null) {
            // The as cast turns a bundle asset of another type into null instead of throwing.
            prefab = LoadAssetBundleFromFile.GetObjectFromBundle(AssetResources, objName) as GameObject;
        }

        return prefab;
    }

    public static Material GetMaterialFromResources(string objName) {
        Material myMaterial = null;
        myMaterial = Resources.Load(objName, typeof(Material)) as Material;
        if (myMaterial == null && AssetResources != null) {
            myMaterial = LoadAssetBundleFromFile.GetObjectFromBundle(AssetResources, objName) as Material;
        }

        return myMaterial;
    }

    public static Texture GetTextureFromResources(string objName) {
        Texture myTexture = null;
        myTexture = Resources.Load(objName, typeof(Texture)) as Texture;
        if (myTexture == null && AssetResources != null)
        {
            myTexture = LoadAssetBundleFromFile.GetObjectFromBundle(AssetResources, objName) as Texture;
        }

        return myTexture;
    }
}
