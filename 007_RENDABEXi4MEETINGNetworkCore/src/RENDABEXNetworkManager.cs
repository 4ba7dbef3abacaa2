/*
 * Extends Mirror's network manager for a meeting server and its clients. On the server,
 * OnStartServer registers message handlers that relay markers, teleports and chat to every client,
 * raise local events for asset strings and wrapped messages, and record which meeting each
 * connection belongs to. New joins are checked against a per-meeting attendee limit set by
 * setMaxAttendeesForMeetingID, and refused clients get a MeetingServerNetworkMessage. On the
 * client, OnStartClient registers kick and shutdown handlers that store a reason in
 * RENDABEXNetworkError before disconnecting, and OnClientError fills that reason from transport
 * errors only when none is stored yet. Spawn points live in static lists shared across instances
 * and are handed out by GetStartPosition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;
using System;
using System.Collections.Generic;
using System.Linq;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.ServerEvents;

namespace RENDABEX.i4MEETING.Network.Core
{
    public class RENDABEXNetworkManager : Mirror.NetworkManager
    {
        /// <summary>
        /// Raised on the server for a client's first connect message once it passes the attendee
        /// limit. The arguments are connection id, hostname, user role, remote address, player
        /// name, meeting id as sent, can-talk, is-talking and the player's identity.
        /// </summary>
        public event Action<int, string, string, string, string, string, bool, bool, NetworkIdentity> Connected;
        /// <summary>
        /// Takes the same arguments as Connected and is raised for connect messages whose
        /// newConnected flag is false, so listeners can update an existing attendee without a limit
        /// check.
        /// </summary>
        public event Action<int, string, string, string, string, string, bool, bool, NetworkIdentity> ConnectedChanged;
        /// <summary>
        /// Raised from OnServerDisconnect with the connection id, a fixed label, the address, this
        /// manager's playername and the meeting id recorded for the connection, or an empty string
        /// if none was recorded.
        /// </summary>
        public event Action<int, string, string, string, string> Disconnected;
        public event Action<string> ServerSceneChanged;

        /// <summary>
        /// Raised on the server with the text of each RENDABEXStringMessage a client sends; the
        /// message itself is not relayed to other clients.
        /// </summary>
        public event Action<string> TransmitAssetChange;

        public string playername { get; set; }
        public Transport Transport { get { return transport; } }

        /// <summary>
        /// Server-side map from connection id to upper-cased meeting id. Each connect message adds
        /// or overwrites an entry, and a disconnect removes it. ConnectionCountByMeetingID counts
        /// its values.
        /// </summary>
        private Dictionary<int, string> ConnectionIDToMeetingID = new Dictionary<int, string>();
        public string MeetingID { get; set; } = "";
        public string ServerID { get; set; } = "";

        [SerializeField] GameObject DebugConsole;
        public bool isDevelopmentVersion;
        public bool noSSL;
        public GameObject localPlayer;
        private string MirrorServerVers = "---";
        private List<GameObject> PlayerGameObjects = new List<GameObject>();

        public int ServerTickrate { get; set; } = 30;

        #region Singleton
        /// <summary>
        /// Mirror's static singleton cast to this type. It is null when no manager exists, and the
        /// explicit cast throws if the singleton is a different NetworkManager subclass.
        /// </summary>
        public static RENDABEXNetworkManager RENDABEXSingelton
        {
            get
            {
                return (RENDABEXNetworkManager)RENDABEXNetworkManager.singleton;
            }
        }
        #endregion

        #region Network Message Handlers

        void OnRENDABEXStringMessage(NetworkConnectionToClient conn, RENDABEXStringMessage message)
        {
            TransmitAssetChange?.Invoke(message.Message);
        }

        /// <summary>
        /// Echoes the marker message unchanged to every ready client, including the sender.
        /// </summary>
        void OnRENDABEXCreateMarkerMessage(NetworkConnectionToClient conn, RENDABEXCreateMarkerMessage message)
        {
            Mirror.NetworkServer.SendToAll(message);
        }

        void OnSendParentMarker(NetworkConnectionToClient arg1, RENDABEXMarkerParentMessage message)
        {
            Mirror.NetworkServer.SendToAll(message);
        }

        /// <summary>
        /// Rebuilds the teleport message from its location, rotation and id before broadcasting, so
        /// only those three fields reach the clients.
        /// </summary>
        void OnTeleportMessageInternal(NetworkConnectionToClient conn, TeleportMessage tmessage)
        {
            NetworkServer.SendToAll(new TeleportMessage()
            {
                location = tmessage.location,
                rotation = tmessage.rotation,
                id = tmessage.id
            });
        }

        void OnRENDABEXClientConnectMessage(NetworkConnectionToClient conn, RENDABEXClientConnectMessage ClientConnectMessage)
        {
            // Upper-casing makes meeting ids case-insensitive here and in the attendee table, so
            // "ab1" and "AB1" count as the same meeting.
            string MeetingID = ClientConnectMessage.MeetingID.ToUpper();
            // The entry is added or overwritten before the limit check, so the joining connection
            // is already included in the count below.
            if (!ConnectionIDToMeetingID.ContainsKey(conn.connectionId))
            {
                ConnectionIDToMeetingID.Add(conn.connectionId, MeetingID);
            }
            else
            {
                ConnectionIDToMeetingID[conn.connectionId] = MeetingID;
            }

            if (ClientConnectMessage.newConnected)
            {
                if (MaxAttendeesByMeetingID.ContainsKey(MeetingID))
                {
                    Debug.Log("Check new Connection : Connections for meetiongID - " + ConnectionCountByMeetingID(MeetingID).ToString() + " MaxAttendees - " + MaxAttendeesByMeetingID[MeetingID].ToString());
                    // Because the newcomer is already counted, "<=" admits exactly up to the
                    // limit. With a limit of 10, the tenth connection gives a count of 10 and is
                    // accepted, while the eleventh gives 11 and is refused.
                    if (ConnectionCountByMeetingID(MeetingID) <= MaxAttendeesByMeetingID[MeetingID])
                    {
                        Connected?.Invoke(conn.connectionId, ClientConnectMessage.Hostname, ClientConnectMessage.UserRole, conn.address,
                            ClientConnectMessage.playername, ClientConnectMessage.MeetingID, ClientConnectMessage.canTalk, 
                            ClientConnectMessage.isTalking, ClientConnectMessage.playerNetworkID);
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("To many users for Meeting {0}! Connection refused for connection: {1} with playername: {2}", MeetingID, conn.connectionId, ClientConnectMessage.playername));

                        // The refusal carries the Refused code, which the client's
                        // OnPrireToShutdown copies into RENDABEXNetworkError before disconnecting
                        // itself. The server does not close the connection here.
                        MeetingServerNetworkMessage MeetingServerMessage = new MeetingServerNetworkMessage();
                        MeetingServerMessage.ReasonCode = (int)RENDABEXShortNetworkError.Refused;
                        MeetingServerMessage.Reason = "To many users";
                        conn.Send(MeetingServerMessage);
                    } 
                }
                else
                {
                    // If no limit was registered through setMaxAttendeesForMeetingID, Connected
                    // does not fire and no refusal is sent, so the client gets no answer.
                    Debug.LogError("Have no MaxAttendees number for this Meeting " + MeetingID);
                }
            }
            else
            {
                // Messages that are not new skip the limit check entirely, for example a resend
                // that only carries changed voice flags.
                ConnectedChanged?.Invoke(conn.connectionId, ClientConnectMessage.Hostname, ClientConnectMessage.UserRole, conn.address,
                    ClientConnectMessage.playername, ClientConnectMessage.MeetingID, ClientConnectMessage.canTalk,
                    ClientConnectMessage.isTalking, ClientConnectMessage.playerNetworkID);
            }    
        }

        void OnRENDABEXKickMessage(KickMessage obj)
        {
            // The reason is stored before disconnecting so that OnClientError, which only fills in
            // a reason when none is set, keeps Kicked instead of a later transport error.
            RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Kicked;
            RENDABEXNetworkError.DisconnectReason = "Kicked from the Server";
            NetworkClient.Disconnect();
        }

        void OnPrireToShutdown(MeetingServerNetworkMessage obj)
        {
            // The server's integer code is cast straight to the enum, so codes map by number; for
            // example, 8 becomes Refused.
            RENDABEXNetworkError.ShortNetworkError = (RENDABEXShortNetworkError)obj.ReasonCode;
            RENDABEXNetworkError.DisconnectReason = obj.Reason;
            NetworkClient.Disconnect();
        }
        #endregion

        #region Start & Stop Callbacks

        /// <summary>
        /// These fields are static, so the round-robin index and the spawn list are shared by every
        /// manager instance.
        /// </summary>
        public static int startPositionIndex = 0;
        public static List<Transform> startPositions = new List<Transform>();

        // register a spawn point
        public static void RegisterStartPosition(Transform start)
        {
            startPositions.Clear();

            startPositions.Add(start);
            startPositions = startPositions.OrderBy(transform => transform.GetSiblingIndex()).ToList();
        }

        // unregister a spawn point
        public static void UnRegisterStartPosition(Transform start)
        {
            startPositions.Remove(start);
        }
        /// <summary>
        /// Searches the players spawned by OnServerAddPlayer one by one for a matching netId.
        /// Destroyed entries compare equal to null in Unity and are skipped, and the method returns
        /// null when nothing matches.
        /// </summary>
        public Transform getPlayerTransform(NetworkIdentity player)
        {
            foreach(GameObject player_obj in PlayerGameObjects)
            {
                if(player_obj != null)
                {
                    if (player_obj.GetComponent<NetworkIdentity>() != null)
                    {
                        if (player_obj.GetComponent<NetworkIdentity>().netId == player.netId)
                        {
                           return player_obj.transform;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the map entries whose meeting id equals the upper-cased argument. A null argument
        /// throws at ToUpper.
        /// </summary>
        public int ConnectionCountByMeetingID(string MeetingID)
        {
            MeetingID = MeetingID.ToUpper();
            if (ConnectionIDToMeetingID != null)
            {
                return ConnectionIDToMeetingID.Count(entry => entry.Value == MeetingID);
            }
            Debug.Log("ConnectionID to MeetingID map is missing!");
            return 0;
        }

        // automatically spawned players - uses round robin
        public Transform GetStartPosition()
        {
            // first remove any dead transforms
            startPositions.RemoveAll(t => t == null);

            // With no live spawn points, the caller spawns the player at the prefab's own
            // position.
            if (startPositions.Count == 0)
                return null;

            // Unity's integer Range excludes its upper bound, so every index from 0 to Count-1 can
            // be chosen.
            if (playerSpawnMethod == Mirror.PlayerSpawnMethod.Random)
            {
                return startPositions[UnityEngine.Random.Range(0, startPositions.Count)];
            }
            else
            {
                // Round robin example: with three points and an index of 2, point 2 is returned
                // and the index wraps to 0 for the next call.
                Transform startPosition = startPositions[startPositionIndex];
                startPositionIndex = (startPositionIndex + 1) % startPositions.Count;
                return startPosition;
            }
        }

        /// <summary>
        /// Sends the local player's identity to the server. Passing true for newConnection asks for
        /// the attendee-limit check and a Connected event, while false leads to ConnectedChanged.
        /// Hostname is always sent empty, and userMode is sent as the role.
        /// </summary>
        public void sendClientConnectMessage(bool newConnection, bool voiceCanTalk = false, bool voiceIsTalking = false)
        {
            NetworkClient.Send(new RENDABEXClientConnectMessage
            {
                playername = playername,
                UserRole = userMode,
                Hostname = "",
                MeetingID = MeetingID,
                canTalk = voiceCanTalk,
                isTalking = voiceIsTalking,
                newConnected = newConnection,
                playerNetworkID = NetworkClient.localPlayer
            });
        }

        public override void OnValidate()
        {
            base.OnValidate();
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
            // Replaces the inspector's maxConnections value on every start.
            maxConnections = 1000;
            // This code only ever switches development mode on, never off, so a true value set in
            // the inspector stays true in release builds. The result is then passed to
            // diagnostics.
            if (RENDABEXPlatformHelper.IsEditor || RENDABEXPlatformHelper.IsDevelopmentBuild || Debug.isDebugBuild)
            {
                isDevelopmentVersion = true;
            }
            RENDABEXDiagnostic.SetIsDevelopment(isDevelopmentVersion);
        }

        /// <summary>
        /// Called every frame
        /// </summary>
        public override void LateUpdate()
        {
            base.LateUpdate();
        }

        /// <summary>
        /// called when quitting the application by closing the window / pressing stop in the editor
        /// virtual so that inheriting classes' OnDestroy() can call base.OnDestroy() too
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void ConfigureHeadlessFrameRate()
        {
            base.ConfigureHeadlessFrameRate();
        }

        public override void OnApplicationQuit()
        {
            base.OnApplicationQuit();
        }

        public override void ServerChangeScene(string newSceneName)
        {
            base.ServerChangeScene(newSceneName);
        }

        public override void OnServerChangeScene(string newSceneName)
        {
            base.OnServerChangeScene(newSceneName);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            base.OnServerSceneChanged(sceneName);
            ServerSceneChanged?.Invoke(sceneName);
        }

        public override void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling)
        {
            base.OnClientChangeScene(newSceneName, sceneOperation, customHandling);
        }

        public override void OnClientSceneChanged()
        {
            base.OnClientSceneChanged();
        }

        /// <summary>
        /// called when a new client connects to the server
        /// </summary>
        /// <param name="conn">The connection of the player</param>
        public override void OnServerConnect(NetworkConnectionToClient conn)
        {
            base.OnServerConnect(conn);
        }

        /// <summary>
        /// called when a client is ready
        /// </summary>
        /// <param name="conn">Connection from client.</param>
        public override void OnServerReady(NetworkConnectionToClient conn)
        {
            base.OnServerReady(conn);
        }

        /// <summary>
        /// Called on the server when a client adds a new player with NetworkClient.AddPlayer.
        /// <para>The default implementation for this function creates a new player object from the playerPrefab.</para>
        /// </summary>
        /// <param name="conn">Connection from client.</param>
        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            // The spawned object is also recorded in PlayerGameObjects so that getPlayerTransform
            // can find it later by netId.
            Transform startPos = GetStartPosition();
            GameObject player = startPos != null
                ? Instantiate(playerPrefab, startPos.position, startPos.rotation)
                : Instantiate(playerPrefab);
            PlayerGameObjects.Add(player);

            // instantiating a "Player" prefab gives it the name "Player(clone)"
            // => appending the connectionId is WAY more useful for debugging!
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        /// <summary>
        /// called when a client disconnects
        /// </summary>
        /// <param name="conn">Connection from client.</param>
        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            base.OnServerDisconnect(conn);
            // Removing the entry lowers ConnectionCountByMeetingID for that meeting, which frees a
            // slot for the next join.
            if (ConnectionIDToMeetingID.ContainsKey(conn.connectionId))
            {
                String MeetingIDLoc = ConnectionIDToMeetingID[conn.connectionId];
                ConnectionIDToMeetingID.Remove(conn.connectionId);
                Disconnected?.Invoke(conn.connectionId, "Dummy", conn.address, playername, MeetingIDLoc);
            }
            else
            {
                // A connection that never sent a connect message has no meeting entry, so the
                // event reports an empty meeting id.
                Disconnected?.Invoke(conn.connectionId, "Dummy", conn.address, playername, "");
            }
        }

        /// <summary>
        /// called when a network error occurs on the client or server.
        /// </summary>
        /// <param name="conn">Connection to a client.</param>
        /// <param name="error">TransportError.</param>
        /// <param name="reason">String message for the error.</param>
        public override void OnServerError(NetworkConnectionToClient conn, TransportError error, string reason)
        {
            base.OnServerError(conn, error, reason);
            UnityEngine.Debug.LogWarning("Server Error for Connection " + conn.connectionId.ToString() + " ERROR: " + error.ToString() + "\nMessage : " + reason);
        }

        /// <summary>
        /// called when a client is connected to server
        /// </summary>
        public override void OnClientConnect()
        {
            base.OnClientConnect();
            // update logger with verified? Just in case meeting id is different
            RENDABEXDiagnostic.SetMeetingID(MeetingID);
        }

        /// <summary>
        /// called when a client is disconnected
        /// </summary>
        public override void OnClientDisconnect()
        {
            base.OnClientDisconnect();
            RENDABEXDiagnostic.SetMeetingID("Lobby");
        }

        /// <summary>
        /// called when a client is NOT connected to server
        /// </summary>
        public override void OnClientNotReady()
        {
            base.OnClientNotReady();
        }

        /// <summary>
        /// called when a client receives a network error message
        /// </summary>
        /// <param name="error">TransportError.</param>
        /// <param name="reason">String message for the error.</param>
        public override void OnClientError(TransportError error, string reason)
        {
            base.OnClientError(error, reason);
            UnityEngine.Debug.LogWarning("Client Error : " + error.ToString() + "\nMessage: " + reason);
            // Only the first reason is kept. If a kick, a shutdown message or an earlier error
            // already set a code, this transport error is logged but neither the code nor the text
            // is replaced.
            if (RENDABEXNetworkError.ShortNetworkError == 0)
            {
                switch (error)
                {
                    case TransportError.InvalidSend:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.InvalidSend;
                        break;
                    case TransportError.InvalidReceive:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.InvalidReceive;
                        break;
                    case TransportError.Timeout:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Timeout;
                        break;
                    case TransportError.ConnectionClosed:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.ConnectionClosed;
                        break;
                    case TransportError.Congestion:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Congestion;
                        break;
                    case TransportError.DnsResolve:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.DnsResolve;
                        break;
                    case TransportError.Unexpected:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Unexpected;
                        break;
                    case TransportError.Refused:
                        RENDABEXNetworkError.ShortNetworkError = RENDABEXShortNetworkError.Refused;
                        break;
                    // A transport error without a matching short code leaves ShortNetworkError at
                    // Nothing, although the reason text below is still stored.
                    default:
                        break;
                }
                RENDABEXNetworkError.DisconnectReason = reason;
            }
        }

        /// <summary>
        /// This is invoked when the host is started.
        /// </summary>
        public override void OnStartHost()
        {
            base.OnStartHost();
        }

        /// <summary>
        /// This is invoked when the server is started.
        /// </summary>
        public override void OnStartServer()
        {
            base.OnStartServer();
            // Passing false lets these handlers run for connections that have not been
            // authenticated by Mirror's authenticator.
            NetworkServer.RegisterHandler<RENDABEXClientConnectMessage>(OnRENDABEXClientConnectMessage, false);
            NetworkServer.RegisterHandler<RENDABEXMarkerParentMessage>(OnSendParentMarker, false);
            NetworkServer.RegisterHandler<RENDABEXCreateMarkerMessage>(OnRENDABEXCreateMarkerMessage, false);
            NetworkServer.RegisterHandler<RENDABEXStringMessage>(OnRENDABEXStringMessage, false);
            NetworkServer.RegisterHandler<TeleportMessage>(OnTeleportMessageInternal, false);
            NetworkServer.RegisterHandler<RENDABEXChatMessage>(OnRENDABEXChatMessageInternal, false);
            NetworkServer.RegisterHandler<RENDABEXWrappedMessage>(OnRENDABEXWrappedMessage, false);
           

            RENDABEXNetworkEvents.StartServer();
            // update logger with verified? Just in case meeting id is different
            RENDABEXDiagnostic.SetMeetingID(MeetingID);
            RENDABEXDiagnostic.SetIsServer(true);
            RENDABEXDiagnostic.EnableCrashReports();
        }

        /// <summary>
        /// Passes the wrapped payload to RENDABEXNetworkEvents on the server instead of relaying
        /// the message here.
        /// </summary>
        private void OnRENDABEXWrappedMessage(NetworkConnectionToClient arg1, RENDABEXWrappedMessage arg2)
        {
            RENDABEXNetworkEvents.ServerSendWrappedMessage(arg2.Message);
        }

        /// <summary>
        /// Relays chat unchanged to every ready client, including the sender.
        /// </summary>
        private void OnRENDABEXChatMessageInternal(NetworkConnectionToClient arg1, RENDABEXChatMessage arg2)
        {
            NetworkServer.SendToAll(arg2);
        }

        /// <summary>
        /// This is called when a client is started.
        /// </summary>
        public override void OnStartClient()
        {
            base.OnStartClient();
            RENDABEXDiagnostic.SetIsServer(false);
            // These handlers are paired with the unregistrations in OnStopClient, so a restarted
            // client registers them again.
            NetworkClient.RegisterHandler<KickMessage>(OnRENDABEXKickMessage, false);
            NetworkClient.RegisterHandler<MeetingServerNetworkMessage>(OnPrireToShutdown, false);
        }

        /// <summary>
        /// called when the host client stops
        /// </summary>
        public override void OnStopHost()
        {
            base.OnStopHost();
        }

        /// <summary>
        /// called when server stops listening
        /// </summary>
        public override void OnStopServer()
        {
            base.OnStopServer();
            RENDABEXNetworkEvents.StopServer();
        }

        /// <summary>
        /// called when a client stops
        /// </summary>
        public override void OnStopClient()
        {
            base.OnStopClient();
            // Clears the per-session client state so that a later reconnect starts from its
            // defaults.
            MirrorServerVers = "---";
            localPlayer = null;
            Debug.Log("Logout!");
            // unregister remaining message handlers
            NetworkClient.UnregisterHandler<KickMessage>();
            NetworkClient.UnregisterHandler<MeetingServerNetworkMessage>();
        }
        /// <summary>
        /// Server-side attendee limits keyed by upper-cased meeting id. A meeting's limit must be
        /// set before its clients send new-connection messages.
        /// </summary>
        Dictionary<string, int> MaxAttendeesByMeetingID = new Dictionary<string, int>();
        public string userMode = "";

        /// <summary>
        /// Adds or replaces the limit. The id is upper-cased to match the keys stored from connect
        /// messages.
        /// </summary>
        public void setMaxAttendeesForMeetingID(string MeetingID, int MaxAttendees)
        {
            MeetingID = MeetingID.ToUpper();
            if (MaxAttendeesByMeetingID.ContainsKey(MeetingID))
            {
                MaxAttendeesByMeetingID[MeetingID] = MaxAttendees;
            }
            else
            {
                MaxAttendeesByMeetingID.Add(MeetingID, MaxAttendees);
            }
        }

        protected override void OnConnectionQualityChanged(ConnectionQuality previous, ConnectionQuality current)
        {
            // Mirror's default quality-change handling runs only in development builds; in other
            // builds changes are ignored.
            if(isDevelopmentVersion)
            {
                base.OnConnectionQualityChanged(previous, current);
            }
        }
        #endregion
    }
}
