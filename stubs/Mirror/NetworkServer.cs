// Stand-in for the networking library Mirror's NetworkServer: listens through Transport.active,
// keeps the client connections and the spawned objects, dispatches messages to the registered
// handlers, sends spawns (full state) to the ready clients that observe each object (all of them,
// or those the interest management `aoi` chooses), hides an object from those that no longer do,
// runs Commands, and each frame sends the spawned objects' changed SyncVars and SyncObject
// operations to their observers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirror.NetworkLoop;

namespace Mirror
{
    public static class NetworkServer
    {
        private static readonly Dictionary<ushort, MessagePacking.Handler> handlers = new Dictionary<ushort, MessagePacking.Handler>();
        private static Transport transport;
        private static uint nextNetworkId = 1;

        public static bool active { get; private set; }
        public static int maxConnections;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        /// <summary>The interest management on the network manager's object (it sets itself here), or none: everyone sees everything.</summary>
        public static InterestManagement aoi;

        public static Action<NetworkConnectionToClient> OnConnectedEvent;
        public static Action<NetworkConnectionToClient> OnDisconnectedEvent;
        public static Action<NetworkConnectionToClient, TransportError, string> OnErrorEvent;

        // Stand-in: NetworkManager's handlers, called before the public events above.
        internal static Action<NetworkConnectionToClient> managerConnected;
        internal static Action<NetworkConnectionToClient> managerDisconnected;
        internal static Action<NetworkConnectionToClient> managerReady;
        internal static Action<NetworkConnectionToClient> managerAddPlayer;
        internal static Action<NetworkConnectionToClient, TransportError, string> managerError;

        public static void Listen(int maxConns)
        {
            if (active)
                return;
            transport = Transport.active;
            if (transport == null)
            {
                Debug.LogError("NetworkServer.Listen: Transport.active is not set");
                return;
            }
            ValueSerializer.InitGeneratedCode();
            NetworkLoop.Ensure();
            maxConnections = maxConns;
            ReplaceHandler<ReadyMessage>((conn, msg) => Guard(() => { if (managerReady != null) managerReady(conn); else SetClientReady(conn); }), false);
            ReplaceHandler<AddPlayerMessage>((conn, msg) => Guard(() => managerAddPlayer?.Invoke(conn)), false);
            ReplaceHandler<CommandMessage>(OnCommandMessage, false);
            transport.OnServerConnected += OnTransportConnected;
            transport.OnServerDataReceived += OnTransportData;
            transport.OnServerError += OnTransportError;
            transport.OnServerDisconnected += OnTransportDisconnected;
            try
            {
                transport.ServerStart();
            }
            catch (Exception e)
            {
                Debug.LogError("NetworkServer: could not listen on port " + transport.port + ": " + e.Message);
                RemoveTransportHandlers();
                return;
            }
            active = true;
        }

        /// <summary>Disconnects everyone, destroys the spawned objects (scene objects are reset and hidden), stops listening.</summary>
        public static void Shutdown()
        {
            if (active)
                foreach (NetworkConnectionToClient conn in connections.Values.ToList())
                    conn.Disconnect();
            foreach (NetworkIdentity identity in spawned.Values.ToList())
            {
                if (identity == null)
                    continue;
                identity.CallStopServer();
                identity.ResetState();
                if (identity.sceneId != 0)
                    identity.gameObject.SetActive(false);
                else
                    UnityEngine.Object.Destroy(identity.gameObject);
            }
            if (active)
                transport.ServerStop();
            RemoveTransportHandlers();
            connections.Clear();
            spawned.Clear();
            if (aoi != null)
                aoi.ResetState();
            handlers.Clear();
            active = false;
            nextNetworkId = 1;
            OnConnectedEvent = null;
            OnDisconnectedEvent = null;
            OnErrorEvent = null;
        }

        private static void RemoveTransportHandlers()
        {
            if (transport == null)
                return;
            transport.OnServerConnected -= OnTransportConnected;
            transport.OnServerDataReceived -= OnTransportData;
            transport.OnServerError -= OnTransportError;
            transport.OnServerDisconnected -= OnTransportDisconnected;
        }

        #region Handlers

        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
        {
            if (handlers.ContainsKey(NetworkMessageId<T>.Id))
                Debug.LogWarning("NetworkServer.RegisterHandler replacing handler for " + typeof(T).FullName + ". If replacement is intentional, use ReplaceHandler instead to avoid this warning.");
            // The requireAuthentication argument is ignored here. Mirror disconnects an
            // unauthenticated sender of a message whose handler requires authentication.
            handlers[NetworkMessageId<T>.Id] = MessagePacking.Wrap(handler);
        }

        public static void ReplaceHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => handlers[NetworkMessageId<T>.Id] = MessagePacking.Wrap(handler);

        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => handlers.Remove(NetworkMessageId<T>.Id);

        #endregion

        #region Transport events

        private static void OnTransportConnected(int connectionId)
        {
            if (connections.ContainsKey(connectionId) || connections.Count >= maxConnections)
            {
                Debug.LogWarning("NetworkServer: connection " + connectionId + " refused (" + connections.Count + " of " + maxConnections + " connections in use)");
                transport.ServerDisconnect(connectionId);
                return;
            }
            // Every accepted connection is marked authenticated at once, with no authenticator
            // step. In Mirror, the network manager's authenticator decides this.
            var conn = new NetworkConnectionToClient(connectionId, transport.ServerGetClientAddress(connectionId)) { isAuthenticated = true };
            connections[connectionId] = conn;
            Guard(() => managerConnected?.Invoke(conn));
            Guard(() => OnConnectedEvent?.Invoke(conn));
        }

        private static void OnTransportData(int connectionId, ArraySegment<byte> data, int channelId)
        {
            if (connections.TryGetValue(connectionId, out NetworkConnectionToClient conn))
                MessagePacking.Dispatch(handlers, conn, data);
        }

        private static void OnTransportError(int connectionId, TransportError error, string reason)
        {
            connections.TryGetValue(connectionId, out NetworkConnectionToClient conn);
            Guard(() => managerError?.Invoke(conn, error, reason));
            Guard(() => OnErrorEvent?.Invoke(conn, error, reason));
        }

        private static void OnTransportDisconnected(int connectionId)
        {
            if (!connections.TryGetValue(connectionId, out NetworkConnectionToClient conn))
                return;
            connections.Remove(connectionId);
            conn.isReady = false;
            StopObserving(conn);
            if (managerDisconnected != null)
                Guard(() => managerDisconnected(conn));
            else
                DestroyPlayerForConnection(conn);
            Guard(() => OnDisconnectedEvent?.Invoke(conn));
        }

        #endregion

        #region Sending

        public static void SendToAll<T>(T message, int channelId = Channels.Reliable, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            if (!active)
            {
                Debug.LogWarning("Can not send using NetworkServer.SendToAll<T>(T msg) because NetworkServer is not active");
                return;
            }
            var writer = new NetworkWriter();
            MessagePacking.Pack(message, writer);
            foreach (NetworkConnectionToClient conn in connections.Values.ToList())
                if (!sendToReadyOnly || conn.isReady)
                    conn.SendBytes(writer, channelId);
        }

        public static void SendToReady<T>(T message, int channelId = Channels.Reliable) where T : struct, NetworkMessage
            => SendToAll(message, channelId, true);

        #endregion

        #region Ready and players

        /// <summary>
        /// Once the connection has its player: sends it every spawned object it observes (after
        /// flushing pending changes to the others).
        /// </summary>
        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn.identity == null)
                return;
            Broadcast();
            conn.Send(new ObjectSpawnStartedMessage());
            foreach (NetworkIdentity identity in spawned.Values.OrderBy(i => i.netId).ToList())
                if (identity != null && (aoi == null || aoi.OnCheckObserver(identity, conn)))
                    ShowForConnection(identity, conn, identity.WriteFullState());
            conn.Send(new ObjectSpawnFinishedMessage());
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values)
            {
                conn.isReady = false;
                StopObserving(conn);
                conn.Send(new NotReadyMessage());
            }
        }

        private static void StopObserving(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.observing)
                identity.observers.Remove(conn.connectionId);
            conn.observing.Clear();
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogWarning("AddPlayer: player GameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            if (conn.identity != null)
            {
                Debug.Log("AddPlayer: player object already exists");
                return false;
            }
            conn.identity = identity;
            SetClientReady(conn);
            // Spawn returns early for an object the server has already spawned. Such a player is
            // then neither sent again nor given this connection as owner. Mirror's
            // AddPlayerForConnection sends a spawn for an already spawned player instead.
            Spawn(player, conn);
            return true;
        }

        /// <summary>Destroys every object the connection owns (its player among them).</summary>
        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned.ToList())
                if (identity != null)
                    Destroy(identity.gameObject);
            conn.owned.Clear();
            conn.identity = null;
        }

        #endregion

        #region Spawning

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (identity.isServer && spawned.ContainsKey(identity.netId))
            {
                Debug.LogWarning(obj.name + " [netId=" + identity.netId + "] was already spawned.");
                return;
            }
            if (identity.assetId == 0 && identity.sceneId == 0)
            {
                identity.AssetIdFromInstanceName();
                Debug.LogWarning("NetworkServer.Spawn: " + obj.name + " was not made from a registered prefab; its asset id comes from its name. Add the prefab to NetworkManager.spawnPrefabs.");
            }
            identity.netId = nextNetworkId++;
            identity.isServer = true;
            identity.connectionToClient = ownerConnection;
            ownerConnection?.owned.Add(identity);
            spawned[identity.netId] = identity;
            identity.InitSyncState();
            identity.CallStartServer();
            if (!identity.isServer)
                return;
            if (aoi != null)
                aoi.OnSpawned(identity);
            RebuildObservers(identity);
        }

        /// <summary>
        /// Works out who observes the object now (the interest management's choice, else every
        /// ready connection; its owner always): spawns it for the new ones, hides it from the others.
        /// </summary>
        internal static void RebuildObservers(NetworkIdentity identity)
        {
            var newObservers = new HashSet<NetworkConnectionToClient>();
            if (aoi != null)
                aoi.OnRebuildObservers(identity, newObservers);
            else
                newObservers.UnionWith(connections.Values);
            if (identity.connectionToClient != null)
                newObservers.Add(identity.connectionToClient);
            newObservers.RemoveWhere(conn => !conn.isReady);
            foreach (NetworkConnectionToClient conn in identity.observers.Values.ToList())
                if (!newObservers.Contains(conn))
                {
                    identity.observers.Remove(conn.connectionId);
                    conn.observing.Remove(identity);
                    conn.Send(new ObjectHideMessage { netId = identity.netId });
                }
            newObservers.RemoveWhere(conn => identity.observers.ContainsKey(conn.connectionId));
            if (newObservers.Count == 0)
                return;
            // The full state below counts as sent: the observers so far get the changes first.
            SendChanges(identity);
            byte[] payload = identity.WriteFullState();
            foreach (NetworkConnectionToClient conn in newObservers)
                ShowForConnection(identity, conn, payload);
        }

        private static void ShowForConnection(NetworkIdentity identity, NetworkConnectionToClient conn, byte[] payload)
        {
            identity.observers[conn.connectionId] = conn;
            conn.observing.Add(identity);
            Transform t = identity.transform;
            conn.Send(new SpawnMessage
            {
                netId = identity.netId,
                isLocalPlayer = conn.identity == identity,
                isOwner = identity.connectionToClient == conn,
                sceneId = identity.sceneId,
                assetId = identity.assetId,
                position = t.localPosition,
                rotation = t.localRotation,
                scale = t.localScale,
                payload = new ArraySegment<byte>(payload)
            });
        }

        /// <summary>Spawns the scene's objects that have a NetworkIdentity and are not spawned yet (activating them).</summary>
        public static void SpawnObjects()
        {
            if (!active)
                return;
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>(true))
            {
                if (identity.netId != 0 || identity.isServer)
                    continue;
                identity.sceneId = identity.SceneIdFromPath();
                if (!identity.gameObject.activeSelf)
                    identity.gameObject.SetActive(true);
                Spawn(identity.gameObject);
            }
        }

        /// <summary>Unspawns the object on the clients and here, then destroys it.</summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null)
                return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
                UnSpawnInternal(identity);
            UnityEngine.Object.Destroy(obj);
        }

        internal static void UnSpawnInternal(NetworkIdentity identity)
        {
            if (!active)
            {
                Debug.LogWarning("NetworkServer.Unspawn() called without an active server. Servers can only destroy while active, clients can only ask the server to destroy (for example, with a [Command]), after which the server may decide to destroy the object and broadcast the change to all clients.");
                return;
            }
            if (!spawned.TryGetValue(identity.netId, out NetworkIdentity found) || found != identity)
                return;
            spawned.Remove(identity.netId);
            NetworkConnectionToClient owner = identity.connectionToClient;
            if (owner != null)
            {
                owner.owned.Remove(identity);
                if (owner.identity == identity)
                    owner.identity = null;
            }
            foreach (NetworkConnectionToClient conn in identity.observers.Values.ToList())
            {
                conn.observing.Remove(identity);
                conn.Send(new ObjectDestroyMessage { netId = identity.netId });
            }
            identity.observers.Clear();
            if (aoi != null)
                aoi.OnDestroyed(identity);
            identity.CallStopServer();
            identity.ResetState();
        }

        #endregion

        #region Commands and the frame

        private static void OnCommandMessage(NetworkConnectionToClient conn, CommandMessage msg)
        {
            // Commands run whatever the connection's ready state is. Mirror drops Commands from a
            // connection that is not ready.
            if (!spawned.TryGetValue(msg.netId, out NetworkIdentity identity) || identity == null)
            {
                Debug.LogWarning("Spawned object not found when handling Command message netId=" + msg.netId);
                return;
            }
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            if (msg.componentIndex >= behaviours.Length)
            {
                Debug.LogWarning("Command for component " + msg.componentIndex + " of " + identity.name + ", which has " + behaviours.Length);
                return;
            }
            behaviours[msg.componentIndex].InvokeRemote(msg.functionHash, msg.payload, conn, true);
        }

        internal static void NetworkEarlyUpdate()
        {
            if (active)
                transport.ServerEarlyUpdate();
        }

        /// <summary>
        /// Here every late update broadcasts changes. Mirror broadcasts only at its configured send
        /// rate.
        /// </summary>
        internal static void NetworkLateUpdate() => Broadcast();

        /// <summary>Sends each spawned object's changes since the last call to its observers.</summary>
        internal static void Broadcast()
        {
            if (!active)
                return;
            foreach (NetworkIdentity identity in spawned.Values.ToList())
                if (identity != null)
                    SendChanges(identity);
        }

        private static void SendChanges(NetworkIdentity identity)
        {
            byte[] changes = identity.WriteChanges();
            if (changes == null)
                return;
            var message = new EntityStateMessage { netId = identity.netId, payload = new ArraySegment<byte>(changes) };
            foreach (NetworkConnectionToClient conn in identity.observers.Values.ToList())
                if (conn.isReady)
                    conn.Send(message);
        }

        #endregion
    }
}
