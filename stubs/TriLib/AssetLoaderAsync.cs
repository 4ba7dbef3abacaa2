// Stand-in for the TriLib model importer's asynchronous loader. The importer itself (reading FBX
// and the other model formats into meshes, materials and node metadata) is not rebuilt: a load
// checks that there are bytes on a background thread, then on the main thread gives back a
// GameObject named after the file name, placed under the wrapper object, scaled by the options'
// Scale, with an empty AssimpMetadataCollection (no metadata is read, so OnMetadataProcessed is
// not raised). No bytes make the load fail through the error callback.
using System;
using UnityEngine;

namespace TriLib
{
    public delegate void ObjectLoadedHandle(GameObject loadedGameObject);

    public delegate void LoadException(Exception exception);

    public delegate void MetadataProcessed(AssimpMetadataType metadataType, uint metadataIndex, string metadataKey, object metadataValue);

    public static class AssimpInterop
    {
        public delegate void ProgressCallback(float progress);
    }

    public class AssetLoaderAsync : IDisposable
    {
        private bool disposed;

        /// <summary>Raised for each metadata entry of the model file, before the model is given back.</summary>
        public event MetadataProcessed OnMetadataProcessed;

        /// <summary>
        /// Loads a model from the file's bytes. basePath, dataCallback and existsCallback find the
        /// external texture files; the stand-in loads no textures and does not use them.
        /// </summary>
        public void LoadFromMemoryWithTextures(byte[] fileBytes, string filename, AssetLoaderOptions options = null, GameObject wrapperGameObject = null,
            ObjectLoadedHandle onAssetLoaded = null, string basePath = null, Func<string, byte[]> dataCallback = null, Func<string, bool> existsCallback = null,
            AssimpInterop.ProgressCallback progressCallback = null, LoadException onError = null)
        {
            ThreadUtils.RunThread(() =>
            {
                if (fileBytes == null || fileBytes.Length == 0)
                    throw new Exception("No model data to load for '" + filename + "'");
            }, () =>
            {
                if (disposed)
                    return;
                var root = new GameObject(filename);
                if (wrapperGameObject != null)
                    root.transform.SetParent(wrapperGameObject.transform, false);
                root.transform.localScale = Vector3.one * (options != null ? options.Scale : 1f);
                root.AddComponent<AssimpMetadataCollection>();
                progressCallback?.Invoke(1f);
                onAssetLoaded?.Invoke(root);
            }, e =>
            {
                if (disposed)
                    return;
                if (onError != null)
                    onError(e);
                else
                    Debug.LogException(e);
            });
        }

        public void Dispose() => disposed = true;
    }
}
