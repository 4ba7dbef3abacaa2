// Stand-in for the game engine's Resources and AssetBundle. The build's "Resources" folders and the
// bundles' contents do not exist here: Resources.Load gives back what the host or a test
// registered under that path (Resources.Register), and a bundle gives back what was registered for
// its bytes or file (AssetBundle.Register); a bundle made from other bytes holds nothing. As in
// the engine, a bundle cannot be loaded twice before it is unloaded (the second load gives null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        private static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        /// <summary>Stand-in: puts an object under a path of the "Resources" folders (path without extension).</summary>
        public static void Register(string path, Object asset)
        {
            lock (registered)
            {
                if (!registered.TryGetValue(Key(path), out List<Object> list))
                    registered[Key(path)] = list = new List<Object>();
                list.Add(asset);
            }
        }

        /// <summary>Stand-in: forgets everything registered.</summary>
        public static void Clear()
        {
            lock (registered)
                registered.Clear();
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>The first object registered under the path that is of the type asked (case is ignored, as in the engine).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (registered)
                return registered.TryGetValue(Key(path), out List<Object> list)
                    ? list.FirstOrDefault(o => o != null && systemTypeInstance.IsInstanceOfType(o))
                    : null;
        }

        /// <summary>Nothing is held apart from the scene here; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> registered = new Dictionary<string, AssetBundle>();
        private static readonly HashSet<string> loaded = new HashSet<string>();
        private List<(string path, Object asset)> assets = new List<(string, Object)>();
        private string contentKey;

        private AssetBundle() { }

        private static string Hash(byte[] data) => Convert.ToHexString(SHA256.HashData(data));

        /// <summary>
        /// Stand-in: registers what loading these bytes (or a file holding them) gives, and returns the
        /// holder to fill with AddAsset. Each load gives a new bundle object with these assets.
        /// </summary>
        public static AssetBundle Register(byte[] data, string bundleName)
        {
            var content = new AssetBundle { name = bundleName, contentKey = Hash(data) };
            lock (registered)
                registered[content.contentKey] = content;
            return content;
        }

        /// <summary>Stand-in: adds an asset to a registered bundle under its path (e.g. "assets/resources/door.prefab").</summary>
        public void AddAsset(string assetPath, Object asset)
        {
            lock (assets)
                assets.Add((assetPath.ToLowerInvariant(), asset));
        }

        private static AssetBundle Open(byte[] data, string fallbackName)
        {
            string key = Hash(data);
            lock (registered)
            {
                if (!loaded.Add(key))
                {
                    Debug.LogError("The AssetBundle '" + fallbackName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                var bundle = new AssetBundle { name = fallbackName, contentKey = key };
                if (registered.TryGetValue(key, out AssetBundle content))
                {
                    bundle.name = content.name;
                    bundle.assets = content.assets;
                }
                return bundle;
            }
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
                throw new ArgumentNullException(nameof(binary));
            return Open(binary, "Memory");
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        private (string path, Object asset)[] Assets
        {
            get
            {
                lock (assets)
                    return assets.ToArray();
            }
        }

        public string[] GetAllAssetNames() => Assets.Select(a => a.path).ToArray();

        /// <summary>By the asset's full path or its file name without extension, case ignored.</summary>
        public Object LoadAsset(string name) => LoadAsset<Object>(name);

        public T LoadAsset<T>(string name) where T : Object
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The input asset name cannot be null or empty.");
            string n = name.ToLowerInvariant();
            foreach (var (path, asset) in Assets)
                if ((path == n || Path.GetFileNameWithoutExtension(path) == n) && asset is T found)
                    return found;
            return null;
        }

        public Object[] LoadAllAssets() => Assets.Select(a => a.asset).ToArray();

        /// <summary>Lets the same bytes be loaded again; the objects already taken from the bundle stay.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (registered)
                loaded.Remove(contentKey);
            isDestroyed = true;
        }
    }
}
