// Stand-in for the networking library Mirror's NetworkClient: connects through Transport.active,
// dispatches the server's messages to the registered handlers, creates the server's objects from
// the registered prefabs (or finds scene objects) with the same net id, marks the own player local,
// applies state changes (calling SyncVar hooks and SyncObject callbacks), runs Rpcs and mirrors
// destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirror.NetworkLoop;

namespace Mirror
{
    /// <summary>
    /// Imitates Mirror's NetworkClient for one connection over Transport.active. Connect registers
    /// the built-in message handlers and the transport events. Received data goes through
    /// MessagePacking.Dispatch to the handler for its message id. Spawn messages build or find
    /// objects; between ObjectSpawnStarted and ObjectSpawnFinished they are held back and then
    /// started in netId order. There is no authenticator step and no custom spawn handlers, and the
    /// connection counts as authenticated as soon as the transport connects.
    /// </summary>
    public static class NetworkClient
    {
        private enum State { None, Connecting, Connected, Disconnected }

        private static readonly Dictionary<ushort, MessagePacking.Handler> handlers = new Dictionary<ushort, MessagePacking.Handler>();
        private static readonly List<NetworkIdentity> pendingStart = new List<NetworkIdentity>();
        private static State state;
        private static Transport transport;
        private static bool isSpawnFinished;
        private static bool playerRequested;
        internal static string serverAddress = "";

        public static NetworkConnectionToServer connection { get; private set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        public static bool ready { get; internal set; }
        public static bool active => state == State.Connecting || state == State.Connected;
        public static bool isConnected => state == State.Connected;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        /// <summary>Spawnable prefabs by asset id; kept across Shutdown.</summary>
        public static readonly Dictionary<uint, GameObject> prefabs = new Dictionary<uint, GameObject>();

        public static Action OnConnectedEvent;
        public static Action OnDisconnectedEvent;
        public static Action<TransportError, string> OnErrorEvent;

        // Stand-in: NetworkManager's handlers.
        internal static Action managerConnected;
        internal static Action managerDisconnected;
        internal static Action managerNotReady;
        internal static Action<TransportError, string> managerError;
        internal static Action<SceneMessage> managerScene;

        public static void Connect(string address)
        {
            if (active)
            {
                Debug.LogWarning("NetworkClient.Connect: already connecting or connected");
                return;
            }
            transport = Transport.active;
            if (transport == null)
            {
                Debug.LogError("NetworkClient.Connect: Transport.active is not set");
                return;
            }
            ValueSerializer.InitGeneratedCode();
            NetworkLoop.Ensure();
            RegisterSystemHandlers();
            transport.OnClientConnected += OnTransportConnected;
            transport.OnClientDataReceived += OnTransportData;
            transport.OnClientError += OnTransportError;
            transport.OnClientDisconnected += OnTransportDisconnected;
            state = State.Connecting;
            serverAddress = address;
            connection = new NetworkConnectionToServer();
            transport.ClientConnect(address);
        }

        /// <summary>Closes the connection; the disconnect handling (NetworkManager's too) runs at once.</summary>
        public static void Disconnect()
        {
            if (!active)
                return;
            transport?.ClientDisconnect();
            HandleDisconnect();
        }

        /// <summary>Drops the connection without callbacks and destroys the client's objects (scene objects are reset and hidden).</summary>
        public static void Shutdown()
        {
            if (active)
                transport?.ClientDisconnect();
            RemoveTransportHandlers();
            foreach (NetworkIdentity identity in spawned.Values.ToList())
            {
                if (identity == null)
                    continue;
                identity.CallStopClient();
                identity.ResetState();
                if (identity.sceneId != 0)
                    identity.gameObject.SetActive(false);
                else
                    UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            pendingStart.Clear();
            handlers.Clear();
            localPlayer = null;
            ready = false;
            connection = null;
            state = State.None;
            isSpawnFinished = false;
            playerRequested = false;
            OnConnectedEvent = null;
            OnDisconnectedEvent = null;
            OnErrorEvent = null;
        }

        private static void RemoveTransportHandlers()
        {
            if (transport == null)
                return;
            transport.OnClientConnected -= OnTransportConnected;
            transport.OnClientDataReceived -= OnTransportData;
            transport.OnClientError -= OnTransportError;
            transport.OnClientDisconnected -= OnTransportDisconnected;
        }

        public static void Send<T>(T message, int channelId = Channels.Reliable) where T : struct, NetworkMessage
        {
            if (!isConnected || connection == null)
            {
                Debug.LogError("NetworkClient.Send " + typeof(T).Name + " when not connected to a server");
                return;
            }
            connection.Send(message, channelId);
        }

        public static bool Ready()
        {
            if (ready)
            {
                Debug.LogError("NetworkClient is already ready. It shouldn't be called twice.");
                return false;
            }
            if (connection == null)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=null");
                return false;
            }
            ready = true;
            connection.isReady = true;
            connection.Send(new ReadyMessage());
            return true;
        }

        /// <summary>Asks the server for this client's player (NetworkManager.OnServerAddPlayer makes it).</summary>
        public static bool AddPlayer()
        {
            if (connection == null || !ready)
            {
                Debug.LogError("AddPlayer() called with connection not ready");
                return false;
            }
            // Mirror logs an error when the connection already has a player; this returns false
            // without logging. It also turns away a second request sent before the player's spawn
            // arrives, since only OnSpawn clears playerRequested.
            if (connection.identity != null || playerRequested)
                return false;
            playerRequested = true;
            connection.Send(new AddPlayerMessage());
            return true;
        }

        public static void RegisterPrefab(GameObject prefab)
        {
            uint assetId = NetworkIdentity.StampAssetId(prefab);
            if (assetId == 0)
            {
                Debug.LogError("Could not register '" + (prefab == null ? "null" : prefab.name) + "' since it contains no NetworkIdentity component");
                return;
            }
            prefabs[assetId] = prefab;
        }

        #region Handlers

        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            if (handlers.ContainsKey(NetworkMessageId<T>.Id))
                Debug.LogWarning("NetworkClient.RegisterHandler replacing handler for " + typeof(T).FullName + ". If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            ReplaceHandler(handler, requireAuthentication);
        }

        /// <summary>
        /// requireAuthentication is ignored here, whereas Mirror's wrapped handler disconnects a
        /// connection that is not authenticated when it receives such a message.
        /// </summary>
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => handlers[NetworkMessageId<T>.Id] = (conn, reader) => handler(reader.Read<T>());

        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => handlers.Remove(NetworkMessageId<T>.Id);

        private static void RegisterSystemHandlers()
        {
            ReplaceHandler<ObjectSpawnStartedMessage>(msg => { isSpawnFinished = false; pendingStart.Clear(); });
            ReplaceHandler<ObjectSpawnFinishedMessage>(msg => OnSpawnFinished());
            ReplaceHandler<SpawnMessage>(OnSpawn);
            ReplaceHandler<ObjectDestroyMessage>(msg => OnObjectDestroy(msg.netId));
            ReplaceHandler<ObjectHideMessage>(msg => OnObjectDestroy(msg.netId));
            ReplaceHandler<EntityStateMessage>(OnEntityState);
            ReplaceHandler<RpcMessage>(OnRpc);
            ReplaceHandler<ChangeOwnerMessage>(OnChangeOwner);
            ReplaceHandler<NotReadyMessage>(msg =>
            {
                ready = false;
                if (connection != null)
                    connection.isReady = false;
                managerNotReady?.Invoke();
            });
            ReplaceHandler<SceneMessage>(msg => managerScene?.Invoke(msg));
        }

        #endregion

        #region Transport events

        private static void OnTransportConnected()
        {
            if (state != State.Connecting)
                return;
            state = State.Connected;
            connection.isAuthenticated = true;
            Guard(managerConnected);
            Guard(OnConnectedEvent);
        }

        private static void OnTransportData(ArraySegment<byte> data, int channelId)
        {
            if (connection != null)
                MessagePacking.Dispatch(handlers, connection, data);
        }

        private static void OnTransportError(TransportError error, string reason)
        {
            Guard(() => managerError?.Invoke(error, reason));
            Guard(() => OnErrorEvent?.Invoke(error, reason));
        }

        private static void OnTransportDisconnected() => HandleDisconnect();

        private static void HandleDisconnect()
        {
            if (!active)
                return;
            state = State.Disconnected;
            ready = false;
            RemoveTransportHandlers();
            Guard(OnDisconnectedEvent);
            if (managerDisconnected != null)
                Guard(managerDisconnected);
            if (state == State.Disconnected)
                Shutdown();
        }

        internal static void NetworkEarlyUpdate()
        {
            if (active)
                transport.ClientEarlyUpdate();
        }

        #endregion

        #region Spawning and state

        private static void OnSpawn(SpawnMessage msg)
        {
            if (spawned.TryGetValue(msg.netId, out NetworkIdentity existing) && existing != null)
            {
                existing.ReadFullState(msg.payload);
                return;
            }
            NetworkIdentity identity;
            if (msg.sceneId != 0)
            {
                identity = UnityEngine.Object.FindObjectsOfType<NetworkIdentity>(true)
                    .FirstOrDefault(i => i.netId == 0 && i.SceneIdFromPath() == msg.sceneId);
                if (identity == null)
                {
                    Debug.LogError("Spawn scene object not found for sceneId " + msg.sceneId.ToString("X") + " netId=" + msg.netId);
                    return;
                }
                identity.transform.localPosition = msg.position;
                identity.transform.localRotation = msg.rotation;
            }
            else
            {
                if (!prefabs.TryGetValue(msg.assetId, out GameObject prefab) || prefab == null)
                {
                    Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + msg.assetId + " netId=" + msg.netId);
                    return;
                }
                identity = UnityEngine.Object.Instantiate(prefab, msg.position, msg.rotation).GetComponent<NetworkIdentity>();
            }
            identity.transform.localScale = msg.scale;
            if (!identity.gameObject.activeSelf)
                identity.gameObject.SetActive(true);
            identity.netId = msg.netId;
            identity.sceneId = msg.sceneId;
            identity.isClient = true;
            identity.isOwned = msg.isOwner;
            identity.isLocalPlayer = msg.isLocalPlayer;
            spawned[msg.netId] = identity;
            if (msg.isLocalPlayer)
            {
                localPlayer = identity;
                connection.identity = identity;
                playerRequested = false;
            }
            identity.InitSyncState();
            identity.ReadFullState(msg.payload);
            if (isSpawnFinished)
                identity.CallStartClient();
            else
                pendingStart.Add(identity);
        }

        private static void OnSpawnFinished()
        {
            foreach (NetworkIdentity identity in pendingStart.OrderBy(i => i.netId).ToList())
                if (identity != null && identity.isClient)
                    identity.CallStartClient();
            pendingStart.Clear();
            isSpawnFinished = true;
        }

        private static void OnObjectDestroy(uint netId)
        {
            if (!spawned.TryGetValue(netId, out NetworkIdentity identity))
                return;
            Forget(identity);
            if (identity == null)
                return;
            identity.ResetState();
            if (identity.sceneId != 0)
                identity.gameObject.SetActive(false);
            else
                UnityEngine.Object.Destroy(identity.gameObject);
        }

        /// <summary>Stops and removes a spawned object (its GameObject is left alone).</summary>
        internal static void Forget(NetworkIdentity identity)
        {
            if (!spawned.TryGetValue(identity.netId, out NetworkIdentity found) || !ReferenceEquals(found, identity))
                return;
            spawned.Remove(identity.netId);
            pendingStart.Remove(identity);
            identity.CallStopClient();
            if (ReferenceEquals(localPlayer, identity))
                localPlayer = null;
            if (connection != null && ReferenceEquals(connection.identity, identity))
                connection.identity = null;
        }

        private static void OnEntityState(EntityStateMessage msg)
        {
            if (spawned.TryGetValue(msg.netId, out NetworkIdentity identity) && identity != null)
                identity.ReadChanges(msg.payload);
            else
                Debug.LogWarning("Did not find target for sync message for netId=" + msg.netId);
        }

        private static void OnRpc(RpcMessage msg)
        {
            if (!spawned.TryGetValue(msg.netId, out NetworkIdentity identity) || identity == null)
            {
                Debug.LogWarning("Could not find target object with netId:" + msg.netId + " for RPC call");
                return;
            }
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            if (msg.componentIndex < behaviours.Length)
                behaviours[msg.componentIndex].InvokeRemote(msg.functionHash, msg.payload, connection, false);
        }

        private static void OnChangeOwner(ChangeOwnerMessage msg)
        {
            if (!spawned.TryGetValue(msg.netId, out NetworkIdentity identity) || identity == null)
                return;
            // Only the flags and localPlayer change. Mirror also runs the authority callbacks and
            // OnStartLocalPlayer or OnStopLocalPlayer here, and clears localPlayer when the object
            // stops being the local player.
            identity.isOwned = msg.isOwner;
            identity.isLocalPlayer = msg.isLocalPlayer;
            if (msg.isLocalPlayer)
            {
                localPlayer = identity;
                connection.identity = identity;
            }
        }

        #endregion
    }
}
