/*
 * Serializable payloads holding a player ID, or a player ID with a user mode.
 */
namespace RENDABEX.i4MEETING.Network.Server
{
    [System.Serializable]
    public class PlayerIDJson
    {
        public int PlayerID;
    }

    [System.Serializable]
    public class RollChangeMessage
    {
        public int PlayerID;
        public int UserMode;
    }
}
