/*
 * Declares the Mirror network message structs for chat, user names, markers, message boxes, server
 * version, client connection state, plain and wrapped strings, and voice state. Each struct only
 * holds fields. Implementing NetworkMessage lets Mirror serialize it and route it to the handlers
 * registered for its type. No struct here carries logic or shared state.
 */
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Messages
{
    /// <summary>
    /// Each member has an explicit integer value, so reordering the members leaves the number each
    /// one carries unchanged.
    /// </summary>
    public enum chatMessageType
    {
        say = 0, //Public chat
        wisper = 1, //Individual chat
        yield = 2 // Give chat privileges voluntarily
    }

    public struct RENDABEXChatMessage : NetworkMessage
    {
        /// <summary>
        /// Selects how the text in message is treated: public chat, individual chat or a voluntary
        /// yield of chat privileges.
        /// </summary>
        public chatMessageType messageType;
        public string message;
        public string from;
    }

    public struct RENDABEXClientNameMessage : NetworkMessage
    {
        public uint connectionId;
        public string username;
    }

    public struct RENDABEXCreateMarkerMessage : NetworkMessage
    {
        public bool state;
        public Vector3 posi;
        public Vector3 richtung;
    }

    public struct RENDABEXUpdateMarker : NetworkMessage
    {
        public GameObject markerObject;
    }

    public struct RENDABEXMarkerParentMessage : NetworkMessage
    {
        public int whichway;
    }

    public struct RENDABEXMessageBoxReceive : NetworkMessage
    {
        public string fensterTyp;
        public string bodyText;
    }

    public struct RENDABEXMirrorServerVersionMessage : NetworkMessage
    {
        public uint connectionId;
        public string MirrorServerVersion;
    }

    /// <summary>
    /// Strings are too long for NetworkWriter => wrap messages in this struct
    /// </summary>
    public struct RENDABEXWrappedMessage : NetworkMessage
    {
        public string Message;
    }

    public struct RENDABEXClientConnectMessage : NetworkMessage
    {
        public string Hostname;
        public string playername;
        public string UserRole;
        public string MeetingID;
        public bool canTalk;
        public bool isTalking;
        public bool newConnected;
        public NetworkIdentity playerNetworkID;
    }

    public struct RENDABEXStringMessage : NetworkMessage
    {
        public string Message;
    }

    public struct RENDABEXUpdateMarketList : NetworkMessage
    {
        public string single;
        public bool markOrnot;
        public bool firstTime;
    }

    public struct RENDABEXVoiceMessage : NetworkMessage
    {
        public int voiceMode;
        public bool isTalking;
    }
}
