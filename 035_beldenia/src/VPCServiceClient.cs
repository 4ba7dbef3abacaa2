/*
 * Bridges the Mirror game server and an external service over a separate websocket client. When
 * the network manager starts the server, it connects, announces the meeting and Mirror port, sends
 * Alive every minute, and reports client connect, change and disconnect events as JSON. Incoming
 * text is split at the first colon into a type and a payload. The payload is then dispatched to
 * handlers that add, change or remove assets, apply meeting configuration, report player
 * positions, broadcast dialogs, kick players or store the service version. Wrapped messages are
 * reassembled before dispatch. Losing the connection starts a limited reconnect loop that quits
 * the application when its tries run out.
 */
using Mirror;
using Mirror.SimpleWeb;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Net;
using System.Text;
using UnityEngine;
using VPC_Service_API.Model;
using AssetBundle = VPC_Service_API.Model.AssetBundle;
using Debug = UnityEngine.Debug;


public class VPCServiceClient : MonoBehaviour
{
    /// <summary>
    /// This is the number of attempts Reconnect makes before quitting. With 2, the application
    /// quits about ten seconds after the loop starts if neither attempt connects.
    /// </summary>
    private int ReconnectTries = 2;

    /// <summary>
    /// This transport is used only as a client to the service, and its callbacks are assigned in
    /// StartWebSocketConnection.
    /// </summary>
    [SerializeField] private SimpleWebTransport websocketTransport;

    private RENDABEXNetworkManager networkManager;
    public VoiceMode voiceMode { get; set; }
    public string WebsocketServer { get; set; }
    public string DomainName { get; set; }

    /// <summary>
    /// Gates every outgoing client report and ends both AliveMessageLoop and the Reconnect loop.
    /// </summary>
    private bool isConnected = false;
    /// <summary>
    /// Guards Reconnect so that an error followed by a disconnect callback, each starting the
    /// coroutine, runs only one retry loop.
    /// </summary>
    private bool ReconnectRunning = false;
    /// <summary>
    /// Set by StopWebSocketConnection so that retries stop after a deliberate shutdown, and cleared
    /// again at each new connection attempt.
    /// </summary>
    private bool stopRequested = false;

    /// <summary>
    /// RENDABEXNetworkManager must sit on the same GameObject. Subscribing here ties the
    /// websocket's lifetime to the manager's server start and stop events.
    /// </summary>
    private void Awake()
    {
        wrappedMessageManager = new WrappedMessageManager();

        // This is the default service host, and because it is a public property other code can
        // replace it before the server starts.
        WebsocketServer = "192.168.2.110";
        // Get Network Manager
        networkManager = GetComponent<RENDABEXNetworkManager>();

        networkManager.StartServerEvent += StartWebSocketConnection;
        networkManager.StopServerEvent += StopWebSocketConnection;
        networkManager.Connected += TransmitClientConnect;
        networkManager.ConnectedChanged += TransmitClientChanged;
        networkManager.Disconnected += TransmitClientDisconnect;

        networkManager.ServerSceneChanged += ServerChangedScene;
    }

    private void ServerChangedScene(string SceneName)
    {
        // The check is a substring test, so any scene name or path containing GamePlay.unity
        // triggers the MRTK cleanup.
        if (SceneName.Contains("GamePlay.unity"))
        {
            removeMRTKObejcts();
        }
    }

    private void StartWebSocketConnection()
    {
        Debug.Log("Try to create Websocket Connection to : " + WebsocketServer);
        // Clearing the flag lets a running Reconnect loop keep retrying after this attempt.
        stopRequested = false;
        try
        {
            // Callbacks are assigned rather than added, so repeated calls from Reconnect never
            // register duplicates.
            websocketTransport.OnClientDataReceived = OnDataRecived;
            websocketTransport.OnClientConnected = OnClientConnected;
            websocketTransport.OnClientError = OnClientError;
            websocketTransport.OnClientDisconnected = OnClientDisconnected;


            // Failures that happen after this call returns arrive through the callbacks above, not
            // through this catch.
            websocketTransport.ClientConnect(WebsocketServer);
        }
        catch (Exception e)
        {
            Debug.LogError("Cannot Connect to " + WebsocketServer + " " + e.Message);
        }
    }

    private void Update()
    {
        // Pumps the service transport every frame, so its data and connection callbacks are
        // delivered from Update. The call is skipped when the field is null.
        websocketTransport?.ClientEarlyUpdate();
    }

    private void removeMRTKObejcts()
    {

        try
        {
            // A tag missing from the project makes FindGameObjectsWithTag throw, and the catch
            // keeps that from escaping the scene-change handler. If the first tag throws, the
            // second tag is not processed.
            RemoveObjectWithTag("MixedRealityToolkit");
            RemoveObjectWithTag("MixedRealityPlayspace");                                                
        }
        catch (Exception ex)
        {
            Debug.Log("Error at Remove MRTK Objects : "+ex.Message);
        }
    }

    private void RemoveObjectWithTag(string tag)
    {
        GameObject[] obj = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject tmpObj in obj)
        {
            if (tmpObj != null)
            {
                Debug.Log("Destroy : " + tmpObj.name);
                // Matching objects are deactivated rather than destroyed. FindGameObjectsWithTag
                // returns only active objects, so objects that are already inactive are not
                // touched.
                tmpObj.SetActive(false);
            }
        }




    }

    private void StopWebSocketConnection()
    {
        // Set before disconnecting, so the Reconnect coroutine started by the disconnect callback
        // exits without retrying.
        stopRequested = true;
        websocketTransport.ClientDisconnect();
    }

    private void OnClientError(Exception arg0)
    {
        isConnected = false;
        StopCoroutine(AliveMessageLoop());
        StartCoroutine(Reconnect());
        // Partly assembled wrapped messages are discarded, so the next connection starts with none
        // pending.
        wrappedMessageManager.Clear();
        // The logged text combines the message, any inner exception message and the stack trace.
        string TMP_Error = arg0.Message;
        if (arg0.InnerException != null)
        {
            TMP_Error += "\n" + arg0.InnerException.Message;
        }
        TMP_Error += "\n" + arg0.StackTrace;
        Debug.LogError("WebSocketClient Connect Error : " + TMP_Error);
    }

    private void OnClientConnected()
    {
        Debug.Log("Websocket connect created to " + WebsocketServer);
        isConnected = true;
        // The keep-alive loop starts first, and then the meeting ID, domain and Mirror port are
        // announced to the service.
        StartCoroutine(AliveMessageLoop());
        TransmitMirrorConnectMessage();
    }

    private void OnClientDisconnected()
    {
        isConnected = false;
        StopCoroutine(AliveMessageLoop());
        StartCoroutine(Reconnect());
        Debug.LogError("WebSocketClient Disconnected!");
        wrappedMessageManager.Clear();
    }

    /// <summary>
    /// Sends Alive every 60 real-time seconds, unaffected by Time.timeScale. The first message goes
    /// out a minute after connecting, and the loop exits when isConnected is false at its next
    /// check.
    /// </summary>
    private IEnumerator AliveMessageLoop()
    {
        WaitForSecondsRealtime waitForSeconds = new WaitForSecondsRealtime(60);
        while (isConnected)
        {
            yield return waitForSeconds;
            TransmitWebsocketMessge("Alive");
        }
    }

    private void TransmitClientDisconnect(int ID, string Hostname, string IPAdress, string username)
    {
        // Client events are dropped, not queued, while the service connection is down.
        if (isConnected == false)
        {
            return;
        }

        // A blank address is replaced with "0" before it is converted to an integer.
        if (string.IsNullOrWhiteSpace(IPAdress))
        {
            IPAdress = "0";
        }
        // Disconnect reports carry an empty role and both voice flags set to false.
        MirrorClientInfo clientInfo = new MirrorClientInfo(ID, username, "", networkManager.MeetingID, ToInt(IPAdress), Hostname, false,false);
        TransmitWebsocketMessge("ClientDisconnect:" + clientInfo.ToJson());
    }


    private void TransmitClientConnect(int ID, string Hostname, string UserRole, string IPAdress, string playername, bool voiceEnabled, bool voiceIsTalking, NetworkIdentity playerNetworkID)
    {
        if (isConnected == false)
        {
            return;
        }

        // The meeting voice mode overrides the flag the client reported: defaultOn forces true,
        // while off and defaultOff force false. Any other value leaves the reported flag
        // unchanged.
        switch (voiceMode)
        {
            case VoiceMode.defaultOff:
                voiceEnabled = false;
                break;
            case VoiceMode.defaultOn:
                voiceEnabled = true;
                break;
            case VoiceMode.off:
                voiceEnabled = false;
                break;
        }

        MirrorClientInfo clientInfo = new MirrorClientInfo(ID, playername, UserRole, networkManager.MeetingID, ToInt(IPAdress), IPAdress, voiceEnabled, voiceIsTalking);
        TransmitWebsocketMessge("ClientConnect:" + clientInfo.ToJson());

        // The player's voice handle is told the mode only after the report has gone out. Failures
        // here are logged and do not affect the connect message already sent.
        try
        {
            if (playerNetworkID != null)
            {
                RENDABEXPlayerVoiceHandle voiceHandle = playerNetworkID.GetComponent<RENDABEXPlayerVoiceHandle>();
                if (voiceHandle != null)
                {
                    voiceHandle.initCallFromVPCServiceClient(voiceMode);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Error at send Voice Message: "+ex.Message);
        }

    }

    private void TransmitClientChanged(int ID, string Hostname, string UserRole, string IPAdress, string playername, bool voiceEnabled, bool voiceIsTalking,NetworkIdentity playerNetworkID)
    {
        if (isConnected == false)
        {
            return;
        }

        MirrorClientInfo clientInfo = new MirrorClientInfo(ID, playername, UserRole, networkManager.MeetingID, ToInt(IPAdress), IPAdress, voiceEnabled, voiceIsTalking);
        TransmitWebsocketMessge("ClientChanged:" + clientInfo.ToJson());
    }

    /// <summary>
    /// Reports the change to the service, then applies the same payload locally through the tagged
    /// model manager if one exists.
    /// </summary>
    public void TransmitAssetChange(string asset)
    {
        TransmitWebsocketMessge("assetChanged:" + asset);
        ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
        if (manager != null)
        {
            manager.AssetTransform(asset);
        }
    }



    private void TransmitMirrorConnectMessage()
    {
        // The port is read from the Mirror transport, which must be a SimpleWebTransport or the
        // cast throws.
        MirrorServerInfo info = new MirrorServerInfo(networkManager.MeetingID, DomainName, (int)((SimpleWebTransport)networkManager.Transport).port);
        TransmitWebsocketMessge("MirrorConnect:" + info.ToJson());
    }

    /// <summary>
    /// Sending checks only that a transport exists, not isConnected. Alive messages are not logged,
    /// and send failures are logged and swallowed.
    /// </summary>
    private void TransmitWebsocketMessge(string message)
    {
        if (message == null)
        {
            return;
        }
        if (websocketTransport != null)
        {
            if (message != "Alive")
            {
                Debug.Log("SEND MESSAGE TO VPC_SERVICE:\n-----------------------------------\n" + message + "\n------------------------------------\n");
            }
            // The text is sent as UTF-8 bytes on the reliable channel.
            ArraySegment<byte> bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
            try
            {
                websocketTransport.ClientSend(bytes, Channels.Reliable);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at send something to the Server: "+e.Message);
            }
        }
        else
        {
            Debug.Log("No webSocket Connection cannot send: " + message);
        }
    }

    private void OnDataRecived(ArraySegment<byte> arg0, int arg1)
    {

        string data;
        try
        {
            // A decoding failure drops the message after logging it.
            data = Encoding.UTF8.GetString(arg0.Array, 0, arg0.Count);
        }
        catch (Exception e)
        {
            Debug.LogError("Error at Message encoding : "+e.Message);
            return;
        }
        // Keep-alive replies from the service are ignored before anything is logged.
        if (data.Contains("KeepAlive Reply"))
        {
            return;
        }
        Debug.Log("WebSocket Message:\n---------------------------------------\nChannel : " + arg1.ToString() + "\ndata recived:\n" + data + "\n---------------------------------------\n");
        splitReceivedMessage(data);
    }

    private void splitReceivedMessage(string ReceivedMessage)
    {
        // Splitting into at most two parts keeps colons inside the payload. For example,
        // assetAdd:{"a":1} yields the type assetAdd (lowered to assetadd) and the payload {"a":1}.
        string[] messageHeader = ReceivedMessage.Split(new Char[] { ':' }, 2);
        if (messageHeader.Length != 2)
        {
            Debug.Log("Message have not the Right Format!\nReceivedMessage" + ReceivedMessage);
            return;
        }

        string MessageType = messageHeader[0];
        string message = messageHeader[1];
        // A message that starts with a colon has an empty type and is rejected.
        if (string.IsNullOrEmpty(MessageType))
        {
            Debug.Log("Message type unknown!");
            return;
        }

        // Types are matched case-insensitively because they are lowered before the switch.
        MessageTypFilter(MessageType.ToLower(), message);

    }

    private void MessageTypFilter(string MessageType, string message)
    {
        switch (MessageType.ToLower())
        {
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
                ReceivedVersionMessage(message);
                break;
            case "wrappedmessage":
                ReceivedWrappedMessage(message);
                break;
            default:
                Debug.Log("Dont know what to do with : " + MessageType);
                break;
        }

    }


    /// <summary>
    /// Collects the parts of wrapped messages until a complete message can be returned, and is
    /// cleared whenever the connection errors or drops.
    /// </summary>
    WrappedMessageManager wrappedMessageManager;
    private void ReceivedWrappedMessage(string message)
    {
        try
        {
            MeetingInfoWrapper infoWrapper = JsonConvert.DeserializeObject<MeetingInfoWrapper>(message);
            // AddMessage returns an empty string until all parts have arrived. The assembled text
            // is then dispatched again through splitReceivedMessage, so it may be any message
            // type, including another wrapped one.
            message = wrappedMessageManager.AddMessage(infoWrapper);
            if (message.Length <= 0)
            {
                Debug.Log("wait for missing Messages");
                return;
            }
            else
            {
                splitReceivedMessage(message);
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Can not deserialize to wrapper: " + ex.Message);
        }

    }

    private void ReceivedKickMessage(string message)
    {
        try
        {
            // The payload is JSON whose PlayerID is used as a Mirror connection ID. An unknown ID
            // makes the connections dictionary indexer throw, and the catch logs it.
            PlayerIDJson playerIDJson = JsonConvert.DeserializeObject<PlayerIDJson>(message);
            Debug.Log("Kick Player :" + playerIDJson.PlayerID.ToString());
            if (NetworkServer.connections[playerIDJson.PlayerID] != null)
            {
                NetworkServer.connections[playerIDJson.PlayerID].Disconnect();
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at kick Player : " + e.Message);
        }


    }

    private void ReceivedVersionMessage(string message)
    {
        try
        {
            GameObject VersionManagerObj = GameObject.FindGameObjectWithTag("VersionManager");
            if (VersionManagerObj != null)
            {
                VersionManager VersionManagerScript = VersionManagerObj.GetComponent<VersionManager>();
                if (VersionManagerScript != null)
                {
                    // The payload is stored as-is as the service version, without any parsing.
                    VersionManagerScript.NetworkVPCServiceVersion = message;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at set ServiceVersion : " + e.Message);
        }


    }

    private void ReceivedDialogMessage(string message)
    {
        // The text is broadcast to every Mirror client as an Info message box.
        RENDABEXMessageBoxReceive msg = new RENDABEXMessageBoxReceive();
        msg.bodyText = message;
        msg.fensterTyp = "Info";
        NetworkServer.SendToAll(msg, Channels.Reliable);
    }

    private void ReceivedAssetAdd(string message)
    {
        ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
        if (manager != null)
        {
            manager.AssetAdd(message);
        }
        else
        {
            // If no model manager is in the scene yet, the add is retried by waitForModelmanager
            // instead of being dropped at once.
            StartCoroutine(waitForModelmanager(message));
        }
    }

    private void ReceivedAssetRemove(string message)
    {
        // Unlike adds, remove and change requests are dropped when no model manager is found.
        ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
        if (manager != null)
        {
            manager.AssetRemove(message);
        }
    }

    private void ReceivedAssetChanged(string message)
    {
        ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
        if (manager != null)
        {
            manager.AssetTransform(message);
        }
    }

    private void ReceivedGetPlayerPosition(string message)
    {
        Debug.Log("Get Player Position Message : " + message);
        try
        {
            PlayerIDJson playerIDJson = JsonConvert.DeserializeObject<PlayerIDJson>(message);
            // The count check only ensures that some client is connected. The requested ID must
            // still exist in the dictionary, or the lookup throws into the catch.
            if (NetworkServer.connections.Count >= 1)
            {
                if (NetworkServer.connections[playerIDJson.PlayerID] != null)
                {
                    Transform TransformAvatar = RENDABEXNetworkManager.RENDABEXSingelton.getPlayerTransform(NetworkServer.connections[playerIDJson.PlayerID].identity);
                    if (TransformAvatar != null)
                    {
                        // Head pitch comes from the NetworkTransformChild target, and without one
                        // the pitch stays zero.
                        NetworkTransformChild Head = TransformAvatar.gameObject.GetComponent<NetworkTransformChild>();
                        Vector3 rotationHead = Vector3.zero;
                        if (Head != null)
                        {
                            rotationHead = Head.target.rotation.eulerAngles;
                        }
                        else
                        {
                            Debug.Log("NO HEAD FOUND!");
                        }

                        

                        Vector3 position = TransformAvatar.position;
                        // The reported rotation combines head pitch with body yaw and zero roll.
                        // For example, head pitch 20 and body yaw 90 give (20, 90, 0).
                        Vector3 rotation = new Vector3(rotationHead.x, TransformAvatar.rotation.eulerAngles.y, 0);
                        // Position replies use spawn point ID 0 and the literal name "null".
                        SpawnPoint spawnPoint = new SpawnPoint(0, "null", ApiConverter.Vector3ToDefVector(position), ApiConverter.Vector3ToDefVector(rotation));

                        Debug.Log("Transmitt message: PlayerPositon:" + spawnPoint.ToJson());
                        TransmitWebsocketMessge("PlayerPositon:" + spawnPoint.ToJson());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Error at RecivedGetPlayerPosition : " + ex.Message);
        }

    }

    private void ReceivedConfigurationChanged(string message)
    {
        try
        {
            // Order matters here. Assets and spawn points are applied first, then the meeting
            // voice mode is stored, so the per-client voice messages below use the new mode.
            MeetingInfo meetingInfo = JsonConvert.DeserializeObject<MeetingInfo>(message);
            MirrorClientAssetBundle(meetingInfo.AssetBundles);
            MirrorClientSpawnPoint(meetingInfo.SpawnPoints);

            // A configuration without a voice mode turns voice off.
            if (meetingInfo.VoiceMode.HasValue == false)
            {
                this.voiceMode = VoiceMode.off;
            }
            else
            {
                this.voiceMode = meetingInfo.VoiceMode.Value;
            }

            // Each listed client gets its voice mode and its role pushed, and both use
            // ClientInfo.Id as a Mirror connection ID.
            if (meetingInfo.Clients != null)
            {
                foreach (MirrorClientInfo ClientInfo in meetingInfo.Clients)
                {
                    MirrorClientVoiceMode(ClientInfo);
                    MirrorClientUserMode(ClientInfo);

                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error at Configuration Changed: "+e.Message);
        }
    }

    /// <summary>
    /// Derives a per-client mode. Off stays off, while under defaultOff or defaultOn the client
    /// gets defaultOn if VoiceEnabled is true and defaultOff otherwise. So a client with
    /// VoiceEnabled false in a defaultOn meeting receives defaultOff.
    /// </summary>
    private void MirrorClientVoiceMode(MirrorClientInfo ClientInfo)
    {
        int id = ClientInfo.Id;
        bool enabled = false;
        enabled = ClientInfo.VoiceEnabled;
        VoiceMode voiceMode = this.voiceMode;
        switch (this.voiceMode)
        {
            case VoiceMode.off:
                voiceMode = VoiceMode.off;
                break;
            case VoiceMode.defaultOff:
                if (enabled)
                {
                    voiceMode = VoiceMode.defaultOn;
                }
                else
                {
                    voiceMode = VoiceMode.defaultOff;
                }
                break;
            case VoiceMode.defaultOn:
                if (enabled)
                {
                    voiceMode = VoiceMode.defaultOn;
                }
                else
                {
                    voiceMode = VoiceMode.defaultOff;
                }
                break;
        }
        RENDABEXVoiceMessage rendabexVocieMsg = new RENDABEXVoiceMessage();

        rendabexVocieMsg.voiceMode = (int)voiceMode;
        // isTalking is always sent as false.
        rendabexVocieMsg.isTalking = false;

        // This check only guards against having no connections. The ID must still be present, or
        // the indexer throws and the configuration handler's catch skips the remaining clients.
        if (NetworkServer.connections.Count > 0)
        {
            NetworkServer.connections[id].Send(rendabexVocieMsg, Channels.Reliable);
        }
    }


    private void MirrorClientUserMode(MirrorClientInfo ClientInfo)
    {
        int id = ClientInfo.Id;
        Transform TransformAvatar = RENDABEXNetworkManager.RENDABEXSingelton.getPlayerTransform(NetworkServer.connections[id].identity);
        if (TransformAvatar != null)
        {
            GameObject Avatar = TransformAvatar.gameObject;
            if (Avatar != null)
            {
                RENDABEXUserModeSync usermodeSync = Avatar.GetComponent<RENDABEXUserModeSync>();
                // An empty role leaves the avatar's current user mode unchanged.
                if (string.IsNullOrEmpty(ClientInfo.CurrentRole) == false)
                {
                    // usermodeSync is not null-checked; an avatar without RENDABEXUserModeSync
                    // throws here.
                    usermodeSync.Usermode = ClientInfo.CurrentRole;
                }
            }
        }

    }

    /// <summary>
    /// Resets and rebuilds the spawn state. Visit points are cleared and the spawn position is
    /// zeroed. Then the first entry becomes the spawn position, and every entry, the first
    /// included, is added as a visit point.
    /// </summary>
    private void MirrorClientSpawnPoint(System.Collections.Generic.List<SpawnPoint> SpawnPoints)
    {
        // A null list leaves the spawn state untouched, while an empty list resets it to the
        // origin with no visit points.
        if (SpawnPoints == null)
            return;

        RENDABEXSpawnPositionManager spawnpointManager = GameObject.FindGameObjectWithTag("RENDABEXSpawnPositionManager")?.GetComponent<RENDABEXSpawnPositionManager>();
        if (spawnpointManager != null)
        {
            spawnpointManager.ClearVisitPoint();
            spawnpointManager.SetSpawnPosition(Vector3.zero, Vector3.zero);
            if (SpawnPoints.Count >= 1)
            {
                Vector3 position = ApiConverter.DefVecToVector3(SpawnPoints[0].Position);
                Vector3 rotation = ApiConverter.DefVecToVector3(SpawnPoints[0].Rotation);
                Debug.Log("Set SpawnPoint to Position : " + position.ToString() + "\nRotation: " + rotation.ToString());
                spawnpointManager.SetSpawnPosition(position, rotation);
                foreach (SpawnPoint spawnPoint in SpawnPoints)
                {
                    Vector3 posTMP = ApiConverter.DefVecToVector3(spawnPoint.Position);
                    Vector3 rotTMP = ApiConverter.DefVecToVector3(spawnPoint.Rotation);
                    Debug.Log("add VisitPoint to Position : " + posTMP.ToString() + "\nRotation: " + rotTMP.ToString());
                    // Unnamed points get a generated label written back into the SpawnPoint: ID 0
                    // becomes "Home Position", and ID 3 becomes "Position  3" with two spaces.
                    if (string.IsNullOrWhiteSpace(spawnPoint.Name))
                    {
                        if (spawnPoint.Id == 0)
                        {
                            spawnPoint.Name = "Home Position";
                        }
                        else
                        {
                            spawnPoint.Name = string.Format("Position  {0}", spawnPoint.Id);
                        }
                    }


                    spawnpointManager.AddVisitPoint(posTMP, rotTMP, spawnPoint.Name);
                }
            }
        }

    }

    /// <summary>
    /// A null list keeps the current bundles and an empty list removes all of them. Otherwise each
    /// bundle is serialized back to JSON and added, and nothing is removed here first.
    /// </summary>
    private void MirrorClientAssetBundle(System.Collections.Generic.List<AssetBundle> assetBundle)
    {
        if (assetBundle == null)
            return;

        if (assetBundle.Count <= 0)
        {
            ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
            if (manager != null)
            {
                manager.RemoveAllAssetBundle();
            }
        }

        foreach (AssetBundle InfoAssetBundle in assetBundle)
        {
            ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
            if (manager != null)
            {
                manager.AssetBundleAdd(InfoAssetBundle.ToJson());
            }
        }
    }

    /// <summary>
    /// Looks for the model manager eleven times (i from 0 to 10), one real-time second apart. If it
    /// never appears within about ten seconds, the asset is discarded without a log entry.
    /// </summary>
    private IEnumerator waitForModelmanager(string asset)
    {
        WaitForSecondsRealtime waitForSeconds = new WaitForSecondsRealtime(1);
        for (int i = 0; i <= 10; i++)
        {
            ModelManager manager = GameObject.FindGameObjectWithTag("RENDABEXModelManager")?.GetComponent<ModelManager>();
            if (manager != null)
            {
                manager.AssetAdd(asset);
                yield break;
            }
            yield return waitForSeconds;
        }

    }

    /// <summary>
    /// Retries every five real-time seconds while disconnected and not stopped. Each pass starts an
    /// attempt, waits, then counts a try, and at ReconnectTries the application quits. In the
    /// editor Application.Quit has no effect, so attempts continue there. A successful connection
    /// sets isConnected and ends the loop at its next check.
    /// </summary>
    private IEnumerator Reconnect()
    {

        // A call made while a retry loop is already running returns at once.
        if (ReconnectRunning == false)
        {
            ReconnectRunning = true;
            int tries = 0;
            WaitForSecondsRealtime waitForSeconds = new WaitForSecondsRealtime(5f);
            while (isConnected == false && stopRequested == false)
            {
                StartWebSocketConnection();
                yield return waitForSeconds;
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
            ReconnectRunning = false;
        }
    }

    private static int ToInt(string addr)
    {
        int address = 0;
        try
        {
            // IPAddress.Address holds the bytes in network order, and NetworkToHostOrder reorders
            // them so the first octet becomes the most significant byte.
            address = IPAddress.NetworkToHostOrder((int)IPAddress.Parse(addr).Address);
        }
        catch (Exception e)
        {
            Debug.LogError("Error at create IP: "+e.Message);
        }
        return address;
    }

}
