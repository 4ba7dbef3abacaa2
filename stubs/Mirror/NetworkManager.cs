// Stand-in for the networking library Mirror's NetworkManager: the singleton component that starts
// and stops the server and the client, registers the spawnable prefabs, creates players, follows
// the online/offline scenes, and calls the virtual callbacks the project overrides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    /// <summary>
    /// Drives the server and the client from one scene component: the start methods install its
    /// handlers as the manager delegates of NetworkServer and NetworkClient, those handlers call
    /// the virtual callbacks a subclass overrides, and scene messages keep each client's scene in
    /// step with networkSceneName.
    /// </summary>
    [DisallowMultipleComponent]
    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        public int sendRate = 30;
        public string offlineScene = "";
        public string onlineScene = "";
        public Transport transport;
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public PlayerSpawnMethod playerSpawnMethod;
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        public static List<Transform> startPositions = new List<Transform>();
        public static int startPositionIndex;
        public static string networkSceneName = "";
        public static NetworkManager singleton { get; internal set; }

        public NetworkManagerMode mode { get; private set; }

        /// <summary>The client waits for the server's scene message before it gets ready.</summary>
        protected bool clientLoadedScene;
        private bool quitting;
        private static readonly System.Random random = new System.Random();

        #region Unity callbacks

        public virtual void OnValidate()
        {
            if (transport == null)
                transport = GetComponent<Transport>();
        }

        public virtual void Awake()
        {
            if (!InitializeSingleton())
                return;
            networkSceneName = offlineScene;
        }

        public virtual void Start() { }

        public virtual void LateUpdate() { }

        /// <summary>Stand-in: destroying the active manager ends its server and client without callbacks.</summary>
        public virtual void OnDestroy()
        {
            if (!ReferenceEquals(singleton, this))
                return;
            NetworkClient.Shutdown();
            NetworkServer.Shutdown();
            mode = NetworkManagerMode.Offline;
        }

        public virtual void OnApplicationQuit()
        {
            quitting = true;
            if (NetworkClient.active)
                StopClient();
            if (NetworkServer.active)
                StopServer();
        }

        public virtual void ConfigureHeadlessFrameRate()
        {
            Application.targetFrameRate = sendRate;
        }

        private bool InitializeSingleton()
        {
            if (singleton == this)
                return true;
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Debug.LogWarning("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will be destroyed.");
                    Destroy(gameObject);
                    return false;
                }
                singleton = this;
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                singleton = this;
            }
            if (transport == null)
                transport = GetComponent<Transport>();
            Transport.active = transport;
            return true;
        }

        #endregion

        #region Start and stop

        public void StartServer()
        {
            if (NetworkServer.active)
            {
                Debug.LogWarning("Server already started.");
                return;
            }
            mode = NetworkManagerMode.ServerOnly;
            InitializeSingleton();
            Transport.active = transport;
            if (playerPrefab != null)
                NetworkIdentity.StampAssetId(playerPrefab);
            foreach (GameObject prefab in spawnPrefabs)
                NetworkIdentity.StampAssetId(prefab);
            NetworkServer.managerConnected = OnServerConnectInternal;
            NetworkServer.managerDisconnected = OnServerDisconnect;
            NetworkServer.managerReady = OnServerReady;
            NetworkServer.managerAddPlayer = OnServerAddPlayerInternal;
            NetworkServer.managerError = OnServerError;
            NetworkServer.Listen(maxConnections);
            OnStartServer();
            if (!string.IsNullOrWhiteSpace(onlineScene) && !IsSceneActive(onlineScene))
                ServerChangeScene(onlineScene);
            else
                NetworkServer.SpawnObjects();
        }

        public void StopServer()
        {
            if (!NetworkServer.active)
                return;
            OnStopServer();
            NetworkServer.Shutdown();
            mode = NetworkManagerMode.Offline;
            startPositionIndex = 0;
            networkSceneName = "";
            if (!quitting && !string.IsNullOrWhiteSpace(offlineScene) && !IsSceneActive(offlineScene))
                SceneManager.LoadScene(offlineScene);
        }

        public void StartClient()
        {
            if (NetworkClient.active)
            {
                Debug.LogWarning("Client already started.");
                return;
            }
            mode = NetworkManagerMode.ClientOnly;
            InitializeSingleton();
            Transport.active = transport;
            if (playerPrefab != null)
                NetworkClient.RegisterPrefab(playerPrefab);
            foreach (GameObject prefab in spawnPrefabs)
                if (prefab != null)
                    NetworkClient.RegisterPrefab(prefab);
            NetworkClient.managerConnected = OnClientConnectInternal;
            NetworkClient.managerDisconnected = OnClientDisconnectInternal;
            NetworkClient.managerNotReady = OnClientNotReady;
            NetworkClient.managerError = OnClientError;
            NetworkClient.managerScene = msg => ClientChangeScene(msg.sceneName, msg.sceneOperation, msg.customHandling);
            if (string.IsNullOrWhiteSpace(networkAddress))
            {
                Debug.LogError("Must set the Network Address field in the manager");
                return;
            }
            NetworkClient.Connect(networkAddress);
            OnStartClient();
        }

        /// <summary>Disconnects; OnClientDisconnect and OnStopClient follow at once.</summary>
        public void StopClient()
        {
            if (mode == NetworkManagerMode.Offline)
                return;
            if (NetworkClient.active)
                NetworkClient.Disconnect();
            else if (mode == NetworkManagerMode.ClientOnly)
                OnClientDisconnectInternal();
        }

        #endregion

        #region Internal handlers

        private void OnServerConnectInternal(NetworkConnectionToClient conn)
        {
            if (!string.IsNullOrWhiteSpace(networkSceneName) && networkSceneName != offlineScene)
                conn.Send(new SceneMessage { sceneName = networkSceneName });
            OnServerConnect(conn);
        }

        private void OnServerAddPlayerInternal(NetworkConnectionToClient conn)
        {
            if (autoCreatePlayer && playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            if (autoCreatePlayer && playerPrefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
                return;
            }
            if (conn.identity != null)
            {
                Debug.LogError("There is already a player for this connection.");
                return;
            }
            OnServerAddPlayer(conn);
        }

        private void OnClientConnectInternal()
        {
            clientLoadedScene = !string.IsNullOrWhiteSpace(onlineScene) && onlineScene != offlineScene && !IsSceneActive(onlineScene);
            OnClientConnect();
        }

        private void OnClientDisconnectInternal()
        {
            try
            {
                OnClientDisconnect();
                OnStopClient();
            }
            finally
            {
                NetworkClient.Shutdown();
                mode = NetworkManagerMode.Offline;
            }
            if (!quitting && !string.IsNullOrWhiteSpace(offlineScene) && !IsSceneActive(offlineScene))
                SceneManager.LoadScene(offlineScene);
        }

        private void ClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling)
        {
            if (string.IsNullOrWhiteSpace(newSceneName) || !NetworkClient.isConnected)
                return;
            OnClientChangeScene(newSceneName, sceneOperation, customHandling);
            if (!IsSceneActive(newSceneName))
                SceneManager.LoadScene(newSceneName, sceneOperation == SceneOperation.LoadAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            networkSceneName = newSceneName;
            clientLoadedScene = false;
            OnClientSceneChanged();
        }

        /// <summary>The scene is active when its name, with or without path and extension, is the active scene's.</summary>
        public static bool IsSceneActive(string scene)
        {
            string active = SceneManager.GetActiveScene().name ?? "";
            return active == scene || Path.GetFileNameWithoutExtension(active) == Path.GetFileNameWithoutExtension(scene);
        }

        #endregion

        #region Scenes and start positions

        /// <summary>Loads the scene on the server and tells every client to load it; scene objects are spawned again.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrWhiteSpace(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            if (NetworkServer.active)
                NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            OnServerChangeScene(newSceneName);
            startPositions.Clear();
            startPositionIndex = 0;
            // Real Mirror loads the new scene asynchronously, then spawns scene objects and calls
            // OnServerSceneChanged after loading finishes; this stub loads, spawns and calls back
            // within this one method.
            SceneManager.LoadScene(newSceneName);
            if (NetworkServer.active)
                NetworkServer.SendToAll(new SceneMessage { sceneName = newSceneName });
            NetworkServer.SpawnObjects();
            OnServerSceneChanged(newSceneName);
        }

        public static void RegisterStartPosition(Transform start)
        {
            startPositions.Add(start);
            startPositions = startPositions.OrderBy(t => t.GetSiblingIndex()).ToList();
        }

        public static void UnRegisterStartPosition(Transform start) => startPositions.Remove(start);

        public Transform GetStartPosition()
        {
            startPositions.RemoveAll(t => t == null);
            if (startPositions.Count == 0)
                return null;
            if (playerSpawnMethod == PlayerSpawnMethod.Random)
                return startPositions[random.Next(startPositions.Count)];
            Transform start = startPositions[startPositionIndex % startPositions.Count];
            startPositionIndex = (startPositionIndex + 1) % startPositions.Count;
            return start;
        }

        #endregion

        #region Virtual callbacks: server

        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }

        /// <summary>Destroys the connection's player and the objects it owns.</summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);

        public virtual void OnServerReady(NetworkConnectionToClient conn) => NetworkServer.SetClientReady(conn);

        /// <summary>Creates the player from playerPrefab at GetStartPosition() and adds it for the connection.</summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            Transform start = GetStartPosition();
            GameObject player = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnServerError(NetworkConnectionToClient conn, TransportError error, string reason) { }

        public virtual void OnServerChangeScene(string newSceneName) { }

        public virtual void OnServerSceneChanged(string sceneName) { }

        #endregion

        #region Virtual callbacks: client

        /// <summary>Gets ready and asks for the player, unless the client waits for the server's scene.</summary>
        public virtual void OnClientConnect()
        {
            if (clientLoadedScene)
                return;
            if (!NetworkClient.ready)
                NetworkClient.Ready();
            if (autoCreatePlayer)
                NetworkClient.AddPlayer();
        }

        public virtual void OnClientDisconnect() { }

        public virtual void OnClientError(TransportError error, string reason) { }

        public virtual void OnClientNotReady() { }

        public virtual void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) { }

        /// <summary>Gets ready and asks for the player if there is none yet.</summary>
        public virtual void OnClientSceneChanged()
        {
            if (NetworkClient.isConnected && !NetworkClient.ready)
                NetworkClient.Ready();
            if (NetworkClient.isConnected && autoCreatePlayer && NetworkClient.localPlayer == null)
                NetworkClient.AddPlayer();
        }

        #endregion

        #region Virtual callbacks: start and stop

        public virtual void OnStartHost() { }

        public virtual void OnStartServer() { }

        public virtual void OnStartClient() { }

        public virtual void OnStopHost() { }

        public virtual void OnStopServer() { }

        public virtual void OnStopClient() { }

        /// <summary>Never raised by the stand-in (no round-trip time is measured).</summary>
        protected virtual void OnConnectionQualityChanged(ConnectionQuality previous, ConnectionQuality current)
        {
            Debug.Log("[Mirror] Connection Quality changed from " + previous + " to " + current);
        }

        #endregion
    }
}
