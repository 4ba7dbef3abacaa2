// Stand-in for the TriLib model importer's asynchronous loader. On a background thread a load
// checks that there are bytes and reads a glTF or GLB file (GltfModel, with SharpGLTF); on the
// main thread it reports the file's metadata through OnMetadataProcessed, builds the model's
// nodes, and gives back a GameObject named after the file name, placed under the wrapper object,
// scaled by the options' Scale, with an empty AssimpMetadataCollection. Other model formats (FBX
// and the rest) are not read: they give that object without nodes. No bytes, or a glTF file that
// cannot be read, make the load fail through the error callback.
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
        /// Loads a model from the file's bytes. dataCallback gives a glTF file's external buffers;
        /// basePath and existsCallback (for external textures) are not used, as no textures are loaded.
        /// </summary>
        public void LoadFromMemoryWithTextures(byte[] fileBytes, string filename, AssetLoaderOptions options = null, GameObject wrapperGameObject = null,
            ObjectLoadedHandle onAssetLoaded = null, string basePath = null, Func<string, byte[]> dataCallback = null, Func<string, bool> existsCallback = null,
            AssimpInterop.ProgressCallback progressCallback = null, LoadException onError = null)
        {
            SharpGLTF.Schema2.ModelRoot model = null;
            ThreadUtils.RunThread(() =>
            {
                if (fileBytes == null || fileBytes.Length == 0)
                    throw new Exception("No model data to load for '" + filename + "'");
                if (GltfModel.IsGltf(fileBytes))
                    model = GltfModel.Read(fileBytes, dataCallback);
            }, () =>
            {
                if (disposed)
                    return;
                var root = new GameObject(filename);
                if (wrapperGameObject != null)
                    root.transform.SetParent(wrapperGameObject.transform, false);
                if (model != null)
                    GltfModel.Build(model, root, options, OnMetadataProcessed);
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
