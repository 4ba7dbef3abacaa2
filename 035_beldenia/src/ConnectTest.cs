/*
 * Builds voice connection settings and hands them to MumbleWebClientBridge. On WebGL, Start adds a
 * random suffix to Username and then connects. When the network manager singleton exists, its
 * address, player name and meeting ID replace Host, Username and the channel.
 */
using ms.vpc.i4MEETING;
using ms.vpc.i4MEETING.Data;
using System;
using UnityEngine;


public class ConnectTest : MonoBehaviour
{
    public string Username = "TestUser";

    public string Host = "devvpc.example";

    public string Port = "4443";

    string ChannelToJoin;

    public string PttKey;

    public void ConnectToMumbleServer()
    {
        if (RENDABEXNetworkManager.RENDABEXSingelton != null) { 
            string address = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            // When the address contains this path segment, the last 19 characters are removed;
            // otherwise the address is used as is.
            if (address.Contains("/mirrorServer/"))
            {
                address = address.Substring(0, address.Length - 19);
            }

            Username = RENDABEXNetworkManager.RENDABEXSingelton.playername;
            // Random.Range with int arguments excludes the upper bound, so the suffix is 0 to 999.
            Username = Username + UnityEngine.Random.Range(0, 1000).ToString();
            Host = address;
        }

        if (RENDABEXNetworkManager.RENDABEXSingelton != null)
        {
            ChannelToJoin = "meeting_" + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID;
        }

        // ChannelToJoin stays null when no network manager exists.
        MumbleWebClientBridge.Connect(Username, Host, Port, null, ChannelToJoin);
    }

    public void ChangePttKey()
    {
        // Only the first character is passed, so PttKey must be non-empty or the indexing throws.
        MumbleWebClientBridge.SetPushToTalkKey(PttKey[0]);
    }

    private void Start()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Username = Username + UnityEngine.Random.Range(0, 1000).ToString();
            ConnectToMumbleServer();
        }
    }
}
