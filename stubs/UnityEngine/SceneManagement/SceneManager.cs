// Stand-in for the game engine's scene management: one active scene with a name. Scenes are not
// files here: loading a scene destroys the objects not kept with DontDestroyOnLoad, names the new
// scene, runs the builder the host registered for that name (it creates the scene's objects)
// and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => EngineLoop.Roots().Where(r => !r.dontDestroyOnLoad).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { name = "SampleScene", buildIndex = 0 };
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Stand-in: names the scene the host has built by hand, without loading.</summary>
        public static void SetActiveSceneName(string name) => active = new Scene { name = name, buildIndex = active.buildIndex };

        /// <summary>Stand-in: the host registers what creates a scene's objects.</summary>
        public static void RegisterSceneBuilder(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                EngineLoop.UnloadScene(false);
            active = new Scene { name = sceneName, buildIndex = active.buildIndex + 1 };
            if (builders.TryGetValue(sceneName, out Action build))
                build();
            sceneLoaded?.Invoke(active, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            EngineLoop.Post(() =>
            {
                LoadScene(sceneName, mode);
                op.Complete();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // By build index: the scenes in the order the host registered them (the build's scene
        // list); an index not in it is refused with an error, as the engine does.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (HasScene(sceneBuildIndex))
                LoadScene(builders.Keys.ElementAt(sceneBuildIndex));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
            => HasScene(sceneBuildIndex) ? LoadSceneAsync(builders.Keys.ElementAt(sceneBuildIndex), mode) : null;

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
            => HasScene(sceneBuildIndex) ? UnloadSceneAsync(builders.Keys.ElementAt(sceneBuildIndex)) : null;

        private static bool HasScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < builders.Count)
                return true;
            Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
            return false;
        }
    }
}
