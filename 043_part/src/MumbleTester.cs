using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mumble;
using MumbleProto;
using System;
using Random = UnityEngine.Random;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Network.Core;
using Mirror;

// This script is an example of how to connect to a mumble server and listen to incoming users
public class MumbleTester : MonoBehaviour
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

    // prefab to create a speaker (1 person talking) from
    public GameObject MyMumbleAudioPlayerPrefab;
    public GameObject MyMumbleAudioPlayerPositionedPrefab;


    // Your microphone handler for sending voice data to the mumble server
    public MumbleMicrophone MyMumbleMic;

    public DebugValues DebuggingVariables;
    public bool SendPosition = false;

    private MumbleClient _mumbleClient;

    /// <summary>
    /// Destroy is deferred to the end of the frame, so StartMumbleClient repeats the server check
    /// instead of relying on this.
    /// </summary>
    private void Start()
    {
        // Do Not create a mumble client on the server
        if (RENDABEXPlatformHelper.IsServerPlatform)
        {
            Destroy(gameObject);
        }
    }

    // On connect to mumble, join this channel
    public void StartMumbleClient()
    {
        // Do Not create a mumble client on the server or the webGL Build
        if (Application.platform == RuntimePlatform.WebGLPlayer || RENDABEXPlatformHelper.IsServerPlatform) { return; }


        // Ensure there is no existing mumble client that we are abandoning
        if (_mumbleClient != null) { return; }

        // The placeholder is checked before the network manager can replace HostName, so it must
        // be changed in the inspector even when the manager supplies the host.
        if (HostName == "1.2.3.4")
        {
            Debug.LogError("Please set the mumble host name to your mumble server");
            return;
        }
        if (RENDABEXNetworkManager.RENDABEXSingelton != null)
        {
            string short_host = RENDABEX.i4MEETING.Network.Core.RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            // if is debug server
            if (short_host.Contains("/mirrorServer/"))
            {
                // Drops a fixed 19-character tail; shorter addresses make Substring throw.
                short_host = short_host.Substring(0, short_host.Length - 19);
            }
            Username = RENDABEXNetworkManager.RENDABEXSingelton.playername;
            HostName = short_host;
            ChannelToJoin = "meeting_" + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID;

        }


        // Though this code will work without this setting (Unity by default does run when out of focus), The audio can and will be choppy so make sure this is set
        Application.runInBackground = true;

        int encoder_frames_per_packet = SendPosition ? 12 : 0;
        //Create the mumble client object, this does not connect just yet as we need to set connection properties and add microphones etc first
        _mumbleClient = new MumbleClient(HostName, Port, CreateMumbleAudioPlayerFromPrefab, DestroyMumbleAudioPlayer, OnOtherUserStateChange, ConnectAsyncronously, SpeakerCreationMode.ALL, DebuggingVariables, encoder_frames_per_packet);
        // This is done to ensure your username is unique when debugging in editor etc. 
        if (DebuggingVariables.UseRandomUsername)
        {
            // Appended after the client is built but before Connect, so the name sent to the
            // server carries the suffix, 0 to 999. DebuggingVariables must be assigned.
            Username = Username + UnityEngine.Random.Range(0, 1000);
        }

        // While the client will already be connecting by now (in another thread) it does not immedially buffer audio, instead 
        // we buffer is on connect - this is to allow initial sounds to play (we don't want to wait for enough audio to fill the
        // buffer before we begin playing, insetad we play whats in the buffer straight away and then seemlessly buffer from then on
        // after a short latency delay of say 30ms, we'd rather use our own thread for playback rather than unity's where we have more control
        _mumbleClient.OnConnected += () =>
        {
            // ChannelToJoin is read when the connection completes, not when the handler is
            // attached.
            JoinChannel(ChannelToJoin);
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
            // On this synchronous path the mic is added right after Connect and no mic disconnect
            // handler is attached.
            _mumbleClient.Connect(Username, Password);

            // Assumption we only have one mic
            if (MyMumbleMic != null)
            {
                _mumbleClient.AddMumbleMic(MyMumbleMic);
                if (SendPosition)
                {
                    MyMumbleMic.SetPositionalDataFunction(WritePositionalData);
                }
            }
        }
    }

    public void StopMumbleClient()
    {
            if (_mumbleClient != null)
            {
                 _mumbleClient.Close();
                // Cleared so a later StartMumbleClient can build a new client.
                _mumbleClient = null;
            }        
    }

    /// <summary>
    /// Writes three 4-byte floats in machine byte order: x at bytes 0-3, y at 4-7, z at 8-11, 12
    /// bytes in all. posData must hold at least 12 bytes and Camera.main must exist.
    /// </summary>
    private void WritePositionalData(ref byte[] posData, ref int posDataLength)
    {
        var pos = Camera.main.transform.position;
        int index = 0;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.x), 0, posData, index, 4); index += 4;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.y), 0, posData, index, 4); index += 4;
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(pos.z), 0, posData, index, 4);
        posDataLength = 12;
    }

    // Wait until the client is ready and then connect
    private IEnumerator ConnectAsync()
    {
        // Polls once per frame; nothing here times out.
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
            // Which settings to use in the encoder - we have a few defaults or choose your own, for positional audio we need to choose neither
            if (SendPosition)
            {
                MyMumbleMic.SetPositionalDataFunction(WritePositionalData);
            }

            // Only this asynchronous path reacts to a lost microphone.
            MyMumbleMic.OnMicDisconnect += OnMicDisconnected;
        }
    }

    // Instantiate an audio player object from the prefab
    private MumbleAudioPlayer CreateMumbleAudioPlayerFromPrefab(string username, uint session)
    {

        GameObject NewMumbleAudioPlayer;
        // The prefab follows SendPosition; both prefabs need a MumbleAudioPlayer component, or
        // null is returned to the client.
        if (SendPosition)
        {
            NewMumbleAudioPlayer = Instantiate(MyMumbleAudioPlayerPositionedPrefab);
        }
        else
        {

            NewMumbleAudioPlayer = Instantiate(MyMumbleAudioPlayerPrefab);
        }
        // Name each speaker for a more organised scene hieraccrhy (makes it easier to see who is connected)
        NewMumbleAudioPlayer.name = username + "_MumbleAudioPlayer";

        // Get the audioplayer component to use in the connection 
        MumbleAudioPlayer AudioPlayerComponent = NewMumbleAudioPlayer.GetComponent<MumbleAudioPlayer>();

        Debug.Log("Adding audio player for: " + username);

        return AudioPlayerComponent;
    }

    private void OnOtherUserStateChange(uint session, UserState updatedDeltaState, UserState fullUserState)
    {
        print("User #" + session + " had their user state change");
    }


    // Destroy an audioplayer since they are attached as children of another
    // parent so just destroy the whole parent now
    private void DestroyMumbleAudioPlayer(uint session, MumbleAudioPlayer playerToDestroy)
    {
        Destroy(playerToDestroy.gameObject);
    }

    private void OnMicDisconnected()
    {
        Debug.LogError("Connected microphone has disconnected!");

        // This callback is from another thread, lets start a coroutine in our thread so we can start a microphone
        // in our thread
        string strMIC = MyMumbleMic.GetCurrentMicName();
        // The name is read before the coroutine starts so it names the device that was lost.
        StartCoroutine(ExampleMicReconnect(strMIC));

    }

    // Connect to the given mic
    private IEnumerator ExampleMicReconnect(string micToConnect)
    {
        // Retries every 2 seconds with no limit until a device with exactly the same name is
        // listed; its index in Microphone.devices at that moment becomes MicNumberToUse.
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
        if (_mumbleClient != null)
        {
            // With no client this check is skipped and the keys still act on the mic, so
            // MyMumbleMic must be assigned.
            if (!_mumbleClient.ReadyToConnect)
                return;
        }


        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            int oldBitrate = MyMumbleMic.GetBitrate();
            // Each press moves the bitrate by 5000, e.g. 32000 to 37000; the result goes to
            // SetBitrate unchanged.
            int newBitrate = oldBitrate + 5000;
            Debug.Log("Increasing bitrate " + oldBitrate + "->" + newBitrate);
            MyMumbleMic.SetBitrate(newBitrate);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            int oldBitrate = MyMumbleMic.GetBitrate();
            // Mirror of the key above: 32000 becomes 27000.
            int newBitrate = oldBitrate - 5000;
            Debug.Log("Decreasing bitrate " + oldBitrate + "->" + newBitrate);
            MyMumbleMic.SetBitrate(newBitrate);
        }
    }
}
