// Stand-in for the networking library Mirror's hook into the engine's player loop: a hidden object
// whose Update hands the transport's received data to NetworkServer/NetworkClient and whose
// LateUpdate sends the server's state changes. Created when the server or the client starts.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    internal sealed class NetworkLoop : MonoBehaviour
    {
        private static NetworkLoop instance;
        private static bool wovenChecked;

        internal static void Ensure()
        {
            CheckWoven();
            if (instance != null)
                return;
            var go = new GameObject("Mirror NetworkLoop");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<NetworkLoop>();
        }

        /// <summary>Runs a callback of the project's code; an exception is logged and the network goes on.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void Update()
        {
            NetworkServer.NetworkEarlyUpdate();
            NetworkClient.NetworkEarlyUpdate();
        }

        private void LateUpdate()
        {
            NetworkServer.NetworkLateUpdate();
        }

        /// <summary>Warns about assemblies with [Command]/[ClientRpc]/[TargetRpc] methods that the weaver has not rewritten.</summary>
        private static void CheckWoven()
        {
            if (wovenChecked)
                return;
            wovenChecked = true;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly == typeof(NetworkLoop).Assembly || assembly.GetType("<MirrorStandInWoven>", false) != null)
                    continue;
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(NetworkLoop).Assembly.GetName().Name))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                bool remote = types.Any(t => typeof(NetworkBehaviour).IsAssignableFrom(t) && t
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Any(m => m.IsDefined(typeof(CommandAttribute)) || m.IsDefined(typeof(ClientRpcAttribute)) || m.IsDefined(typeof(TargetRpcAttribute))));
                if (remote)
                    Debug.LogWarning("Mirror: " + assembly.GetName().Name + " has [Command]/[ClientRpc]/[TargetRpc] methods but was not woven; they will run locally (see stubs/Mirror/Weaver)");
            }
        }
    }
}
