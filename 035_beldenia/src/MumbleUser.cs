/*
 * Creates and runs a Mumble voice client for the local player. Start takes the host, username and
 * channel from the network manager when it exists. It then builds a MumbleClient whose callbacks
 * create and destroy one audio player object per remote speaker, and connects either at once or
 * from a coroutine that waits for ReadyToConnect. The channel is joined in the OnConnected
 * handler, and the microphone is attached only after Connect. StopMumbleClient, OnApplicationQuit
 * and OnDestroy close the client, and the public helpers forward to it when one exists.
 */
using Mumble;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;


public class MumbleUser : MonoBehaviour
{
    public bool ConnectAsyncronously = true;

    public string HostName = "1.2.3.4";

    public int Port = 64738;

    public string Username = "ExampleUser";

    public string Password = "1passwordHere!";

    public string ChannelToJoin = "";

    public GameObject MyMumbleAudioPlayerPrefab;

    public GameObject MyMumbleAudioPlayerPositionedPrefab;

    public GameObject MumbleMobileTouchButtonPrefab;

    public MumbleMicrophone MyMumbleMic;

    public DebugValues DebuggingVariables;

    private MumbleClient _mumbleClient;

    /// <summary>
    /// Also selects the positioned prefab for new speakers, and makes Start pass a 12-byte
    /// positional payload size to the client.
    /// </summary>
    public bool SendPosition;

    /// <summary>
    /// Raised from the client's OnConnectionError event, which Start subscribes to.
    /// </summary>
    public Action onConnectionError;

    [SerializeField]
    private Text MumbleUserOutputText;

    /// <summary>
    /// Copied to the client only when a microphone is attached at connect time; later changes to
    /// this property are not forwarded.
    /// </summary>
    public float playerVolume { get; set; } = 1f;

    /// <summary>
    /// Reads 0 and ignores writes while no client exists; otherwise it passes through to the
    /// client's volume.
    /// </summary>
    public float micVolume {
        get
        {
            if (_mumbleClient != null)
            {
                return _mumbleClient.volume;
            }
            return 0f;
        }
        set
        {
            if (_mumbleClient != null)
            {
                _mumbleClient.volume = value;
            }
        }
    }

    private void Start()
    {
        // An existing client is kept; a new one is created only while the field is null.
        if (_mumbleClient != null)
        {
            return;
        }
        // The default HostName means no server was configured, so no client is created.
        if (HostName == "1.2.3.4")
        {
            Debug.LogError("Please set the mumble host name to your mumble server");
            return;
        }
        if (RENDABEXNetworkManager.RENDABEXSingelton != null) { 
        
        string address = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
        
            if (address.Contains("/mirrorServer/"))
            {
                // Keeps all but the final 19 characters when this segment is present; the result
                // becomes the host after the voice prefix.
                address = address.Substring(0, address.Length - 19);
            }
            Username = RENDABEXNetworkManager.RENDABEXSingelton.playername.RemoveSpecialCharacters();
            // The netId after a triple underscore lets CreateMumbleAudioPlayerFromPrefab on other
            // clients match this voice to a player object. For example, a cleaned name Guest with
            // netId 42 gives Guest___42. This line requires localPlayer to be set.
            Username = Username + "___" + RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<Mirror.NetworkIdentity>().netId.ToString();
            HostName = "voice." + address;            
            // The meeting ID is lowercased, so every client in the same meeting builds the same
            // channel name.
            ChannelToJoin = "meeting_" + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID.ToLower();

        }

        // Keeps the player running while unfocused, so voice keeps flowing.
        Application.runInBackground = true;
        // 12 is the byte count that WritePositionalData fills (three 4-byte floats); 0 disables
        // positional data.
        int tempSendPosition = SendPosition ? 12 : 0;
        Debug.Log("Create Mumble Client : " + HostName + " : " + Port);
        _mumbleClient = new MumbleClient(HostName, Port, CreateMumbleAudioPlayerFromPrefab, DestroyMumbleAudioPlayer, OnOtherUserStateChange, ConnectAsyncronously, SpeakerCreationMode.ALL, DebuggingVariables, tempSendPosition);
        // The channel is joined only after the client reports that it is connected.
        _mumbleClient.OnConnected += delegate
        {
            JoinChannel(ChannelToJoin);
        };
        _mumbleClient.OnConnectionError += delegate
        {
            onConnectionError?.Invoke();
        };
        if (ConnectAsyncronously)
        {
            StartCoroutine(ConnectAsync());
        }
        else
        {
            // The synchronous path connects immediately and attaches the microphone right after,
            // without the disconnect handler that ConnectAsync adds.
            _mumbleClient.Connect(Username, Password);
            if (MyMumbleMic != null)
            {
                _mumbleClient.AddMumbleMic(MyMumbleMic);
                if (SendPosition)
                {
                    MyMumbleMic.SetPositionalDataFunction(WritePositionalData);
                }
                _mumbleClient.playerVolume = playerVolume;
            }
        }
    }

    public void StopMumbleClient()
    {
        if (_mumbleClient != null)
        {
            _mumbleClient.Close();
            _mumbleClient = null;
        }
    }

    /// <summary>
    /// Packs the main camera position as x, y and z floats at offsets 0, 4 and 8 in the machine's
    /// byte order and reports 12 bytes, so posData must hold at least 12 bytes.
    /// </summary>
    private void WritePositionalData(ref byte[] posData, ref int posDataLength)
    {
        Vector3 position = Camera.main.transform.position;
        int offset = 0;
        Buffer.BlockCopy(BitConverter.GetBytes(position.x), 0, posData, offset, 4);
        offset += 4;
        Buffer.BlockCopy(BitConverter.GetBytes(position.y), 0, posData, offset, 4);
        offset += 4;
        Buffer.BlockCopy(BitConverter.GetBytes(position.z), 0, posData, offset, 4);
        posDataLength = 12;
    }

    private IEnumerator ConnectAsync()
    {
        // Polls once per frame until the client reports it can connect.
        while (!_mumbleClient.ReadyToConnect)
        {
            yield return null;
        }
        Debug.Log("Will now connect");
        _mumbleClient.Connect(Username, Password);
        // Waits one frame after Connect before attaching the microphone.
        yield return null;
        if (MyMumbleMic != null)
        {
            _mumbleClient.AddMumbleMic(MyMumbleMic);
            if (SendPosition)
            {
                MyMumbleMic.SetPositionalDataFunction(WritePositionalData);
            }
            // This handler is subscribed only on this path, so mic reconnection runs only after an
            // asynchronous connect.
            MyMumbleMic.OnMicDisconnect += OnMicDisconnected;
            _mumbleClient.playerVolume = playerVolume;
        }
    }

    private MumbleAudioPlayer CreateMumbleAudioPlayerFromPrefab(string username, uint session)
    {
        // Creates one GameObject per remote session, named after the speaker's username.
        GameObject newMumbleAudioPlayer = UnityEngine.Object.Instantiate(SendPosition ? MyMumbleAudioPlayerPositionedPrefab : MyMumbleAudioPlayerPrefab);
        newMumbleAudioPlayer.name = username + "_MumbleAudioPlayer";
        MumbleAudioPlayer newSpeaker = newMumbleAudioPlayer.GetComponent<MumbleAudioPlayer>();
        Debug.Log("Adding audio player for: " + username);
        

        try
        {

            // 3D placement is attempted only when the network manager's isDevelopmentVersion flag
            // is set.
            if (RENDABEXNetworkManager.RENDABEXSingelton != null && RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion)
            {

                // Parse the player ID manually
                uint playerID = 0;
                // Parses the netId after the first triple underscore. For Guest___42, IndexOf
                // gives 5, startIndex is 8, and the ID is 42. Without the marker, or when parsing
                // fails, playerID is 0.
                if (username.Contains("___")) {
                    int startIndex = username.IndexOf("___") + 3;
                    if (startIndex >= 0)
                    {
                        uint.TryParse(username.Substring(startIndex, username.Length - startIndex), out playerID);                            
                    }
                }

              

                // Set the player as Parent to get 3D Audio Position
                GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");

                // Parents the audio player to the Player-tagged object whose netId matches (the
                // last one if several match), keeping local offsets, and makes its AudioSource
                // fully 3D.
                foreach (GameObject g in playerObjects)
                {
                    if (g.GetComponent<Mirror.NetworkIdentity>() != null)
                    {

                        if (g.GetComponent<Mirror.NetworkIdentity>().netId == playerID)
                        {
                            newMumbleAudioPlayer.transform.SetParent(g.transform, false);                            
                            newMumbleAudioPlayer.GetComponent<AudioSource>().spatialBlend = 1.0f;
                        }

                    }
                }

            }
          
        }
        catch (System.Exception e)
        {
            // Errors are only logged, and the speaker is returned either way.
            Debug.Log("Error at setup 3D Audio : " + e.Message);
        }
        

        return newSpeaker;
    }

    private void OnOtherUserStateChange(uint session, MumbleProto.UserState updatedDeltaState, MumbleProto.UserState fullUserState)
    {
        print("User #" + session + " had their user state change");
    }

    private void DestroyMumbleAudioPlayer(uint session, MumbleAudioPlayer playerToDestroy)
    {
        // Destroys the whole audio player object, not just the component.
        UnityEngine.Object.Destroy(playerToDestroy.gameObject);
    }

    private void OnMicDisconnected()
    {
        Debug.LogError("Connected microphone has disconnected!");
        // Keeps the lost device's name so the coroutine can wait for that same device.
        string currentMicName = MyMumbleMic.GetCurrentMicName();
        StartCoroutine(ExampleMicReconnect(currentMicName));
    }

    /// <summary>
    /// Checks the device list every 2 seconds until a device with this name appears. It then
    /// selects that device's index and restarts sending at the client's encoder sample rate; until
    /// then it keeps polling.
    /// </summary>
    private IEnumerator ExampleMicReconnect(string micToConnect)
    {
        while (true)
        {
            string[] micDevices = Microphone.devices;
            for (int i = 0; i < micDevices.Length; i++)
            {
                if (micDevices[i] == micToConnect)
                {
                    Debug.Log("Desired mic reconnected");
                    MyMumbleMic.MicNumberToUse = i;
                    MyMumbleMic.StartSendingAudio(_mumbleClient.EncoderSampleRate);
                    yield break;
                }
            }
            yield return new WaitForSeconds(2f);
        }
    }

    private void JoinChannel(string ChannelName)
    {
        _mumbleClient.JoinChannel(ChannelName);
    }

    private void OnApplicationQuit()
    {
        Debug.LogWarning("Shutting down connections");
        if (_mumbleClient != null)
        {
            _mumbleClient.Close();
        }
    }

    private void OnDestroy()
    {
        Debug.LogWarning("Shutting down connections");
        if (_mumbleClient != null)
        {
            _mumbleClient.Close();
        }
    }

    private IEnumerator UpdateEditorGraph()
    {
        long numPacketsReceived = 0L;
        long numPacketsSent = 0L;
        long numPacketsLost = 0L;
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            long sentDelta = _mumbleClient.NumUDPPacketsSent - numPacketsSent;
            long receivedDelta = _mumbleClient.NumUDPPacketsReceieved - numPacketsReceived;
            long lostDelta = _mumbleClient.NumUDPPacketsLost - numPacketsLost;
            Graph.channel[0].Feed(-sentDelta);
            Graph.channel[1].Feed(-receivedDelta);
            Graph.channel[2].Feed(-lostDelta);
            numPacketsSent += sentDelta;
            numPacketsReceived += receivedDelta;
            numPacketsLost += lostDelta;
        }
    }

    void Update()
    {
        // There is nothing to show until a client exists and is ready.
        if (_mumbleClient == null || !_mumbleClient.ReadyToConnect)
        {
            return;
        }

        if (MumbleUserOutputText != null)
        {
            // Assumes MyMumbleMic is set whenever this text field is assigned.
            MumbleUserOutputText.text = "Bitrate: " + MyMumbleMic.GetBitrate() +
                "\nInput SampleRate : " + MyMumbleMic.spiecalMicSampleRate +
                "\nOutput SampleRate : " + AudioSettings.outputSampleRate +
                "\nspeakerMode : " + AudioSettings.speakerMode +
                "\nlostPackages: " + _mumbleClient.GetLostPackages() +
                "\nDecodeBuffer count: " + _mumbleClient.GetDecodeCount() +
                "\nUsing UDP: " + _mumbleClient.usingUDP() +
                "\nServer: " + HostName + ":" + Port;
        }
    }

    public void setUsersVolume(float volume) {

        if (_mumbleClient != null)
        {
            _mumbleClient.setAllUserVolume(volume);
        }    
    }

    public void addNewMic(MumbleMicrophone mumbleMicrophone)
    {
        if (_mumbleClient != null)
        {
            // The new microphone is registered before the old component is destroyed; nothing
            // happens while no client exists.
            _mumbleClient.AddMumbleMic(mumbleMicrophone);
            if (MyMumbleMic != null)
            {
                Destroy(MyMumbleMic);
            }

            MyMumbleMic = mumbleMicrophone;
            
        }
    }

    public string getVersionInformations()
    {
        if (_mumbleClient != null)
        {
           return _mumbleClient.getVersionInfomations();
        }

        return "";
    }

    public int getMicSamplerate()
    {
       // Requires MyMumbleMic to be set, just as getLostPackages requires a client.
       return  MyMumbleMic.spiecalMicSampleRate;
    }

    public long getLostPackages()
    {
        return  _mumbleClient.GetLostPackages();
    }
}
