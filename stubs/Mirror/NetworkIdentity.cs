// Stand-in for the networking library Mirror's NetworkIdentity: the component that makes an object
// networked. It holds the object's net id and roles, finds the object's NetworkBehaviours (their
// order is their component index on every side), writes and reads their synced state, and calls
// their start and stop callbacks. The asset id of a prefab is a hash of the prefab's name, stamped
// on the prefab when it is registered and copied to every instance; a scene object's id is a hash
// of its path of names in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] private uint m_AssetId;
        private NetworkBehaviour[] behaviours;
        private bool serverStarted;
        private bool clientStarted;

        public uint netId { get; internal set; }
        public ulong sceneId { get; internal set; }
        public uint assetId => m_AssetId;
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool isOwned { get; internal set; }
        /// <summary>On the server: the connection of the client that owns this object (its player's), else null.</summary>
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        /// <summary>On the server: the connections this object has been sent to, by connection id.</summary>
        internal readonly Dictionary<int, NetworkConnectionToClient> observers = new Dictionary<int, NetworkConnectionToClient>();

        public NetworkBehaviour[] NetworkBehaviours
        {
            get
            {
                if (behaviours == null)
                {
                    behaviours = GetComponentsInChildren<NetworkBehaviour>(true);
                    for (int i = 0; i < behaviours.Length; i++)
                        behaviours[i].ComponentIndex = i;
                }
                return behaviours;
            }
        }

        internal static uint AssetIdForName(string prefabName) => StableHash.Of(prefabName);

        /// <summary>Gives a prefab its asset id (from its name) unless it has one; returns the id, 0 without a NetworkIdentity.</summary>
        internal static uint StampAssetId(GameObject prefab)
        {
            NetworkIdentity identity = prefab == null ? null : prefab.GetComponent<NetworkIdentity>();
            if (identity == null)
                return 0;
            if (identity.m_AssetId == 0)
                identity.m_AssetId = AssetIdForName(prefab.name);
            return identity.m_AssetId;
        }

        /// <summary>Stand-in for a spawned object that was not made from a registered prefab: the id from its name.</summary>
        internal void AssetIdFromInstanceName()
        {
            string prefabName = name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;
            m_AssetId = AssetIdForName(prefabName);
        }

        internal ulong SceneIdFromPath()
        {
            string path = name;
            for (Transform t = transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return StableHash.Of64(path);
        }

        internal void ResetState()
        {
            netId = 0;
            isServer = false;
            isClient = false;
            isLocalPlayer = false;
            isOwned = false;
            connectionToClient = null;
            observers.Clear();
            serverStarted = false;
            clientStarted = false;
        }

        #region Synced state

        internal void InitSyncState()
        {
            foreach (NetworkBehaviour b in NetworkBehaviours)
                b.InitSyncState();
        }

        /// <summary>Every behaviour's SyncVars and SyncObjects, one length-prefixed block each.</summary>
        internal byte[] WriteFullState()
        {
            var writer = new NetworkWriter();
            foreach (NetworkBehaviour b in NetworkBehaviours)
                writer.WriteBlock(w => b.WriteFullState(w));
            return writer.ToArray();
        }

        internal void ReadFullState(ArraySegment<byte> payload)
        {
            var reader = new NetworkReader(payload);
            foreach (NetworkBehaviour b in NetworkBehaviours)
            {
                if (reader.Remaining < 4)
                {
                    Debug.LogError("Mirror: the spawn data of " + name + " has fewer components than the object here");
                    return;
                }
                reader.ReadBlock(r => b.ReadFullState(r), "the state of " + b.GetType().Name + " on " + name);
            }
        }

        /// <summary>What changed since the last call (null if nothing): entries of component, kind, index and a block.</summary>
        internal byte[] WriteChanges()
        {
            NetworkWriter writer = null;
            foreach (NetworkBehaviour b in NetworkBehaviours)
                if (b != null)
                    b.WriteChanges(ref writer);
            return writer?.ToArray();
        }

        internal void ReadChanges(ArraySegment<byte> payload)
        {
            var reader = new NetworkReader(payload);
            NetworkBehaviour[] all = NetworkBehaviours;
            while (reader.Remaining > 0)
            {
                byte component = reader.ReadByte();
                byte kind = reader.ReadByte();
                byte index = reader.ReadByte();
                if (component >= all.Length)
                {
                    Debug.LogError("Mirror: state for component " + component + " of " + name + ", which has " + all.Length);
                    return;
                }
                reader.ReadBlock(r => all[component].ReadChange(kind, index, r), "a change of " + all[component].GetType().Name + " on " + name);
            }
        }

        #endregion

        #region Callbacks

        private void ForEachBehaviour(Action<NetworkBehaviour> call)
        {
            foreach (NetworkBehaviour b in NetworkBehaviours)
            {
                try
                {
                    call(b);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, b);
                }
            }
        }

        internal void CallStartServer()
        {
            if (serverStarted)
                return;
            serverStarted = true;
            ForEachBehaviour(b => b.OnStartServer());
        }

        internal void CallStopServer()
        {
            if (!serverStarted)
                return;
            serverStarted = false;
            ForEachBehaviour(b => b.OnStopServer());
        }

        internal void CallStartClient()
        {
            if (clientStarted)
                return;
            clientStarted = true;
            ForEachBehaviour(b => b.OnStartClient());
            if (isLocalPlayer)
                ForEachBehaviour(b => b.OnStartLocalPlayer());
        }

        internal void CallStopClient()
        {
            if (!clientStarted)
                return;
            clientStarted = false;
            if (isLocalPlayer)
                ForEachBehaviour(b => b.OnStopLocalPlayer());
            ForEachBehaviour(b => b.OnStopClient());
        }

        #endregion

        /// <summary>Destroyed without NetworkServer.Destroy (e.g. by a scene change): unspawned on the server, forgotten on the client.</summary>
        private void OnDestroy()
        {
            if (isServer && NetworkServer.active)
                NetworkServer.UnSpawnInternal(this);
            if (isClient)
                NetworkClient.Forget(this);
        }
    }
}
