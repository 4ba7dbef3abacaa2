using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Messages
{
    /// <summary>
    /// The message id comes from the full type name, so moving this to another namespace changes
    /// it.
    /// </summary>
    public struct MeetingServerNetworkMessage : NetworkMessage
    {
        public int ReasonCode;
        public string Reason;
    }

    /// <summary>
    /// Tells a client that the server removes it from the meeting; it carries nothing.
    /// </summary>
    public struct KickMessage : NetworkMessage
    {
    }

    public struct TeleportMessage : NetworkMessage
    {
        public Vector3 location;
        public Quaternion rotation;
        public uint id;
    }
}
