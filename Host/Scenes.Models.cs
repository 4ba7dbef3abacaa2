using Mirror;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Loader;
using RENDABEX.i4MEETING.Network.Manager;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Models and asset bundles in a meeting: the loader templates the model manager spawns, and
    /// the model manager itself, a networked object of the meeting scene.
    /// </summary>
    public static partial class Scenes
    {
        private static GameObject modelLoaderTemplate;
        private static GameObject assetBundleLoaderTemplate;

        /// <summary>The templates of a loaded model (with the annotation set) and of an asset bundle, known to the network manager.</summary>
        static partial void AddToNetworkManager(GameObject go, RENDABEXNetworkManager manager)
        {
            modelLoaderTemplate = NetworkTemplate<RENDABEXNetworkLoadModel>("ModelLoader");
            modelLoaderTemplate.tag = "RENDABEXModel";
            modelLoaderTemplate.AddComponent<NetworkTransform>();
            modelLoaderTemplate.GetComponent<RENDABEXNetworkLoadModel>().Set("prefabSetSCO", AnnotationTemplates());
            assetBundleLoaderTemplate = NetworkTemplate<RENDABEXAssetBundleLoader>("AssetBundleLoader");
            assetBundleLoaderTemplate.tag = "RENDABEXAssetBundle";
            manager.spawnPrefabs.Add(modelLoaderTemplate);
            manager.spawnPrefabs.Add(assetBundleLoaderTemplate);
            AddAnnotationNetworkTemplates(manager);
        }

        /// <summary>The model manager that the service's asset commands reach (found by its tag).</summary>
        static partial void AddToMeetingNetworkObjects()
        {
            GameObject go = Inactive("ModelManager");
            go.tag = "RENDABEXModelManager";
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<ModelManager>()
                .Set("modalLoader", modelLoaderTemplate)
                .Set("AssetBundleLoader", assetBundleLoaderTemplate);
            go.SetActive(true);
        }
    }
}
