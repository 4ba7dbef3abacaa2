/*
 * Connects a Mirror game server to a separate management service through a WebSocket client.
 * Server-side events such as players joining, changing or leaving, asset changes and wrapped
 * messages go out as UTF-8 text of the form "Type:payload". Text coming back is split at its first
 * colon and dispatched by its lower-cased type. Incoming commands create or remove the per-meeting
 * manager set, apply meeting configuration, answer position and meeting queries, kick players or
 * quit the process. isConnected gates every outbound client event and the alive loop, and a lost
 * connection starts a single guarded reconnect loop that quits the application once its attempts
 * run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using RENDABEX.i4MEETING.Convert;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Network.Wrapper;
using RENDABEX.i4MEETING.ServerEvents;
using RENDABEX.i4MEETING.Utility;
using Mirror;
using Mirror.SimpleWeb;
using Newtonsoft.Json;
using UnityEngine;
using VPC_Service_API.Model;

namespace RENDABEX.i4MEETING.Network.Server
{
    public class VPCServiceClient : MonoBehaviour
    {
        /// <summary>
        /// Number of reconnect attempts Reconnect makes before it calls Application.Quit. With 2
        /// attempts and a 5-second wait after each, the process quits about 10 seconds after the
        /// connection is lost.
        /// </summary>
        private int ReconnectTries = 2;
        /// <summary>
        /// Selects which ModelManager call WaitForModelmanager makes once the manager is found.
        /// Only the two bundle modes use the meeting id.
        /// </summary>
        private enum ModelManagerMode
        {
            Add, Remove,Transform,BundleAdd,BundleRemove
        }

        /// <summary>
        /// The transport is used only as a client toward the service. It is separate from the
        /// Mirror transport that serves players, which is read through networkManager.Transport.
        /// </summary>
        [SerializeField] SimpleWebTransport websocketTransport = null;

        /// <summary>
        /// Upper-cased ids of the meetings whose managers were created here. AddMeetingIfNotExist
        /// keeps this list free of duplicates, and its content is the reply to "getmeetings".
        /// </summary>
        private List<string> MeetingsOnThisMirrorServer = new List<string>();

        RENDABEXNetworkManager networkManager;

        /// <summary>
        /// One voice mode for the whole component, not for each meeting. The last
        /// "configurationchanged" that found a voice manager sets it, and TransmitClientConnect
        /// reads it for every joining player whatever their meeting.
        /// </summary>
        private VoiceMode _voiceMode;

        public VoiceMode voiceMode
        {
            get { return _voiceMode; }
            set { _voiceMode = value; }
        }

        public string WebsocketServer { get; set; }

        public string DomainName { get; set; }

        /// <summary>
        /// Set only by the transport's connected, error and disconnected callbacks. It decides
        /// whether client events are sent and whether the alive loop keeps running.
        /// </summary>
        private bool isConnected;
        /// <summary>
        /// Guards Reconnect so that an error followed by a disconnect does not start two reconnect
        /// loops at once.
        /// </summary>
        private bool ReconnectRunning = false;
        /// <summary>
        /// Set before a deliberate disconnect so that the disconnect callback does not lead to
        /// reconnecting. StartWebSocketConnection clears it again.
        /// </summary>
        private bool stopRequested = false;
        /// <summary>
        /// Holds the parts of split messages until they are complete. It is cleared on error and on
        /// disconnect so that parts from one connection never combine with parts from the next.
        /// </summary>
        private WrappedMessageManager wrappedMessageManager;

        /// <summary>
        /// Wires this component to the server's start and stop events and to the network manager's
        /// player and asset events. Because this is done in Awake, the handlers are registered
        /// before the server can start.
        /// </summary>
        private void Awake()
        {
            wrappedMessageManager = new WrappedMessageManager();
            networkManager = GetComponent<RENDABEXNetworkManager>();
            WebsocketServer = "192.168.2.110";
            RENDABEXNetworkEvents.OnStartServer += StartWebSocketConnection;
            RENDABEXNetworkEvents.OnStopServer += StopWebSocketConnection;

            RENDABEXNetworkEvents.OnServerSendWrappedMessage += TransmitWrappedMessage;

            networkManager.Connected += TransmitClientConnect;
            networkManager.ConnectedChanged += TransmitClientChanged;
            networkManager.Disconnected += TransmitClientDisconnect;
            networkManager.ServerSceneChanged += ServerChangedScene;
            networkManager.TransmitAssetChange += TransmitAssetChange;
        }

        /// <summary>
        /// The scene name is matched as a substring, so any path that contains "GamePlay.unity"
        /// triggers the removal.
        /// </summary>
        private void ServerChangedScene(string SceneName)
        {
            if (SceneName.Contains("GamePlay.unity"))
            {
                removeMRTKObejcts();
            }
        }

        /// <summary>
        /// The callbacks are assigned again on every attempt, so repeated calls from Reconnect
        /// replace them rather than add more. A failure is only logged. Reconnect is started by the
        /// transport's error and disconnect callbacks, not by this catch.
        /// </summary>
        private void StartWebSocketConnection()
        {
            Debug.Log("Try to create Websocket Connection to : " + WebsocketServer);
            // Clearing the flag here lets a connection started after StopWebSocketConnection
            // reconnect again if it is lost.
            stopRequested = false;
            try
            {
                websocketTransport.OnClientDataReceived = OnDataRecived;
                websocketTransport.OnClientConnected = OnClientConnected;
                websocketTransport.OnClientError = OnClientError;
                websocketTransport.OnClientDisconnected = OnClientDisconnected;
                websocketTransport.ClientConnect(WebsocketServer);
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot Connect to " + WebsocketServer + " " + e.Message);
            }
        }
        /// <summary>
        /// The client transport is ticked by hand here. Received data and the connect, error and
        /// disconnect callbacks are delivered from this call on the main thread, so without it
        /// nothing from the service would be processed.
        /// </summary>
        private void Update()
        {
            websocketTransport?.ClientEarlyUpdate();
        }

        /// <summary>
        /// FindGameObjectsWithTag throws when a tag is not defined in the project. The catch turns
        /// that into a log entry, and if the first tag fails the second tag is not processed.
        /// </summary>
        private void removeMRTKObejcts()
        {
            try
            {
                RemoveObjectWithTag("MixedRealityToolkit");
                RemoveObjectWithTag("MixedRealityPlayspace");
            }
            catch (Exception e)
            {
                Debug.LogError("Error at Remove MRTK Objects : " + e.Message);
            }
        }

        /// <summary>
        /// The objects are deactivated, not destroyed, despite the log text. FindGameObjectsWithTag
        /// returns only active objects, so running this again skips the ones already hidden.
        /// </summary>
        private void RemoveObjectWithTag(string tag)
        {
           foreach(GameObject obj in GameObject.FindGameObjectsWithTag(tag))
            {
                if (obj != null)
                {
                    Debug.Log("Destroy : " + obj.name);
                    obj.SetActive(false);
                }
            }
        }
        /// <summary>
        /// The flag must be set before ClientDisconnect. The disconnect callback then starts
        /// Reconnect, whose loop condition sees stopRequested and ends without trying.
        /// </summary>
        private void StopWebSocketConnection()
        {
            stopRequested = true;
            websocketTransport.ClientDisconnect();
        }

        /// <summary>
        /// The connection is treated as lost. Pending wrapped-message parts are dropped, and
        /// Reconnect is started; if a loop is already running, this start does nothing.
        /// </summary>
        private void OnClientError(TransportError error, string reason)
        {
            isConnected = false;

            StopCoroutine(AliveMessageLoop());
            StartCoroutine(Reconnect());

            wrappedMessageManager.Clear();
            Debug.LogError(string.Format("WebSocketClient Connect Error {0} : {1}", error, reason));
        }

        /// <summary>
        /// On every successful connect, including reconnects, the service is told again which
        /// meeting, server id, domain and port this server holds.
        /// </summary>
        private void OnClientConnected()
        {
            Debug.Log("Websocket connect to " + WebsocketServer);
            isConnected = true;
            StartCoroutine(AliveMessageLoop());
            TransmitMirrorConnectMessage();
        }

       
        /// <summary>
        /// Handles the same as OnClientError: the connection is marked down, a single reconnect
        /// loop is started and partial wrapped messages are discarded.
        /// </summary>
        private void OnClientDisconnected()
        {
            isConnected = false;
            StopCoroutine(AliveMessageLoop());
            StartCoroutine(Reconnect());

            Debug.LogError("WebSocketClient Disconnected!");
           
            wrappedMessageManager.Clear();
        }

        /// <summary>
        /// Waits first and then sends, so the first "Alive" goes out 60 real-time seconds after
        /// connecting. The loop ends at the first check after isConnected becomes false.
        /// </summary>
        private IEnumerator AliveMessageLoop()
        {
            var wait = new WaitForSecondsRealtime(60);
            while (isConnected)
            {
                yield return wait;
                TransmitWebsocketMessge("Alive");
            }
        }


        /// <summary>
        /// Only the id, name, meeting and address are meaningful in the disconnect report. The role
        /// is empty, both voice flags are false, and Hostname fills the host field.
        /// </summary>
        private void TransmitClientDisconnect(int ID, string Hostname, string IPAdress, string username, string sMeetingID)
        {

            if (!isConnected)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(IPAdress))
            {
                IPAdress = "0";
            }
            
            MirrorClientInfo info = new MirrorClientInfo(ID, username,"", sMeetingID, ToInt(IPAdress), Hostname, false, false, null);
            TransmitWebsocketMessge("ClientDisconnect:" + info.ToJson());
        }
        
        /// <summary>
        /// The voiceEnabled argument is overridden by the component-wide voiceMode. Off and
        /// Push2Talk report false and On reports true; any other value keeps the argument as
        /// passed.
        /// </summary>
        private void TransmitClientConnect(int ID, string Hostname,string UserRole, string IPAdress, string playername, string meetingid, bool voiceEnabled, bool voiceIsTalking, NetworkIdentity playerNetworkID)
        {
            if (!isConnected)
            {
                return;
            }
            switch (voiceMode)
            {
                case VoiceMode.Off:
                    voiceEnabled = false;
                    break;
                case VoiceMode.On:
                    voiceEnabled = true;
                    break;
                case VoiceMode.Push2Talk:
                    voiceEnabled = false;
                    break;
            }


            // The address string fills both the numeric address and the host field of the record,
            // and Hostname is not sent.
            MirrorClientInfo info = new MirrorClientInfo(ID, playername, UserRole, meetingid, ToInt(IPAdress), IPAdress, voiceEnabled,voiceIsTalking,null);
            TransmitWebsocketMessge("ClientConnect:" + info.ToJson());
        }

        /// <summary>
        /// Unlike TransmitClientConnect, the voice flags are passed through exactly as received.
        /// </summary>
        private void TransmitClientChanged(int ID, string Hostname, string UserRole, string IPAdress, string playername, string meetingid, bool voiceEnabled, bool voiceIsTalking, NetworkIdentity playerNetworkID)
        {
            if (!isConnected)
            {
                return;
            }


            MirrorClientInfo info = new MirrorClientInfo(ID, playername, UserRole, meetingid, ToInt(IPAdress), IPAdress, voiceEnabled, voiceIsTalking, null);
            TransmitWebsocketMessge("ClientChanged:" + info.ToJson());
        }

       
        /// <summary>
        /// Forwards the change to the service and also applies it to the local ModelManager as a
        /// transform. The local step may be delayed until the manager exists. Unlike client events,
        /// this is not gated by isConnected.
        /// </summary>
        public void TransmitAssetChange(string asset)
        {
            TransmitWebsocketMessge("assetChanged:"+asset);
            StartCoroutine(WaitForModelmanager(asset, ModelManagerMode.Transform));
        }
        

        private void TransmitMirrorConnectMessage()
        {

            // The meeting and server ids come from the network manager singleton, and the port
            // from the Mirror transport that serves players.
            MirrorServerInfo serverInfo =new MirrorServerInfo(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID,RENDABEXNetworkManager.RENDABEXSingelton.ServerID,DomainName, (int)networkManager.Transport.port, null);
            TransmitWebsocketMessge("MirrorConnect:"+serverInfo.ToJson());
        }

        private void TransmitWrappedMessage(string Message)
        {
            TransmitWebsocketMessge("WrappedMessage:" + Message);
        }

        /// <summary>
        /// The single outbound path for every message. A null message is dropped. Callers check
        /// isConnected themselves; this method only checks that the transport field is set.
        /// </summary>
        private void TransmitWebsocketMessge(string message)
        {
            
            if (message == null)
            {
                return;
            }
            

            if (websocketTransport != null)
            {
                // The alive message is left out of the log so that the 60-second heartbeat does
                // not flood it.
                if (message != "Alive")
                {
                    Debug.Log("SEND MESSAGE TO VPC_SERVICE:\n-----------------------------------\n" + message +
                              "\n------------------------------------\n");
                }
                var segment = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));

                // A failed send is only logged, and the message is lost with no retry.
                try
                {
                    websocketTransport.ClientSend(segment);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error at send something to the Server: " + e.Message);
                }
            }
            else
            {
                Debug.LogError("No webSocket Connection cannot send: " + message);
            }
            
        }

        /// <summary>
        /// arg1 is the channel and is used only in the log.
        /// </summary>
        private void OnDataRecived(ArraySegment<byte> arg0, int arg1)
        {
            string dataString;
            try
            {
                dataString = Encoding.UTF8.GetString(arg0.Array, arg0.Offset, arg0.Count);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at Message encoding : "+e.Message);
                return;
            }

            // Replies to the alive message are dropped before logging, so the heartbeat stays out
            // of the log in both directions.
            if (dataString.Contains("KeepAlive Reply"))
            {
               
                return;
            }
            Debug.Log("WebSocket Message:\n---------------------------------------\nChannel : " + arg1 + "\ndata recived:\n" + dataString + "\n---------------------------------------\n");
            splitReceivedMessage(dataString);
        }

        /// <summary>
        /// The message is split at the first colon only, so a JSON payload keeps its own colons.
        /// For example, "AssetAdd:{\"Id\":1}" gives the type "AssetAdd" and the payload {"Id":1}.
        /// Text with no colon is rejected with a warning, and a leading colon yields an empty type,
        /// which is rejected as an error.
        /// </summary>
        private void splitReceivedMessage(string ReceivedMessage)
        {
            string[] words;
            words = ReceivedMessage.Split(":".ToCharArray(), 2);
            if (words.Length != 2)
            {
                Debug.LogWarning("Message have not the Right Format!\nReceivedMessage" + ReceivedMessage);
                return;
            }
            string MessageType = words[0];
            string message = words[1];


            if (string.IsNullOrEmpty(MessageType))
            {
                Debug.LogError("Splitmessage type unknown!");
                return;
            }

            // The type is lower-cased, so matching in MessageTypFilter ignores case: "KickPlayer",
            // "kickplayer" and "KICKPLAYER" all reach the same handler.
            MessageTypFilter(MessageType.ToLower(), message);
        }

        private void MessageTypFilter(string MessageType, string message)
        {
            switch (MessageType.ToLower())
            {
                // The three asset commands run through WaitForModelmanager, so they can arrive
                // before the ModelManager exists and are applied once it is found.
                case "assetadd":
                    ReceivedAssetAdd(message);
                    break;
                case "assetremove":
                    ReceivedAssetRemove(message);
                    break;
                case "assetchanged":
                    ReceivedAssetChanged(message);
                    break;
                
                case "configurationchanged":
                    ReceivedConfigurationChanged(message);
                    break;
                case "addmeeting":
                    ReceivedAddMeeting(message);
                    break;
                case "deletemeeting":
                    ReceivedDeleteMeeting(message);
                    break;
                case "getmeetings":
                    ReceivedGetMeetings(message);
                    break;
                
                case "getplayerposition":
                    ReceivedGetPlayerPosition(message);
                    break;
                case "sendmessage":
                    ReceivedDialogMessage(message);
                    break;
                case "kickplayer":
                    ReceivedKickMessage(message);
                    break;
                case "version":
                    // Runs as a coroutine because VersionManager may not be created yet when the
                    // version arrives.
                    StartCoroutine(ReceivedVersionMessage(message));
                    break;
                case "wrappedmessage":
                    // A wrapped message carries one part of a longer message. Once all parts are
                    // present, the reassembled text is dispatched again as if it had arrived
                    // whole.
                    ReceivedWrappedMessage(message);
                    break;

                case "cleanchat":
                    ReceivedCleanChatMessage(message);
                    break;
                case "mirrorexit":
                    MirrorExitMessage(message);
                    break;
                default:
                    Debug.LogError("Dont know what to do with : " + MessageType);
                    break;
            }
        }

        /// <summary>
        /// The payload is ignored. Any "mirrorexit" shuts the process down.
        /// </summary>
        private void MirrorExitMessage(string message)
        {
            Debug.Log("Mirror Exit message reveived! shutdown");
            StartCoroutine(ShutdownWithDelay());
        }

        /// <summary>
        /// The quit is delayed by 2 real-time seconds. Realtime waits keep working even when
        /// Time.timeScale is 0.
        /// </summary>
        private IEnumerator ShutdownWithDelay()
        {
            yield return new WaitForSecondsRealtime(2);
            Application.Quit();
        }

        private void ReceivedCleanChatMessage(string message)
        {
            try
            {
                MirrorServerInfo MeetingInfo = JsonConvert.DeserializeObject<MirrorServerInfo>(message);
                if (MeetingInfo != null)
                {
                    // The chat manager is looked up by the meeting id exactly as sent, without
                    // upper-casing. Nothing happens if no manager is registered under that key.
                    if (ManagerService<RENDABEXNetworkChat>.TryGetManager(MeetingInfo.MeetingId, out RENDABEXNetworkChat chat))
                    {
                        chat.CleanTextChat();
                    }
                    
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error on delete Meeting to MirrorServer: " + e.Message);
            }
        }
        
        /// <summary>
        /// AddMessage returns an empty string while parts are still missing. A complete result is
        /// passed back into splitReceivedMessage, so the reassembled text must itself have the
        /// "Type:payload" form and may itself be another wrapped message.
        /// </summary>
        private void ReceivedWrappedMessage(string message)
        {
            try
            {
                MeetingInfoWrapper wrapper = JsonConvert.DeserializeObject<MeetingInfoWrapper>(message);
                message = wrappedMessageManager.AddMessage(wrapper);

                if (message.Length <= 0)
                {
                    Debug.Log("wait for missing Messages");
                }
                else
                {
                    splitReceivedMessage(message);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can not deserialize to wrapper: "+e.Message);
            }
        }

        private void ReceivedKickMessage(string message)
        {
            try
            {
                // The kick is a KickMessage sent to the player's connection. What the player does
                // with it is left to the receiving side.
                PlayerIDJson player = JsonConvert.DeserializeObject<PlayerIDJson>(message);
                Debug.Log("Kick Player :" + player.PlayerID);
                if (NetworkServer.connections[player.PlayerID] != null)
                    NetworkServer.connections[player.PlayerID].Send(new KickMessage());
            }
            catch (Exception e)
            {
                Debug.LogError("Error at kick Player : " + e.Message);
            }
        }

        /// <summary>
        /// Checks for VersionManager immediately and then after each 1-second wait, giving eleven
        /// checks in about eleven seconds. After the last check it logs an error and the version is
        /// not stored.
        /// </summary>
        private IEnumerator ReceivedVersionMessage(string message)
        {
            var wait = new WaitForSecondsRealtime(1);
            int tries = 0;
            while (tries <= 10)
            {
                if (VersionManager.Instance != null)
                {
                    VersionManager.Instance.VPCServiceVersion = message;    
                    yield break;
                }
                yield return wait;
                tries++;
            }
            Debug.LogError("Can´t find Version Manager!");
        }

        private void ReceivedDialogMessage(string message)
        {
            try
            {
                // The first entry of Params is the text shown to every player of the meeting. An
                // empty or missing Params fails and lands in the catch.
                MeetingCommand cmd = JsonConvert.DeserializeObject<MeetingCommand>(message);
                if (ManagerService<RENDABEXNetworkMessageDialogManager>.TryGetManager(cmd.MeetingId, out var MessageManger))
                {
                    MessageManger.SendMessageDialogToAll(cmd.Params[0]);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at parse json meeting Command : " + e.Message);
            }
        }

        private void ReceivedAssetAdd(string message)
        {
            StartCoroutine(WaitForModelmanager(message, ModelManagerMode.Add));
        }

        private void ReceivedAssetRemove(string message)
        {
            StartCoroutine(WaitForModelmanager(message, ModelManagerMode.Remove));
        }

        private void ReceivedAssetChanged(string message)
        {
            StartCoroutine(WaitForModelmanager(message, ModelManagerMode.Transform));
        }

        /// <summary>
        /// Replies with the player's rounded position and a rotation built from the head's pitch
        /// and the body's yaw. The reply's roll is always 0, and its id and name are fixed at 0 and
        /// the text "null".
        /// </summary>
        private void ReceivedGetPlayerPosition(string message)
        {
            Debug.Log("Get Player Position Message : " + message);
            try
            {
                PlayerIDJson player = JsonConvert.DeserializeObject<PlayerIDJson>(message);
                // The reply is built only when at least one connection exists and the requested id
                // has a player transform. Otherwise nothing is sent back.
                if (NetworkServer.connections.Count >= 1)
                {
                    if (NetworkServer.connections[player.PlayerID] != null){
                        Transform PlayerTransfrom = RENDABEXNetworkManager.RENDABEXSingelton.getPlayerTransform(NetworkServer.connections[player.PlayerID].identity);

                        if (PlayerTransfrom != null)
                        {
                            var playerSync = PlayerTransfrom.gameObject.GetComponent<IPlayer>();
                            Vector3 playerhead = Vector3.zero;
                            if (playerSync != null)
                            {
                                playerhead = playerSync.PlayerHeadRotationEuler;
                            }
                            else
                            {
                                Debug.LogError("NO HEAD FOUND!");
                            }

                            Vector3 playerbody = PlayerTransfrom.position.Round(2);

                            // The rotation combines the x angle of the head's Euler rotation with
                            // the y angle of the body transform. For example, a head pitch of 15
                            // and a body yaw of 90 give (15, 90, 0).
                            Vector3 playerRotation = new Vector3(playerhead.x, PlayerTransfrom.rotation.eulerAngles.y,0f);
                            playerRotation = playerRotation.Round(2);

                            SpawnPoint PlayerPosition = new SpawnPoint(0, player.PlayerID, "null", playerSync.PlayerMeetingID, ApiConverter.Vector3ToDefVector(playerbody), ApiConverter.Vector3ToDefVector(playerRotation));

                            Debug.Log("Transmitt message: PlayerPositon:" + PlayerPosition.ToJson());
                            // The reply prefix is sent exactly as written, and the receiving side
                            // has to match it.
                            TransmitWebsocketMessge("PlayerPositon:" + PlayerPosition.ToJson());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at RecivedGetPlayerPosition : "+e.Message);
            }
        }

     

        /// <summary>
        /// Applies a full meeting configuration. The meeting's managers are ensured first, bundles
        /// and spawn points are handed to deferred coroutines, chat and voice are set when their
        /// managers are found, each listed client's voice permission and role are applied, and the
        /// attendee limit is updated.
        /// </summary>
        private void ReceivedConfigurationChanged(string message)
        {
            Debug.Log("RevicedConfigurationChanged");

            try
            {
                VPC_Service_API.Model.MeetingInfo MeetingConfigChanged = JsonConvert.DeserializeObject<VPC_Service_API.Model.MeetingInfo>(message);
                // Runs before the coroutines below, so the managers the spawn-point coroutine
                // polls for are requested in this same call.
                AddMeetingIfNotExist(MeetingConfigChanged.MeetingId);
                StartCoroutine(MirrorClientAssetBundleNextFrame(MeetingConfigChanged.AssetBundles, MeetingConfigChanged.MeetingId));
                StartCoroutine(MirrorClientSpawnPointNextFrame(MeetingConfigChanged.SpawnPoints , MeetingConfigChanged.MeetingId));

                //check if chat enabled 
                if (ManagerService<RENDABEXNetworkChat>.TryGetManager(MeetingConfigChanged.MeetingId, out var chatManager))
                {
                    // Chat is enabled only when ChatMode is present and equal to enabled. A
                    // missing ChatMode disables it.
                    if ((MeetingConfigChanged.ChatMode != null) && ((VPC_Service_API.Model.MeetingInfo.ChatModeEnum)MeetingConfigChanged.ChatMode == VPC_Service_API.Model.MeetingInfo.ChatModeEnum.enabled))
                    {
                        chatManager.SetChatEnabled(true);
                    }
                    else
                    {
                        chatManager.SetChatEnabled(false);
                    }
                }
                //check Voice mode
                if (ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager(MeetingConfigChanged.MeetingId,out var voiceManager))
                {
                    // Writes the component-wide voiceMode, which also changes what
                    // TransmitClientConnect reports for later joins in every meeting. A missing
                    // value means Off.
                    if (MeetingConfigChanged.VoiceMode != null)
                        voiceMode = (VoiceMode)MeetingConfigChanged.VoiceMode;
                    else
                        voiceMode = VoiceMode.Off;

                    voiceManager.SetMeetingVoiceMode(voiceMode);
                    // The configured value is scaled down by 10 before it is passed on, so a
                    // setting of 5 becomes 0.5.
                    voiceManager.SetSpecialBlend(MeetingConfigChanged.VoiceMode3D / 10f);
                }

                if (MeetingConfigChanged.Clients != null)
                {
                    // Each listed client gets its voice permission in that client's own meeting,
                    // and its role if the client has a live connection.
                    foreach (var clinet in MeetingConfigChanged.Clients)
                    {
                        MirrorClientVoiceMode(clinet);
                        MirrorClientUserMode(clinet);
                    }
                }

                // The attendee limit is keyed by the upper-cased meeting id, matching how meetings
                // are stored in this component.
                RENDABEXNetworkManager.RENDABEXSingelton.setMaxAttendeesForMeetingID(MeetingConfigChanged.MeetingId.ToUpper(), MeetingConfigChanged.LicenseCountAttendees);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at Configuration Changed: "+e.Message);
            }
        }

        private void ReceivedAddMeeting(string message)
        {
            Debug.Log("ReceivedAddMeeting");

            try
            {
                // Only MeetingId is used from the payload. An unknown meeting creates its
                // managers, and a known meeting changes nothing.
                MirrorServerInfo MeetingInfo = JsonConvert.DeserializeObject<MirrorServerInfo>(message);

                if (MeetingInfo != null)
                {
                    AddMeetingIfNotExist(MeetingInfo.MeetingId);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error on Add Meeting to MirrorServer: "+e.Message);
            }
        }

        private void ReceivedDeleteMeeting(string message)
        {
            Debug.Log("ReceivedDeleteMeeting");

            try
            {
                // Deleting a meeting that this server does not hold does nothing, and no players
                // are notified.
                MirrorServerInfo MeetingInfo = JsonConvert.DeserializeObject<MirrorServerInfo>(message);

                if (MeetingInfo != null)
                {
                    DeleteMeeting(MeetingInfo.MeetingId);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error on delete Meeting to MirrorServer: " + e.Message);
            }
        }

        private void ReceivedGetMeetings(string message)
        {
            Debug.Log("ReceivedGetMeetings");

            try
            {
                // The ids are joined without quotes. Meetings "ABC" and "XYZ" give
                // "MeetingsOnMirrorServer:[ABC, XYZ]", and no meetings give
                // "MeetingsOnMirrorServer:[]".
                TransmitWebsocketMessge("MeetingsOnMirrorServer:["+ string.Join(", ",MeetingsOnThisMirrorServer.ToArray()) +"]");
            }
            catch (Exception e)
            {
                Debug.LogError("Error on get Meetings from MirrorServer: " + e.Message);
            }
        }
        private void MirrorClientVoiceMode(MirrorClientInfo ClientInfo)
        {
            // The client's own meeting id selects the voice manager, so clients listed in one
            // configuration can reach managers of other meetings.
            if (ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager(ClientInfo.MeetingId, out var manager))
            {
                manager.SetPlayerCanTalk(ClientInfo.Id, ClientInfo.VoiceEnabled);
            }
        }

        private void MirrorClientUserMode(MirrorClientInfo ClientInfo)
        {

            var connectionId = ClientInfo.Id;
            // An id with no live connection is skipped, so the remaining clients in the caller's
            // loop are still applied.
            if (!NetworkServer.connections.TryGetValue(connectionId, out var clientConnection))
            {
                return;
            }
            Transform PlayerTransfrom = RENDABEXNetworkManager.RENDABEXSingelton.getPlayerTransform(clientConnection.identity);

            if (PlayerTransfrom != null)
            {
                GameObject PlayerHead = PlayerTransfrom.gameObject;

                if (PlayerHead != null)
                {
                    var rendaBexUserModeSync = PlayerHead.GetComponent<RENDABEXUserModeSync>();
                    
                    // An empty role leaves the player's current user mode unchanged rather than
                    // clearing it.
                    if (!string.IsNullOrEmpty(ClientInfo.CurrentRole))
                    {
                        rendaBexUserModeSync.Usermode = ClientInfo.CurrentRole;
                    }
                }
            }
        }

        /// <summary>
        /// Shared scratch field. It holds the list last applied for whichever meeting
        /// MirrorClientSpawnPoint handled most recently. The per-meeting history lives in
        /// lastSpawnPointLists.
        /// </summary>
        SpawnPoint[] lastSpawnPointListAsArray;
        /// <summary>
        /// Keyed by upper-cased meeting id. Entries are removed when the meeting is deleted, so
        /// re-adding that meeting applies its spawn points again.
        /// </summary>
        private Dictionary<string, SpawnPoint[]> lastSpawnPointLists = new Dictionary<string, SpawnPoint[]>();
        
        /// <summary>
        /// Waits until the end of the current frame and then polls for the meeting's spawn position
        /// manager: once at once and after each of up to ten 1-second waits. If it is never found,
        /// a warning is logged and the points are not applied.
        /// </summary>
        IEnumerator MirrorClientSpawnPointNextFrame(List<SpawnPoint> SpawnPoints, string MeetingID)
        {
            MeetingID = MeetingID.ToUpper();
            yield return new WaitForEndOfFrame();
            var wait = new WaitForSecondsRealtime(1);
            int tries = 0;
            while (tries <= 10)
            {
                if (ManagerService<RENDABEXSpawnPositionManager>.TryGetManager(MeetingID, out var PositionManager))
                {
                    MirrorClientSpawnPoint(SpawnPoints, PositionManager, MeetingID);
                    yield break;
                }
                yield return wait;
                tries++;
            }
            Debug.LogWarning(MeetingID + " - No SpawnPositionManager found!");
        }

        /// <summary>
        /// Applies the spawn points only when they differ from the list last stored for the
        /// meeting. On a change, the visit points are cleared and the spawn is reset to the origin.
        /// The first point then becomes the spawn, and every point, the first included, is added as
        /// a visit point.
        /// </summary>
        private void MirrorClientSpawnPoint(List<SpawnPoint> SpawnPoints, RENDABEXSpawnPositionManager spawnPositionManager, string MeetingID)
        {
            if (SpawnPoints == null)
            {
                return;
                
            }
            // TryGetValue sets the field to null when the meeting has no stored list, which the
            // next check replaces.
            lastSpawnPointLists.TryGetValue(MeetingID, out lastSpawnPointListAsArray);
            if (lastSpawnPointListAsArray == null)
            {
                // A one-element placeholder that holds null. On a meeting's first call it makes an
                // empty incoming list count as a change, because zero elements never equal one.
                lastSpawnPointListAsArray = new SpawnPoint[1];
            }
            
            // The comparison runs element by element in order through SpawnPoint's own equality,
            // so the same points in a different order count as a change.
            if (!SpawnPoints.ToArray().SequenceEqual(lastSpawnPointListAsArray))
            {
                Debug.Log(MeetingID + " - Spawnpoint changed!");
                lastSpawnPointListAsArray = SpawnPoints.ToArray(); 
                // The new list is stored before the manager check, so a call with a null manager
                // still records the list as applied.
                lastSpawnPointLists[MeetingID] = lastSpawnPointListAsArray;
                if (spawnPositionManager != null)
                {
                    spawnPositionManager.ClearVisitPoint();

                    // Resetting to the origin first means an empty list leaves the spawn at the
                    // origin, not at the previous first point.
                    spawnPositionManager.SetSpawnPosition(Vector3.zero, Vector3.zero);

                    if (SpawnPoints.Count >= 1)
                    {
                        var vecpos = SpawnPoints[0].Position.DefVecToVector3();
                        var vecrot = SpawnPoints[0].Rotation.DefVecToVector3();
                        
                        spawnPositionManager.SetSpawnPosition(vecpos, vecrot);

                        foreach (var spawnPoint in SpawnPoints)
                        {
                            Vector3 PositionVector = spawnPoint.Position.DefVecToVector3();
                            Vector3 RotationVector = spawnPoint.Rotation.DefVecToVector3();

                            //Create automatic name if there is no name
                            if (string.IsNullOrWhiteSpace(spawnPoint.Name))
                            {
                                // Id 0 is named "Home Position", and any other id gets "Position
                                // " with two spaces before the number, so id 3 becomes "Position
                                // 3". The name is written onto the incoming object before it is
                                // used as the visit point's label.
                                if (spawnPoint.Id == 0)
                                {
                                    spawnPoint.Name = "Home Position";
                                }
                                else
                                {
                                    spawnPoint.Name = $"Position  {spawnPoint.Id}";
                                }
                            }

                            spawnPositionManager.AddVisitPoint(PositionVector, RotationVector, spawnPoint.Name);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning(MeetingID + " - No SpawnPositionManager found!");
                    return;
                }
            }
            else
            {
                Debug.Log(MeetingID + " - Nothing changed on Spawnpoints!");
            }
        }

        /// <summary>
        /// Upper-cases the meeting id and defers the bundle update to the end of the frame.
        /// </summary>
        IEnumerator MirrorClientAssetBundleNextFrame(List<VPC_Service_API.Model.AssetBundle> assetBundle, string MeetingID)
        {
            MeetingID = MeetingID.ToUpper();
            yield return new WaitForEndOfFrame();
            MirrorClientAssetBundle(assetBundle, MeetingID);
        }

        /// <summary>
        /// A null list and an empty list both remove every bundle of the meeting. A non-empty list
        /// only adds its bundles without removing first, and each add runs in its own coroutine
        /// that searches for the ModelManager.
        /// </summary>
        private void MirrorClientAssetBundle(List<VPC_Service_API.Model.AssetBundle> assetBundle,string MeetingID)
        {
            if (assetBundle == null)
            {
                StartCoroutine(WaitForModelmanager("", ModelManagerMode.BundleRemove,MeetingID));

                return;
                
            }
            Debug.Log(MeetingID + " - Update AssetBundles");
            if (assetBundle.Count <= 0)
            {
                StartCoroutine(WaitForModelmanager("", ModelManagerMode.BundleRemove,MeetingID));
            }

            foreach (var bundle in assetBundle)
            {
                StartCoroutine(WaitForModelmanager(bundle.ToJson(), ModelManagerMode.BundleAdd,MeetingID));
            }
        }

       

        /// <summary>
        /// Looks for the object tagged "RENDABEXModelManager" immediately and then after each
        /// 1-second wait, up to eleven checks. If the object is never found, the request is dropped
        /// without a log. MeetingID is used only by the bundle modes and is null for the others.
        /// </summary>
        private IEnumerator WaitForModelmanager(string asset, ModelManagerMode mode, string MeetingID = null)
        {
            var wait = new WaitForSecondsRealtime(1);
            int tries = 0;
            while (tries <= 10)
            {
                var ModelManager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
                if (ModelManager != null)
                {
                    switch (mode)
                    {
                        case ModelManagerMode.Add:
                            ModelManager.AssetAdd(asset,false);
                            break;
                        case ModelManagerMode.Remove:
                            ModelManager.AssetRemove(asset);
                            break;
                        case ModelManagerMode.Transform:
                            ModelManager.AssetTransform(asset);
                            break;
                        case ModelManagerMode.BundleAdd:
                            ModelManager.AssetBundleAdd(asset, MeetingID);
                            break;
                        case ModelManagerMode.BundleRemove:
                            // Bundle removal ignores the asset string and clears every bundle of
                            // the meeting.
                            ModelManager.RemoveAllAssetBundle(MeetingID);
                            break;
                    }
                    yield break;
                }
                yield return wait;
                tries++;
            }
        }

        /// <summary>
        /// Only one loop runs at a time. Each pass starts a connection attempt, waits 5 real-time
        /// seconds and stops if a stop was requested or the connection came up. After
        /// ReconnectTries passes without success it calls Application.Quit.
        /// </summary>
        IEnumerator Reconnect()
        {
            if (!ReconnectRunning)
            {
                ReconnectRunning = true;
                var wait = new WaitForSecondsRealtime(5);
                int tries = 0;
                while (!isConnected && !stopRequested)
                {
                    StartWebSocketConnection();
                    yield return wait;
                    if (stopRequested)
                    {
                        break;
                    }
                    tries++;
                    if (tries >= ReconnectTries)
                    {
                        Debug.Log("Tries Out, shootdown.");
                        Application.Quit();
                    }
                }
                // Cleared when the loop ends, so a later connection loss can start a new loop.
                ReconnectRunning = false;
            }
        }

        /// <summary>
        /// An empty id is refused with a warning. Otherwise the id is upper-cased, so "abc" and
        /// "ABC" are the same meeting, and the full set of per-meeting managers is created only the
        /// first time that id is seen.
        /// </summary>
        private void AddMeetingIfNotExist(string MeetingID)
        {
            if (string.IsNullOrEmpty(MeetingID))
            {
                Debug.LogWarning("Try to Create Meeting Manager for empty MeetingID!");
                return;
            }

            MeetingID = MeetingID.ToUpper();
            
            if (!(MeetingsOnThisMirrorServer.Contains((MeetingID))))
            {
                MeetingsOnThisMirrorServer.Add(MeetingID);
                Debug.Log("ADD Managers for Meeting : "+MeetingID);

                ServerMeetingManager.Instance.AddTeleportManager(MeetingID);
                ServerMeetingManager.Instance.AddPositionManager(MeetingID);
                ServerMeetingManager.Instance.AddAnnotationManager(MeetingID);
                ServerMeetingManager.Instance.AddChatManager(MeetingID);
                ServerMeetingManager.Instance.AddMeetingVoiceManager(MeetingID);
                ServerMeetingManager.Instance.AddHighlightManager(MeetingID);
                ServerMeetingManager.Instance.AddPlayerNameManager(MeetingID);
                ServerMeetingManager.Instance.AddNetworkMessageDialogManager(MeetingID);
            }
        }

        /// <summary>
        /// Reverses AddMeetingIfNotExist for a known id. The meeting is removed from both
        /// collections and its managers are removed. The players in that meeting are then sent a
        /// shutdown notice; this happens after the managers are gone.
        /// </summary>
        private void DeleteMeeting(string MeetingID)
        {
            if (string.IsNullOrEmpty(MeetingID))
            {
                Debug.LogWarning("Try to Delete Meeting Manager for empty MeetingID!");
                return;
            }
            MeetingID = MeetingID.ToUpper();
            if (MeetingsOnThisMirrorServer.Contains((MeetingID)))
            {
                MeetingsOnThisMirrorServer.Remove(MeetingID);
                lastSpawnPointLists.Remove(MeetingID);
                Debug.Log("Remove Managers for Meeting: "+MeetingID);

                ServerMeetingManager.Instance.RemoveTeleportManager(MeetingID);
                ServerMeetingManager.Instance.RemovePositionManager(MeetingID);
                ServerMeetingManager.Instance.RemoveAnnotationManager(MeetingID);
                ServerMeetingManager.Instance.RemoveChatManager(MeetingID);
                ServerMeetingManager.Instance.RemoveMeetingVoiceManager(MeetingID);
                ServerMeetingManager.Instance.RemoveHighlightManager(MeetingID);
                ServerMeetingManager.Instance.RemovePlayerNameManager(MeetingID);
                ServerMeetingManager.Instance.RemoveNetworkMessageDialogManager(MeetingID);

                KickAllUsersFromMeeting(MeetingID);
            }
        }

        /// <summary>
        /// A player counts as in the meeting when its NetworkTeam teamId equals the upper-cased id
        /// exactly. Each connection has its own try block, so a failure on one player does not stop
        /// the notices to the rest. Only a message is sent; the connection is not closed here.
        /// </summary>
        private void KickAllUsersFromMeeting(string MeetingID)
        {
            foreach (var connection in NetworkServer.connections)
            {
                try
                {
                    Transform PlayerTransform =
                        RENDABEXNetworkManager.RENDABEXSingelton.getPlayerTransform(connection.Value.identity);
                    if (PlayerTransform != null)
                    {
                        NetworkTeam team = PlayerTransform.gameObject.GetComponent<NetworkTeam>();
                        if (team != null)
                        {
                            if (team.teamId == MeetingID)
                            {
                                MeetingServerNetworkMessage msg = new MeetingServerNetworkMessage();
                                msg.ReasonCode = (int)RENDABEXShortNetworkError.MeetingShutdown;
                                msg.Reason = "Meeting was stopped";
                                connection.Value.Send(msg);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Error at remove all users from meeting : "+e.Message);
                }
            }
        }

        /// <summary>
        /// Turns a dotted IPv4 text into one int with the first octet most significant, so a.b.c.d
        /// becomes a*2^24 + b*2^16 + c*2^8 + d, which can come out negative when a is 128 or more.
        /// Null, unparsable or IPv6 input is logged and returns 0.
        /// </summary>
        private static int ToInt(string addr)
        {
            int ip = 0;
            try
            {
                 ip = IPAddress.NetworkToHostOrder((Int32)IPAddress.Parse(addr).Address);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at create IP: "+e.Message);
            }

            return ip;
        }
    }
}
