using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mumble;
using MumbleProto;
using System;
using Random = UnityEngine.Random;
using UnityEngine.Video;
using RENDABEX.i4MEETING.PlatformHelper;
using System.Linq;
using UnityEngine.UI;
using RENDABEX.i4MEETING.Network.Core;
using Mirror;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Network.Manager;

// This script is an example of how to connect to a mumble server and listen to incoming users
public class MumbleUser : MonoBehaviour
{

    // the host (server name) that you want to connect to 
    public string HostName = "1.2.3.4";
    public int Port = 64738;

    // Your username to use. Make sure there are no username conflicts when connecting to servers
    public string Username = "ExampleUser";
    public string Password = "1passwordHere!";
    // Connection properties
    public bool ConnectAsyncronously = true;

    // The mumble channel to join to chat with people
    public string ChannelToJoin = "";
    /// <summary>
    /// Copied to the client once, after the mic is added; later changes are not passed on by this
    /// class, and nothing is copied when MyMumbleMic is null.
    /// </summary>
    public float playerVolume { get; set; } = 1;

    // prefab to create a speaker (1 person talking) from
    public GameObject MyMumbleAudioPlayerPrefab;
    public GameObject MyMumbleAudioPlayerPositionedPrefab;
    public GameObject MumbleMobileTouchButtonPrefab;
    public GameObject RENDABEXDebugIncommingVoiceLevelPrefab;

    // Your microphone handler for sending voice data to the mumble server
    public MumbleMicrophone MyMumbleMic;

    public DebugValues DebuggingVariables;
    public bool SendPosition;

    private MumbleClient _mumbleClient;



    [SerializeField]
    private Text MumbleUserOutputText;

    public Action onConnectionError;
    /// <summary>
    /// Sound of mumble
    /// </summary>
    public float micVolume
    {
        // Reads 0 and ignores writes while no client exists.
        get
        {
            if (_mumbleClient != null)
            {
                return _mumbleClient.volume;
            }
            return 0;

        }
        set
        {
            if (_mumbleClient != null)
            {
                _mumbleClient.volume = value;
            }
        }
    }
    public bool UseDebugSoundSource
    {
        get
        {
            return _mumbleClient != null && _mumbleClient.UseDebugSoundSource;
        }
        set
        {
            if (_mumbleClient != null)
            {
                _mumbleClient.UseDebugSoundSource = value;
            }
        }
    }

    /// <summary>
    /// Holds only sources placed on an avatar; entries can be destroyed objects after their avatar
    /// goes.
    /// </summary>
    private List<AudioSource> audioSources = new List<AudioSource>();


    /// <summary>
    /// Builds and connects the client once per component; nothing in this class creates another
    /// after StopMumbleClient.
    /// </summary>
    private void Start()
    {
        //if connected
        if (_mumbleClient != null) { return; }


        // Checked before the network manager can replace HostName, so the inspector value must
        // differ from the placeholder.
        if (HostName == "1.2.3.4")
        {
            Debug.LogError("Please set the mumble host name to your mumble server");
            return;
        }

        if (RENDABEXNetworkManager.RENDABEXSingelton != null)
        {
            string short_host = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            // if is debug server
            if (short_host.Contains("/mirrorServer/"))
            {
                // Drops a fixed 19-character tail; shorter addresses make Substring throw.
                short_host = short_host.Substring(0, short_host.Length - 19);
            }
            Username = RENDABEXNetworkManager.RENDABEXSingelton.playername.RemoveSpecialCharacters();

            // The "___" plus netId suffix is parsed back in CreateMumbleAudioPlayerFromPrefab to
            // find the speaker's avatar, e.g. player___42. localPlayer must already exist.
            Username += "___" + RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<NetworkIdentity>().netId.ToString();
            // Example: host meet.example gives voice.meet.example.
            HostName = "voice." + short_host;
            // Lowercased, so differently cased meeting ids map to one channel.
            ChannelToJoin = "meeting_" + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID.ToLower();
        }

        // Though this code will work without this setting (Unity by default does run when out of focus), The audio can and will be choppy so make sure this is set
        Application.runInBackground = true;


        int encoder_frames_per_packet = SendPosition ? 12 : 0;
        //Create the mumble client object, this does not connect just yet as we need to set connection properties and add microphones etc first
        Debug.Log("Create Mumble Client : " + HostName + " : " + Port);
        _mumbleClient = new MumbleClient(HostName,
                                         Port,
                                         CreateMumbleAudioPlayerFromPrefab,
                                         DestroyMumbleAudioPlayer,
                                         OnOtherUserStateChange,
                                         ConnectAsyncronously,
                                         SpeakerCreationMode.IN_ROOM,
                                         DebuggingVariables,
                                         encoder_frames_per_packet);

        // While the client will already be connecting by now (in another thread) it does not immedially buffer audio, instead 
        // we buffer is on connect - this is to allow initial sounds to play (we don't want to wait for enough audio to fill the
        // buffer before we begin playing, insetad we play whats in the buffer straight away and then seemlessly buffer from then on
        // after a short latency delay of say 30ms, we'd rather use our own thread for playback rather than unity's where we have more control
        _mumbleClient.OnConnected += () =>
        {
            JoinChannel(ChannelToJoin);
        };
        // Forwarded with ?. so the client event can fire with no listener attached.
        _mumbleClient.OnConnectionError += () =>
        {
            onConnectionError?.Invoke();
        };


        // NOTE: If you app crashes on start it could be that your IL2CPP builds do not support the vast array of generics
        // consider using full framework and or not symbol stripping.
        // If still broken, then we can make AOT compatible code by explicitly defining these functions in the form of delegates.

        if (ConnectAsyncronously)
        {
            StartCoroutine(ConnectAsync());
        }
        else
        {
            _mumbleClient.Connect(Username, Password);
            // Assumption we only have one mic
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
    /// Passes player's positional data towards the mumble server.
    /// </summary>
    /// <param name="posData">Pointer to the mumble packages's containing byte data.</param>
    /// <param name="posDataLength">Length of data stored inside "posData".</param>
    private void WritePositionalData(ref byte[] posData, ref int posDataLength)
    {
        // Three 4-byte floats in machine byte order: x at 0-3, y at 4-7, z at 8-11. posData must
        // hold 12 bytes and Camera.main must exist.
        var pos = Camera.main.transform.position;
        int index = 0;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.x), 0, posData, index, 4); index += 4;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.y), 0, posData, index, 4); index += 4;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.z), 0, posData, index, 4);
        posDataLength = 12;
    }

    // Wait until the client is ready and then connect
    /// <summary>
    /// Tries to connect to the mumble server asynchronously.
    /// </summary>
    /// <returns>Coroutine's IEnumerator interface.</returns>
    private IEnumerator ConnectAsync()
    {
        // Polls once per frame with no timeout.
        while (!_mumbleClient.ReadyToConnect)
        {
            yield return null;
        }
        Debug.Log("Will now connect");
        _mumbleClient.Connect(Username, Password);

        // This is a yield so we do the rest of this after connecting
        yield return null;


        // Assumption we only have one mic
        if (MyMumbleMic != null)
        {
            _mumbleClient.AddMumbleMic(MyMumbleMic);
            if (SendPosition)
            {
                MyMumbleMic.SetPositionalDataFunction(WritePositionalData);
            }

            // The disconnect handler is attached only on the asynchronous path.
            MyMumbleMic.OnMicDisconnect += OnMicDisconnected;
            _mumbleClient.playerVolume = playerVolume;
        }

    }

    /// <summary>
    /// Creates a magic mimrofon prefab instance and prepares it for set up.
    /// </summary>
    /// <param name="username">Current player's username.</param>
    /// <param name="session">Current user's session ID.</param>
    /// <returns>A MumbleAudioPlayer for magic streaming.</returns>
    private MumbleAudioPlayer CreateMumbleAudioPlayerFromPrefab(string username, uint session)
    {
        // Both prefabs need a MumbleAudioPlayer component, else null is returned to the client.
        GameObject NewMumbleAudioPlayer = SendPosition ?
            Instantiate(MyMumbleAudioPlayerPositionedPrefab) : Instantiate(MyMumbleAudioPlayerPrefab);

        // Name each speaker for a more organised scene hieraccrhy (makes it easier to see who is connected)
        NewMumbleAudioPlayer.name = username + "_MumbleAudioPlayer";

        // Get the audioplayer component to use in the connection 
        MumbleAudioPlayer AudioPlayerComponent = NewMumbleAudioPlayer.GetComponent<MumbleAudioPlayer>();

        Debug.Log("Adding audio player for: " + username);

        try
        {
            // Stays 0 when the name has no "___" or the suffix is not a number, since TryParse
            // writes 0 on failure.
            uint player_net_id = 0;
            // starts at 3 since '___' is 3 characters
            if (username.Contains("___"))
            {
                // The first "___" is used. For player___42 it sits at index 6, so the id starts at
                // 9 and parses to 42.
                int player_net_id_index = username.IndexOf("___") + 3;

                if (player_net_id_index >= 0)
                {
                    // string "___netId"
                    uint.TryParse(username.Substring(player_net_id_index, username.Length - player_net_id_index), out player_net_id);
                }
            }
            // Only tagged Player objects with a NetworkIdentity are searched. Without a match the
            // speaker stays at the scene root with the prefab's blend and is left out of
            // audioSources, so blend events never reach it.
            var Players = GameObject.FindGameObjectsWithTag("Player");
            foreach (var p in Players)
            {
                if (p.GetComponent<NetworkIdentity>() != null)
                {
                    if (p.GetComponent<NetworkIdentity>().netId == player_net_id)
                    {
                        // With worldPositionStays false the prefab's local offset is kept, so the
                        // voice sits on the avatar.
                        NewMumbleAudioPlayer.transform.SetParent(p.transform, false);

                        // read info from playerSettings if Special Blend should be applied 
                        float special_blend = .3333f;
                        // Without a voice manager for this meeting the 0.3333 default stays.
                        if (ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkVoiceManager networkVoiceManager))
                        {
                            special_blend = networkVoiceManager.SpecialBlend;
                        }
                        NewMumbleAudioPlayer.GetComponent<AudioSource>().spatialBlend = special_blend;
                        audioSources.Add(NewMumbleAudioPlayer.GetComponent<AudioSource>());

                        if (RENDABEXNetworkManager.RENDABEXSingelton != null && RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion)
                        {
                            // The level display appears only in development builds, and
                            // RENDABEXDebugIncommingVoiceLevelPrefab must be set there.
                            GameObject go_DebugCanvas = Instantiate(RENDABEXDebugIncommingVoiceLevelPrefab, NewMumbleAudioPlayer.transform);
                        }
                    }
                }
            }


        }
        catch (Exception ex)
        {
            // Failures are logged and the player is still returned, so the voice plays even when
            // placement fails.
            Debug.LogError($"Error at setup 3D Audio : {ex.Message}");
        }

        return AudioPlayerComponent;
    }

    /// <summary>
    /// Method for state change handling.
    /// </summary>
    /// <param name="session">Current player's session ID.</param>
    /// <param name="updatedDeltaState">State that was passed as an update.</param>
    /// <param name="fullUserState">State that is going to be used.</param>
    private void OnOtherUserStateChange(uint session, UserState updatedDeltaState, UserState fullUserState)
    {
        print("User #" + session + " had their user state change");
    }


    // Destroy an audioplayer since they are attached as children of another
    // parent so just destroy the whole parent now
    private void DestroyMumbleAudioPlayer(uint session, MumbleAudioPlayer playerToDestroy)
    {
        // The object may already be gone, for example destroyed with the avatar it was parented
        // to.
        if (playerToDestroy != null && playerToDestroy.gameObject != null)
        {

            Destroy(playerToDestroy.gameObject);
        }
    }

    /// <summary>
    /// Method for mic disocnnections.
    /// </summary>
    private void OnMicDisconnected()
    {
        Debug.LogError("Connected microphone has disconnected!");

        // This callback is from another thread, lets start a coroutine in our thread so we can start a microphone
        // in our thread
        string strMIC = MyMumbleMic.GetCurrentMicName();
        // The name is read before the coroutine starts so it names the lost device.
        StartCoroutine(ExampleMicReconnect(strMIC));

    }

    /// <summary>
    /// Connects mic to client.
    /// </summary>
    /// <param name="micToConnect">Mic to connect.</param>
    /// <returns>Coroutine's IEnumerator interface.</returns>
    private IEnumerator ExampleMicReconnect(string micToConnect)
    {
        // Retries every 2 seconds without limit until a device of exactly the same name is listed;
        // its current index becomes MicNumberToUse.
        while (true)
        {
            string[] micDevices = Microphone.devices;
            for (int i = 0; i < micDevices.Length; ++i)
            {

                if (micDevices[i] == micToConnect)
                {
                    Debug.Log("Desired mic reconnected");
                    MyMumbleMic.MicNumberToUse = i;
                    // Once your mic is reconnected call this line to make it work again
                    MyMumbleMic.StartSendingAudio(_mumbleClient.EncoderSampleRate);
                    yield break;
                }
            }
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Joins a defined voice channel.
    /// </summary>
    /// <param name="ChannelName">Name of the target channel.</param>
    private void JoinChannel(string ChannelName)
    {
        _mumbleClient.JoinChannel(ChannelName);
    }

    void OnApplicationQuit()
    {
        Debug.LogWarning("Shutting down connections");
        // Without this cleanup the background thread would remain in the editor

        if (_mumbleClient != null)
        {
            _mumbleClient.Close();
        }
    }

    /// <summary>
    /// During quit this and OnApplicationQuit can both call Close on the same client, since neither
    /// clears the field.
    /// </summary>
    void OnDestroy()
    {
        Debug.LogWarning("Shutting down connections");
        // Without this cleanup the background thread would remain in the editor

        if (_mumbleClient != null)
        {
            _mumbleClient.Close();
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////
    //                             Just testing the mumble client now
    ///////////////////////////////////////////////////////////////////////////////////////

    IEnumerator UpdateEditorGraph()
    {
        long numPacketsReceived = 0;
        long numPacketsSent = 0;
        long numPacketsLost = 0;

        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            long diffSent = _mumbleClient.NumUDPPacketsSent - numPacketsSent;
            long diffReceived = _mumbleClient.NumUDPPacketsReceieved - numPacketsReceived;
            long diffLost = _mumbleClient.NumUDPPacketsLost - numPacketsLost;

            // Disabled by default since we often expect packet loss due to the connection
            // requiring UDP to be used which is not guarenteed over the open internet
            Graph.channel[0].Feed(-diffSent);
            Graph.channel[1].Feed(-diffReceived);
            Graph.channel[2].Feed(-diffLost);

            numPacketsSent += diffSent;
            numPacketsReceived += diffReceived;
            numPacketsLost += diffLost;
        }
    }


    private void Update()
    {
        // Before doing anything make sure we are connected first
        if (_mumbleClient == null || !_mumbleClient.ReadyToConnect)
            return;

        // Shown only outside VR; MyMumbleMic must be assigned once the client is ready.
        if (MumbleUserOutputText != null && !RENDABEXPlatformHelper.IsVR)
        {

            MumbleUserOutputText.text = "Bitrate: " + MyMumbleMic.GetBitrate() + "\n" +
                    "Input SampleRate : " + MyMumbleMic.spiecalMicSampleRate + "\n" +
                    "Output SampleRate : " + _mumbleClient.OutputSampleRate + "\n" +
                    "speakerMode : " + AudioSettings.speakerMode + "\n" +
                    "lostPackages: " + _mumbleClient.GetLostPackages() + "\n" +
                    "DecodeBuffer count: " + _mumbleClient.GetDecodeCount() + "\n" +
                    "Using UDP: " + _mumbleClient.usingUDP() + "\n" +
                    "Use synthetic sound source: " + UseDebugSoundSource + "\n" +
                    "Server: " + HostName + ":" + Port;
        }
    }


    private void OnEnable()
    {
        // The event is static, so the handler is removed in OnDisable to stop it reaching a
        // disabled or destroyed component.
        RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged += RENDABEXVoiceEvents_OnSpecialBlendVoiceChanged;
    }

    private void OnDisable()
    {
        RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged -= RENDABEXVoiceEvents_OnSpecialBlendVoiceChanged;
    }

    private void RENDABEXVoiceEvents_OnSpecialBlendVoiceChanged(float spatialBlend)
    {
        foreach (var sAS in audioSources)
        {
            // Destroyed sources compare equal to null in Unity and are skipped.
            if (sAS != null)
            {
                sAS.spatialBlend = spatialBlend;
            }
        }
    }


    public void setUsersVolume(float volume)
    {
        if (_mumbleClient != null)
        {
            _mumbleClient.setAllUserVolume(volume);
        }
    }


    public void addNewMic(MumbleMicrophone mumbleMicrophone)
    {
        if (_mumbleClient != null)
        {
            // The new mic is registered before the old component is destroyed; only the component
            // goes, not its GameObject. Nothing happens without a client.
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
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Needs MyMumbleMic to be assigned; getLostPackages likewise needs a client.
    /// </summary>
    public int getMicSamplerate()
    {
        return MyMumbleMic.spiecalMicSampleRate;
    }

    public long getLostPackages()
    {
        return _mumbleClient.GetLostPackages();
    }


}
