/*
 * Collects a username, host, port and optional channel and passes them to
 * MumbleWebClientBridge.Connect, which Start calls automatically only in WebGL builds. When the
 * network manager singleton exists, its address, player name and meeting ID replace the inspector
 * values.
 */
using UnityEngine;
using RENDABEX.i4MEETING.Network.Core;

public class ConnectTest : MonoBehaviour
{
    public string Username = "TestUser";
    public string Host = "devvpc.example";
    public string Port = "4443";

    private string ChannelToJoin;

    public string PttKey;

    public void ConnectToMumbleServer()
    {
        if (RENDABEXNetworkManager.RENDABEXSingelton!= null)
        {
            string short_host = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            // if is debug server
            if (short_host.Contains("/mirrorServer/"))
            {
                // Drops the final 19 characters of the address whenever it contains
                // "/mirrorServer/".
                short_host = short_host.Substring(0, short_host.Length - 19);
            }
            Username = RENDABEXNetworkManager.RENDABEXSingelton.playername;
            // Appends a random number from 0 to 999 to the player name, replacing any suffix Start
            // added.
            Username += UnityEngine.Random.Range(0, 1000).ToString();
            Host = short_host;
        }

        // With no singleton the channel is null.
        ChannelToJoin = RENDABEXNetworkManager.RENDABEXSingelton != null ? "meeting_" + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID : null;
        MumbleWebClientBridge.Connect(Username, Host, Port, null, ChannelToJoin );
    }

    public void ChangePttKey()
    {
        // Only the first character of PttKey is used as the key.
        MumbleWebClientBridge.SetPushToTalkKey(PttKey[0]);
    }

    private void Start()
    {

        if(Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Username += UnityEngine.Random.Range(0, 1000).ToString();
            ConnectToMumbleServer();
        }
    }


}
