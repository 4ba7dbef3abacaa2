/*
 * Static entry points that ConnectTest uses to start a voice connection and set a push-to-talk
 * key, with defaults for host, proxy port, password, channel and key.
 */
using UnityEngine;

public class MumbleWebClientBridge : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    public static void Connect(string username,
                               string host = "devvpc.example",
                               string proxyport = "4443",
                               string password = null,
                               string channelName = null)
    {
    }

    public static void SetPushToTalkKey(char key = 'l')
    {
    }

}
