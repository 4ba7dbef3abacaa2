using System;
using UnityEngine;
using UnityEngine.Networking;
using RENDABEX.i4MEETING;



namespace RENDABEX.i4MEETING.Globals
{
    public class RENDABEXGlobals
    {
        /// <summary>
        /// The upper-case names are the ones the options menu uses.
        /// </summary>
        public enum PlayerPrefType
        {
            String, Int, Float,
            STRING = String, INT = Int, FLOAT = Float
        }
    }

    #region Delegates and structs

    public delegate void AssetUpdate();

    /// <summary>
    /// A teleport request's state; the teleport manager and the users list name the same
    /// values Stop/Ask/Accept/Reject and Accept/Reject.
    /// </summary>
    public enum TeleportRequest
    {
        Nothing, Waiting, Accepted, rejected,
        Stop = Nothing, Ask = Waiting, Accept = Accepted, Reject = rejected
    }

    /// <summary>
    /// A player's voice state; the voice handle names the same values canTalk/mute/talking/
    /// disabled and the HUD Listen/Mute/Talk/Offline.
    /// </summary>
    public enum voiceEnum
    { canTalk, CanNotTalk, IsTalking, VoiceOff,
      mute = CanNotTalk, talking = IsTalking, disabled = VoiceOff,
      Listen = canTalk, Mute = CanNotTalk, Talk = IsTalking, Offline = VoiceOff };

    /// <summary>
    /// A meeting's voice mode as the meeting service sends it (0, 1, 2); the server, the voice
    /// manager and the voice handle each name the values their own way.
    /// </summary>
    public enum VoiceMode { off, defaultOn, defaultOff,
        Off = off, On = defaultOn, Push2Talk = defaultOff,
        NoMeeting = off, FreeSpeak = defaultOn, Moderation = defaultOff,
        Disabled = off, TalkForAll = defaultOn, SelectSpeakersOnly = defaultOff }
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
