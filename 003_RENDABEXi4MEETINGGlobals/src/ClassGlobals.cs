using System;
using UnityEngine;
using UnityEngine.Networking;
using RENDABEX.i4MEETING;



namespace RENDABEX.i4MEETING.Globals
{
    public class RENDABEXGlobals
    {
        public enum PlayerPrefType
        {
            String, Int, Float
        }
    }

    #region Delegates and structs

    public delegate void AssetUpdate();

    public enum TeleportRequest
    {
        Nothing, Waiting, Accepted, rejected
    }

    public enum voiceEnum
    { canTalk, CanNotTalk, IsTalking, VoiceOff};

    public enum VoiceMode { off, defaultOn, defaultOff }
    /// <summary>
    /// Rotation is held as a Vector3, so it is Euler angles rather than a quaternion.
    /// </summary>
    public struct RENDABEXSpawnTransform
    {
        public string Name;
        public Vector3 Position;
        public Vector3 Rotation;
    }

    /// <summary>
    /// Serializable so chat messages can be converted to and from JSON for the network.
    /// </summary>
    [System.Serializable]
    public struct RENDABEXNetworkChatMessage
    {
        public string Name;
        public string Message;
        /// <summary>
        /// UtcTimeStamp is a long so it can hold UTC ticks or epoch milliseconds without overflow.
        /// </summary>
        public long UtcTimeStamp;
    }

    #endregion
}
