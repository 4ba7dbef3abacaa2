/*
 * Pairs every network message type used over Mirror, the library's own and the application's, with
 * a static function that writes its fields to a NetworkWriter and one that reads them back from a
 * NetworkReader. The layout is purely positional: no field names or tags are sent, so a reader
 * decodes correctly only if it consumes exactly the sequence of primitives its matching writer
 * emitted. Enum fields go through small helper pairs that cast to a byte or an int, and reference
 * fields use Mirror's reference writers. InitReadWriters runs once before the first scene loads
 * and stores a lambda for each type in the generic Writer<T>.write and Reader<T>.read slots, which
 * Mirror's generic Write<T> and Read<T> calls go through. Any change to one side of a pair has to
 * be made to the other side in the same position.
 */
using System;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

namespace Mirror {

/// <summary>
/// The class keeps no state of its own; its only side effect is filling the shared static delegate
/// slots in InitReadWriters, and every other method just moves values between a message and the
/// stream position.
/// </summary>
public static class GeneratedNetworkCode {

    // Method stub serialization for TimeSnapshotMessage
    public static TimeSnapshotMessage _Read_Mirror_TimeSnapshotMessage(NetworkReader reader) { return new TimeSnapshotMessage(); }

    /// <summary>
    /// Empty messages take no payload bytes: the writer ignores its value and emits nothing, and
    /// the reader builds a fresh default instance without touching the stream, so the value means
    /// something only through its type.
    /// </summary>
    public static void _Write_Mirror_TimeSnapshotMessage(NetworkWriter writer, TimeSnapshotMessage value) { }

    // Method stub serialization for ReadyMessage
    public static ReadyMessage _Read_Mirror_ReadyMessage(NetworkReader reader) { return new ReadyMessage(); }

    /// <summary>
    /// Same zero-byte pattern; a ReadyMessage always arrives as a default instance, whatever the
    /// sender's value held.
    /// </summary>
    public static void _Write_Mirror_ReadyMessage(NetworkWriter writer, ReadyMessage value) { }

    // Method stub serialization for NotReadyMessage
    public static NotReadyMessage _Read_Mirror_NotReadyMessage(NetworkReader reader) { return new NotReadyMessage(); }

    /// <summary>
    /// Reading NotReadyMessage consumes no bytes, so it cannot run past the end of a short buffer.
    /// </summary>
    public static void _Write_Mirror_NotReadyMessage(NetworkWriter writer, NotReadyMessage value) { }

    // Method stub serialization for AddPlayerMessage
    public static AddPlayerMessage _Read_Mirror_AddPlayerMessage(NetworkReader reader) { return new AddPlayerMessage(); }

    /// <summary>
    /// The value argument is ignored entirely, exactly as in the other empty writers.
    /// </summary>
    public static void _Write_Mirror_AddPlayerMessage(NetworkWriter writer, AddPlayerMessage value) { }

    // Method to deserialize for SceneMessage
    public static SceneMessage _Read_Mirror_SceneMessage(NetworkReader reader) {
        // Object initializer members are evaluated top to bottom, so the reads happen in the
        // listed order: a string, one byte for the operation, then a bool. Swapping two of these
        // lines still compiles but changes which bytes land in which field.
        return new SceneMessage {
            sceneName = reader.ReadString(),
            sceneOperation = _Read_Mirror_SceneOperation(reader),
            customHandling = reader.ReadBool()
        };
    }

    // Method to deserialize for SceneOperation
    public static SceneOperation _Read_Mirror_SceneOperation(NetworkReader reader) { return (SceneOperation)reader.ReadByte(); }
    // Method to serialize for SceneMessage
    public static void _Write_Mirror_SceneMessage(NetworkWriter writer, SceneMessage value) {
        // Field order here must match _Read_Mirror_SceneMessage exactly; sceneName is handed to
        // WriteString unchanged, and whatever that encodes is what ReadString returns on the other
        // side.
        writer.WriteString(value.sceneName);
        // Delegating to the byte helper keeps this field's encoding identical to the one stored in
        // the Writer<SceneOperation> slot. The cast keeps only the low byte: an operation with
        // underlying value 2 goes out as the single byte 2 and comes back as (SceneOperation)2,
        // and the read side does not check that the byte names a defined member.
        _Write_Mirror_SceneOperation(writer, value.sceneOperation);
        // Written last, so it pairs with the final ReadBool in the reader.
        writer.WriteBool(value.customHandling);
    }

    // Method to serialize for SceneOperation
    public static void _Write_Mirror_SceneOperation(NetworkWriter writer, SceneOperation value) { writer.WriteByte((byte)value); }

    // Method to deserialize for CommandMessage
    public static CommandMessage _Read_Mirror_CommandMessage(NetworkReader reader) {
        // Reads a uint, one byte, a ushort, then a size-prefixed byte segment. Because
        // componentIndex is a byte it can only hold 0 to 255, and functionHash as a ushort only 0
        // to 65535.
        return new CommandMessage {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
        };
    }

    // Method to serialize for CommandMessage
    public static void _Write_Mirror_CommandMessage(NetworkWriter writer, CommandMessage value) {
        // These four writes must stay in the same order as the four reads in
        // _Read_Mirror_CommandMessage.
        writer.WriteUInt(value.netId);
        writer.WriteByte(value.componentIndex);
        writer.WriteUShort(value.functionHash);
        // The payload's size prefix is what lets ReadBytesAndSizeSegment know where the
        // variable-length bytes end.
        writer.WriteBytesAndSizeSegment(value.payload);
    }

    // Method to deserialize for RpcMessage
    public static RpcMessage _Read_Mirror_RpcMessage(NetworkReader reader) {
        // RpcMessage uses the same four-field layout as CommandMessage, byte for byte. The two are
        // separate functions, so editing one layout does not change the other.
        return new RpcMessage {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
        };
    }

    // Method to serialize for RpcMessage
    public static void _Write_Mirror_RpcMessage(NetworkWriter writer, RpcMessage value) {
        // Any field added here needs a matching read inserted at the same position in
        // _Read_Mirror_RpcMessage.
        writer.WriteUInt(value.netId);
        writer.WriteByte(value.componentIndex);
        writer.WriteUShort(value.functionHash);
        // The size-prefixed segment is the last field, as in the reader.
        writer.WriteBytesAndSizeSegment(value.payload);
    }

    // Method to deserialize for SpawnMessage
    public static SpawnMessage _Read_Mirror_SpawnMessage(NetworkReader reader) {
        // Nine reads in fixed order: uint, two bools, ulong, uint, Vector3, Quaternion, Vector3,
        // then the size-prefixed segment. The flags come as isLocalPlayer then isOwner, the
        // reverse of ChangeOwnerMessage, so copying field lines between the two layouts would swap
        // the flags.
        return new SpawnMessage {
            netId = reader.ReadUInt(),
            isLocalPlayer = reader.ReadBool(),
            isOwner = reader.ReadBool(),
            sceneId = reader.ReadULong(),
            assetId = reader.ReadUInt(),
            position = reader.ReadVector3(),
            rotation = reader.ReadQuaternion(),
            scale = reader.ReadVector3(),
            payload = reader.ReadBytesAndSizeSegment()
        };
    }

    // Method to serialize for SpawnMessage
    public static void _Write_Mirror_SpawnMessage(NetworkWriter writer, SpawnMessage value) {
        writer.WriteUInt(value.netId);
        // isLocalPlayer before isOwner, matching the reader's two ReadBool calls in that order.
        writer.WriteBool(value.isLocalPlayer);
        writer.WriteBool(value.isOwner);
        // A ulong sits between the two uints. Changing its width on one side only would shift
        // every later field.
        writer.WriteULong(value.sceneId);
        writer.WriteUInt(value.assetId);
        // position and scale are both Vector3 and sit on either side of rotation. Exchanging those
        // two lines would still compile and decode without error, but it would silently swap the
        // two vectors.
        writer.WriteVector3(value.position);
        writer.WriteQuaternion(value.rotation);
        writer.WriteVector3(value.scale);
        // The payload goes last, so its length prefix is the final thing the reader sees before
        // the raw bytes.
        writer.WriteBytesAndSizeSegment(value.payload);
    }

    // Method to deserialize for ChangeOwnerMessage
    public static ChangeOwnerMessage _Read_Mirror_ChangeOwnerMessage(NetworkReader reader) {
        // Here isOwner comes before isLocalPlayer, which matches _Write_Mirror_ChangeOwnerMessage
        // but is the reverse of SpawnMessage's layout.
        return new ChangeOwnerMessage {
            netId = reader.ReadUInt(),
            isOwner = reader.ReadBool(),
            isLocalPlayer = reader.ReadBool()
        };
    }

    // Method to serialize for ChangeOwnerMessage
    public static void _Write_Mirror_ChangeOwnerMessage(NetworkWriter writer, ChangeOwnerMessage value) {
        writer.WriteUInt(value.netId);
        // Keep this pair of bools in the same order as the reader's two ReadBool calls, or the two
        // flags trade places.
        writer.WriteBool(value.isOwner);
        writer.WriteBool(value.isLocalPlayer);
    }

    // Method stub serialization for ObjectSpawnStartedMessage
    public static ObjectSpawnStartedMessage _Read_Mirror_ObjectSpawnStartedMessage(NetworkReader reader) { return new ObjectSpawnStartedMessage(); }

    /// <summary>
    /// This message has no fields on the wire; like the other empty writers, it leaves the writer's
    /// position unchanged.
    /// </summary>
    public static void _Write_Mirror_ObjectSpawnStartedMessage(NetworkWriter writer, ObjectSpawnStartedMessage value) { }

    // Method stub serialization for ObjectSpawnFinishedMessage
    public static ObjectSpawnFinishedMessage _Read_Mirror_ObjectSpawnFinishedMessage(NetworkReader reader) { return new ObjectSpawnFinishedMessage(); }

    /// <summary>
    /// Also empty, so the started and finished messages differ only by type.
    /// </summary>
    public static void _Write_Mirror_ObjectSpawnFinishedMessage(NetworkWriter writer, ObjectSpawnFinishedMessage value) { }

    // Method to deserialize for ObjectDestroyMessage
    public static ObjectDestroyMessage _Read_Mirror_ObjectDestroyMessage(NetworkReader reader) {
        // The whole body is one uint.
        return new ObjectDestroyMessage {
            netId = reader.ReadUInt()
        };
    }

    // Method to serialize for ObjectDestroyMessage
    public static void _Write_Mirror_ObjectDestroyMessage(NetworkWriter writer, ObjectDestroyMessage value) {
        // A single write, mirroring the single ReadUInt above.
        writer.WriteUInt(value.netId);
    }

    // Method to deserialize for ObjectHideMessage
    public static ObjectHideMessage _Read_Mirror_ObjectHideMessage(NetworkReader reader) {
        // Same one-uint layout as ObjectDestroyMessage, so the bytes alone cannot tell the two
        // apart; only the message type does.
        return new ObjectHideMessage {
            netId = reader.ReadUInt()
        };
    }

    // Method to serialize for ObjectHideMessage
    public static void _Write_Mirror_ObjectHideMessage(NetworkWriter writer, ObjectHideMessage value) {
        // Must stay a uint to match ReadUInt in the reader.
        writer.WriteUInt(value.netId);
    }

    // Method to deserialize for EntityStateMessage
    public static EntityStateMessage _Read_Mirror_EntityStateMessage(NetworkReader reader) {
        // A uint followed by a size-prefixed segment; the prefix is what lets the reader stop at
        // the payload's last byte.
        return new EntityStateMessage {
            netId = reader.ReadUInt(),
            payload = reader.ReadBytesAndSizeSegment()
        };
    }

    // Method to serialize for EntityStateMessage
    public static void _Write_Mirror_EntityStateMessage(NetworkWriter writer, EntityStateMessage value) {
        writer.WriteUInt(value.netId);
        // Written after netId, matching the reader's order.
        writer.WriteBytesAndSizeSegment(value.payload);
    }

    // Method to deserialize for NetworkPingMessage
    public static NetworkPingMessage _Read_Mirror_NetworkPingMessage(NetworkReader reader) {
        // One double; the sender's value comes back unchanged at double precision.
        return new NetworkPingMessage {
            localTime = reader.ReadDouble()
        };
    }

    // Method to serialize for NetworkPingMessage
    public static void _Write_Mirror_NetworkPingMessage(NetworkWriter writer, NetworkPingMessage value) {
        // The ping body is this one double and nothing else.
        writer.WriteDouble(value.localTime);
    }

    // Method to deserialize for NetworkPongMessage
    public static NetworkPongMessage _Read_Mirror_NetworkPongMessage(NetworkReader reader) {
        // Pong has the same one-double layout as ping, so a ping's localTime copied into a pong
        // arrives as the same value.
        return new NetworkPongMessage {
            localTime = reader.ReadDouble()
        };
    }

    // Method to serialize for NetworkPongMessage
    public static void _Write_Mirror_NetworkPongMessage(NetworkWriter writer, NetworkPongMessage value) {
        // Mirrors the single ReadDouble in the pong reader.
        writer.WriteDouble(value.localTime);
    }

    // Method to deserialize for RENDABEXChatMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXChatMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXChatMessage(NetworkReader reader) {
        // The type comes first, read through the int helper, then the message string, then the
        // from string.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXChatMessage {
            messageType = _Read_RENDABEX_i4MEETING_Network_Messages_chatMessageType(reader),
            message = reader.ReadString(),
            from = reader.ReadString()
        };
    }

    // Method to deserialize for chatMessageType
    public static RENDABEX.i4MEETING.Network.Messages.chatMessageType _Read_RENDABEX_i4MEETING_Network_Messages_chatMessageType(NetworkReader reader) { return (RENDABEX.i4MEETING.Network.Messages.chatMessageType)reader.ReadInt(); }
    // Method to serialize for RENDABEXChatMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXChatMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXChatMessage value) {
        // The enum is written as a full int, unlike SceneOperation's single byte, so any
        // underlying value in int range survives. A member with value 3 goes out as WriteInt(3)
        // and comes back as (chatMessageType)3, and an undefined number such as 42 comes back as
        // (chatMessageType)42 without any error.
        _Write_RENDABEX_i4MEETING_Network_Messages_chatMessageType(writer, value.messageType);
        writer.WriteString(value.message);
        // Both fields are strings, so exchanging these two lines would compile and silently swap
        // the text and the sender on the receiving side.
        writer.WriteString(value.from);
    }

    // Method to serialize for chatMessageType
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_chatMessageType(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.chatMessageType value) { writer.WriteInt((int)value); }

    // Method to deserialize for RENDABEXVoiceMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXVoiceMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXVoiceMessage(NetworkReader reader) {
        // voiceMode is a plain int with no enum cast, so any int passes through as is; isTalking
        // follows as a bool.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXVoiceMessage {
            voiceMode = reader.ReadInt(),
            isTalking = reader.ReadBool()
        };
    }

    // Method to serialize for RENDABEXVoiceMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXVoiceMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXVoiceMessage value) {
        // The int comes before the bool, in step with the reader.
        writer.WriteInt(value.voiceMode);
        writer.WriteBool(value.isTalking);
    }

    // Method to deserialize for RENDABEXClientConnectMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXClientConnectMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientConnectMessage(NetworkReader reader) {
        // Reads four strings (Hostname, playername, UserRole, MeetingID), then three bools, then a
        // NetworkIdentity reference. Fields of the same kind are interchangeable on the wire, so
        // this order is the only thing that binds each value to its field.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXClientConnectMessage {
            Hostname = reader.ReadString(),
            playername = reader.ReadString(),
            UserRole = reader.ReadString(),
            MeetingID = reader.ReadString(),
            canTalk = reader.ReadBool(),
            isTalking = reader.ReadBool(),
            newConnected = reader.ReadBool(),
            playerNetworkID = reader.ReadNetworkIdentity()
        };
    }

    // Method to serialize for RENDABEXClientConnectMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientConnectMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXClientConnectMessage value) {
        // The four strings must keep exactly this order; reordering any of them compiles but maps
        // values to the wrong fields on receipt.
        writer.WriteString(value.Hostname);
        writer.WriteString(value.playername);
        writer.WriteString(value.UserRole);
        writer.WriteString(value.MeetingID);
        // The three flags follow the strings as canTalk, isTalking, newConnected, the same order
        // the reader uses.
        writer.WriteBool(value.canTalk);
        writer.WriteBool(value.isTalking);
        writer.WriteBool(value.newConnected);
        // The identity is written through Mirror's NetworkIdentity writer, and the receiver gets
        // whatever ReadNetworkIdentity resolves on its side.
        writer.WriteNetworkIdentity(value.playerNetworkID);
    }

    // Method to deserialize for RENDABEXClientNameMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXClientNameMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientNameMessage(NetworkReader reader) {
        // A uint then a string.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXClientNameMessage {
            connectionId = reader.ReadUInt(),
            username = reader.ReadString()
        };
    }

    // Method to serialize for RENDABEXClientNameMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientNameMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXClientNameMessage value) {
        // The connectionId comes first, matching ReadUInt before ReadString in the reader.
        writer.WriteUInt(value.connectionId);
        writer.WriteString(value.username);
    }

    // Method to deserialize for RENDABEXMirrorServerVersionMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXMirrorServerVersionMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMirrorServerVersionMessage(NetworkReader reader) {
        // Same uint-then-string shape as the client name message, so only the message type tells
        // the two apart.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXMirrorServerVersionMessage {
            connectionId = reader.ReadUInt(),
            MirrorServerVersion = reader.ReadString()
        };
    }

    // Method to serialize for RENDABEXMirrorServerVersionMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMirrorServerVersionMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXMirrorServerVersionMessage value) {
        // Kept in step with the reader: uint first, then the version string.
        writer.WriteUInt(value.connectionId);
        writer.WriteString(value.MirrorServerVersion);
    }

    // Method to deserialize for RENDABEXMarkerParentMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXMarkerParentMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMarkerParentMessage(NetworkReader reader) {
        // One int; any value in int range is accepted without a check.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXMarkerParentMessage {
            whichway = reader.ReadInt()
        };
    }

    // Method to serialize for RENDABEXMarkerParentMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMarkerParentMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXMarkerParentMessage value) {
        // The single field of this message.
        writer.WriteInt(value.whichway);
    }

    // Method to deserialize for RENDABEXCreateMarkerMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXCreateMarkerMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXCreateMarkerMessage(NetworkReader reader) {
        // A bool, then two Vector3 values in the order posi, richtung.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXCreateMarkerMessage {
            state = reader.ReadBool(),
            posi = reader.ReadVector3(),
            richtung = reader.ReadVector3()
        };
    }

    // Method to serialize for RENDABEXCreateMarkerMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXCreateMarkerMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXCreateMarkerMessage value) {
        // The bool leads, matching the reader.
        writer.WriteBool(value.state);
        // Both are Vector3, so swapping these two lines would compile and exchange the values
        // silently.
        writer.WriteVector3(value.posi);
        writer.WriteVector3(value.richtung);
    }

    // Method to deserialize for RENDABEXUpdateMarker
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarker _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarker(NetworkReader reader) {
        // A GameObject reference decoded by Mirror's GameObject reader; the field holds whatever
        // object that reader resolves on the receiving side.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarker {
            markerObject = reader.ReadGameObject()
        };
    }

    // Method to serialize for RENDABEXUpdateMarker
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarker(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarker value) {
        // Written with the GameObject writer that pairs with the ReadGameObject call above.
        writer.WriteGameObject(value.markerObject);
    }

    // Method to deserialize for RENDABEXUpdateMarketList
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarketList _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarketList(NetworkReader reader) {
        // A string followed by two adjacent bools; exchanging the bool lines would compile and
        // swap markOrnot and firstTime.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarketList {
            single = reader.ReadString(),
            markOrnot = reader.ReadBool(),
            firstTime = reader.ReadBool()
        };
    }

    // Method to serialize for RENDABEXUpdateMarketList
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarketList(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarketList value) {
        // The string goes first, then the two flags in reader order.
        writer.WriteString(value.single);
        writer.WriteBool(value.markOrnot);
        writer.WriteBool(value.firstTime);
    }

    // Method to deserialize for RENDABEXStringMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXStringMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXStringMessage(NetworkReader reader) {
        // The whole body is a single string.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXStringMessage {
            Message = reader.ReadString()
        };
    }

    // Method to serialize for RENDABEXStringMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXStringMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXStringMessage value) {
        // Mirrors the single ReadString above.
        writer.WriteString(value.Message);
    }

    // Method to deserialize for RENDABEXMessageBoxReceive
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXMessageBoxReceive _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMessageBoxReceive(NetworkReader reader) {
        // Two strings, fensterTyp then bodyText; since both are strings, only this order keeps
        // them in their own fields.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXMessageBoxReceive {
            fensterTyp = reader.ReadString(),
            bodyText = reader.ReadString()
        };
    }

    // Method to serialize for RENDABEXMessageBoxReceive
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMessageBoxReceive(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXMessageBoxReceive value) {
        // Must match the reader: fensterTyp first, bodyText second.
        writer.WriteString(value.fensterTyp);
        writer.WriteString(value.bodyText);
    }

    // Method to deserialize for RENDABEXWrappedMessage
    public static RENDABEX.i4MEETING.Network.Messages.RENDABEXWrappedMessage _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXWrappedMessage(NetworkReader reader) {
        // Same single-string shape as the string message above; the two are told apart only by
        // type.
        return new RENDABEX.i4MEETING.Network.Messages.RENDABEXWrappedMessage {
            Message = reader.ReadString()
        };
    }

    // Method to serialize for RENDABEXWrappedMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXWrappedMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.RENDABEXWrappedMessage value) {
        // The one field of the wrapped message.
        writer.WriteString(value.Message);
    }

    // Method stub serialization for KickMessage
    public static RENDABEX.i4MEETING.Network.Messages.KickMessage _Read_RENDABEX_i4MEETING_Network_Messages_KickMessage(NetworkReader reader) { return new RENDABEX.i4MEETING.Network.Messages.KickMessage(); }

    /// <summary>
    /// The kick message is empty, so sending it transmits nothing beyond its type.
    /// </summary>
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_KickMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.KickMessage value) { }

    // Method to deserialize for MeetingServerNetworkMessage
    public static RENDABEX.i4MEETING.Network.Messages.MeetingServerNetworkMessage _Read_RENDABEX_i4MEETING_Network_Messages_MeetingServerNetworkMessage(NetworkReader reader) {
        // An int code, then a string reason.
        return new RENDABEX.i4MEETING.Network.Messages.MeetingServerNetworkMessage {
            ReasonCode = reader.ReadInt(),
            Reason = reader.ReadString()
        };
    }

    // Method to serialize for MeetingServerNetworkMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_MeetingServerNetworkMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.MeetingServerNetworkMessage value) {
        // Int before string, matching the reader's order.
        writer.WriteInt(value.ReasonCode);
        writer.WriteString(value.Reason);
    }

    // Method to deserialize for TeleportMessage
    public static RENDABEX.i4MEETING.Network.Messages.TeleportMessage _Read_RENDABEX_i4MEETING_Network_Messages_TeleportMessage(NetworkReader reader) {
        // A Vector3 location, a Quaternion rotation, then a uint id. Here the id comes last,
        // unlike the object messages above where netId leads.
        return new RENDABEX.i4MEETING.Network.Messages.TeleportMessage {
            location = reader.ReadVector3(),
            rotation = reader.ReadQuaternion(),
            id = reader.ReadUInt()
        };
    }

    // Method to serialize for TeleportMessage
    public static void _Write_RENDABEX_i4MEETING_Network_Messages_TeleportMessage(NetworkWriter writer, RENDABEX.i4MEETING.Network.Messages.TeleportMessage value) {
        // Written in the same order as the reader: vector, quaternion, uint.
        writer.WriteVector3(value.location);
        writer.WriteQuaternion(value.rotation);
        writer.WriteUInt(value.id);
    }

    /// <summary>
    /// Unity calls this once before the first scene loads, so the slots are filled before any scene
    /// object's Awake can send or receive messages. Each assignment replaces whatever delegate the
    /// slot held, so a later assignment to the same slot would override these.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void InitReadWriters() {
        // Built-in primitive and Unity types map one to one onto NetworkWriter's own methods; each
        // lambda passes (w, v) straight through, which lets generic Write<T> calls reach them.
        Writer<byte>.write = (w, v) => w.WriteByte(v);
        // Nullable types need their own lines because Writer<byte> and Writer<byte?> are different
        // closed generic types, each with its own static slot.
        Writer<byte?>.write = (w, v) => w.WriteByteNullable(v);
        Writer<sbyte>.write = (w, v) => w.WriteSByte(v);
        Writer<sbyte?>.write = (w, v) => w.WriteSByteNullable(v);
        Writer<char>.write = (w, v) => w.WriteChar(v);
        Writer<char?>.write = (w, v) => w.WriteCharNullable(v);
        Writer<bool>.write = (w, v) => w.WriteBool(v);
        Writer<bool?>.write = (w, v) => w.WriteBoolNullable(v);
        Writer<short>.write = (w, v) => w.WriteShort(v);
        Writer<short?>.write = (w, v) => w.WriteShortNullable(v);
        Writer<ushort>.write = (w, v) => w.WriteUShort(v);
        Writer<ushort?>.write = (w, v) => w.WriteUShortNullable(v);
        Writer<int>.write = (w, v) => w.WriteInt(v);
        Writer<int?>.write = (w, v) => w.WriteIntNullable(v);
        Writer<uint>.write = (w, v) => w.WriteUInt(v);
        Writer<uint?>.write = (w, v) => w.WriteUIntNullable(v);
        Writer<long>.write = (w, v) => w.WriteLong(v);
        Writer<long?>.write = (w, v) => w.WriteLongNullable(v);
        Writer<ulong>.write = (w, v) => w.WriteULong(v);
        Writer<ulong?>.write = (w, v) => w.WriteULongNullable(v);
        Writer<float>.write = (w, v) => w.WriteFloat(v);
        Writer<float?>.write = (w, v) => w.WriteFloatNullable(v);
        Writer<double>.write = (w, v) => w.WriteDouble(v);
        Writer<double?>.write = (w, v) => w.WriteDoubleNullable(v);
        Writer<decimal>.write = (w, v) => w.WriteDecimal(v);
        Writer<decimal?>.write = (w, v) => w.WriteDecimalNullable(v);
        // Strings share the WriteString encoding used inside the message writers above.
        Writer<string>.write = (w, v) => w.WriteString(v);
        // The segment and array forms both go to the size-prefixed writers.
        Writer<ArraySegment<byte>>.write = (w, v) => w.WriteBytesAndSizeSegment(v);
        Writer<byte[]>.write = (w, v) => w.WriteBytesAndSize(v);
        // Unity math, color and geometry types, each paired with its nullable form.
        Writer<Vector2>.write = (w, v) => w.WriteVector2(v);
        Writer<Vector2?>.write = (w, v) => w.WriteVector2Nullable(v);
        Writer<Vector3>.write = (w, v) => w.WriteVector3(v);
        Writer<Vector3?>.write = (w, v) => w.WriteVector3Nullable(v);
        Writer<Vector4>.write = (w, v) => w.WriteVector4(v);
        Writer<Vector4?>.write = (w, v) => w.WriteVector4Nullable(v);
        Writer<Vector2Int>.write = (w, v) => w.WriteVector2Int(v);
        Writer<Vector2Int?>.write = (w, v) => w.WriteVector2IntNullable(v);
        Writer<Vector3Int>.write = (w, v) => w.WriteVector3Int(v);
        Writer<Vector3Int?>.write = (w, v) => w.WriteVector3IntNullable(v);
        Writer<Color>.write = (w, v) => w.WriteColor(v);
        Writer<Color?>.write = (w, v) => w.WriteColorNullable(v);
        Writer<Color32>.write = (w, v) => w.WriteColor32(v);
        Writer<Color32?>.write = (w, v) => w.WriteColor32Nullable(v);
        Writer<Quaternion>.write = (w, v) => w.WriteQuaternion(v);
        Writer<Quaternion?>.write = (w, v) => w.WriteQuaternionNullable(v);
        Writer<Rect>.write = (w, v) => w.WriteRect(v);
        Writer<Rect?>.write = (w, v) => w.WriteRectNullable(v);
        Writer<Plane>.write = (w, v) => w.WritePlane(v);
        Writer<Plane?>.write = (w, v) => w.WritePlaneNullable(v);
        Writer<Ray>.write = (w, v) => w.WriteRay(v);
        Writer<Ray?>.write = (w, v) => w.WriteRayNullable(v);
        Writer<Matrix4x4>.write = (w, v) => w.WriteMatrix4x4(v);
        Writer<Matrix4x4?>.write = (w, v) => w.WriteMatrix4x4Nullable(v);
        // Guid and its nullable form.
        Writer<Guid>.write = (w, v) => w.WriteGuid(v);
        Writer<Guid?>.write = (w, v) => w.WriteGuidNullable(v);
        // Object references go to Mirror's reference writers for identities, behaviours,
        // transforms and game objects.
        Writer<NetworkIdentity>.write = (w, v) => w.WriteNetworkIdentity(v);
        Writer<NetworkBehaviour>.write = (w, v) => w.WriteNetworkBehaviour(v);
        Writer<Transform>.write = (w, v) => w.WriteTransform(v);
        Writer<GameObject>.write = (w, v) => w.WriteGameObject(v);
        // Uri, Texture2D, Sprite and DateTime go to their matching NetworkWriter methods.
        Writer<Uri>.write = (w, v) => w.WriteUri(v);
        Writer<Texture2D>.write = (w, v) => w.WriteTexture2D(v);
        Writer<Sprite>.write = (w, v) => w.WriteSprite(v);
        Writer<DateTime>.write = (w, v) => w.WriteDateTime(v);
        Writer<DateTime?>.write = (w, v) => w.WriteDateTimeNullable(v);
        // From here on, the slots point at the message functions above, so a generic Write<T> call
        // and a direct call produce the same bytes.
        Writer<TimeSnapshotMessage>.write = (w, v) => _Write_Mirror_TimeSnapshotMessage(w, v);
        Writer<ReadyMessage>.write = (w, v) => _Write_Mirror_ReadyMessage(w, v);
        Writer<NotReadyMessage>.write = (w, v) => _Write_Mirror_NotReadyMessage(w, v);
        Writer<AddPlayerMessage>.write = (w, v) => _Write_Mirror_AddPlayerMessage(w, v);
        Writer<SceneMessage>.write = (w, v) => _Write_Mirror_SceneMessage(w, v);
        // SceneOperation has its own slot, so writing the enum by itself uses the same one-byte
        // encoding as inside SceneMessage.
        Writer<SceneOperation>.write = (w, v) => _Write_Mirror_SceneOperation(w, v);
        Writer<CommandMessage>.write = (w, v) => _Write_Mirror_CommandMessage(w, v);
        Writer<RpcMessage>.write = (w, v) => _Write_Mirror_RpcMessage(w, v);
        Writer<SpawnMessage>.write = (w, v) => _Write_Mirror_SpawnMessage(w, v);
        Writer<ChangeOwnerMessage>.write = (w, v) => _Write_Mirror_ChangeOwnerMessage(w, v);
        Writer<ObjectSpawnStartedMessage>.write = (w, v) => _Write_Mirror_ObjectSpawnStartedMessage(w, v);
        Writer<ObjectSpawnFinishedMessage>.write = (w, v) => _Write_Mirror_ObjectSpawnFinishedMessage(w, v);
        Writer<ObjectDestroyMessage>.write = (w, v) => _Write_Mirror_ObjectDestroyMessage(w, v);
        Writer<ObjectHideMessage>.write = (w, v) => _Write_Mirror_ObjectHideMessage(w, v);
        Writer<EntityStateMessage>.write = (w, v) => _Write_Mirror_EntityStateMessage(w, v);
        Writer<NetworkPingMessage>.write = (w, v) => _Write_Mirror_NetworkPingMessage(w, v);
        Writer<NetworkPongMessage>.write = (w, v) => _Write_Mirror_NetworkPongMessage(w, v);
        // The application's message writers start here, one slot per type.
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXChatMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXChatMessage(w, v);
        // Writing chatMessageType on its own uses the same int encoding as inside the chat
        // message.
        Writer<RENDABEX.i4MEETING.Network.Messages.chatMessageType>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_chatMessageType(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXVoiceMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXVoiceMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXClientConnectMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientConnectMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXClientNameMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientNameMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXMirrorServerVersionMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMirrorServerVersionMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXMarkerParentMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMarkerParentMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXCreateMarkerMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXCreateMarkerMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarker>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarker(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarketList>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarketList(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXStringMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXStringMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXMessageBoxReceive>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXMessageBoxReceive(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.RENDABEXWrappedMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_RENDABEXWrappedMessage(w, v);
        // This slot points at the empty writer, so writing a kick message through it adds no
        // bytes.
        Writer<RENDABEX.i4MEETING.Network.Messages.KickMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_KickMessage(w, v);
        Writer<RENDABEX.i4MEETING.Network.Messages.MeetingServerNetworkMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_MeetingServerNetworkMessage(w, v);
        // Last writer registration; the reader slots follow.
        Writer<RENDABEX.i4MEETING.Network.Messages.TeleportMessage>.write = (w, v) => _Write_RENDABEX_i4MEETING_Network_Messages_TeleportMessage(w, v);
        // The reader slots mirror the writer list type for type. Each reader lambda must decode
        // exactly what the matching writer slot encodes, so a change to one encoder needs the same
        // change to its decoder.
        Reader<byte>.read = (r) => r.ReadByte();
        Reader<byte?>.read = (r) => r.ReadByteNullable();
        Reader<sbyte>.read = (r) => r.ReadSByte();
        Reader<sbyte?>.read = (r) => r.ReadSByteNullable();
        Reader<char>.read = (r) => r.ReadChar();
        Reader<char?>.read = (r) => r.ReadCharNullable();
        Reader<bool>.read = (r) => r.ReadBool();
        Reader<bool?>.read = (r) => r.ReadBoolNullable();
        Reader<short>.read = (r) => r.ReadShort();
        Reader<short?>.read = (r) => r.ReadShortNullable();
        Reader<ushort>.read = (r) => r.ReadUShort();
        Reader<ushort?>.read = (r) => r.ReadUShortNullable();
        Reader<int>.read = (r) => r.ReadInt();
        Reader<int?>.read = (r) => r.ReadIntNullable();
        Reader<uint>.read = (r) => r.ReadUInt();
        Reader<uint?>.read = (r) => r.ReadUIntNullable();
        Reader<long>.read = (r) => r.ReadLong();
        Reader<long?>.read = (r) => r.ReadLongNullable();
        Reader<ulong>.read = (r) => r.ReadULong();
        Reader<ulong?>.read = (r) => r.ReadULongNullable();
        Reader<float>.read = (r) => r.ReadFloat();
        Reader<float?>.read = (r) => r.ReadFloatNullable();
        Reader<double>.read = (r) => r.ReadDouble();
        Reader<double?>.read = (r) => r.ReadDoubleNullable();
        Reader<decimal>.read = (r) => r.ReadDecimal();
        Reader<decimal?>.read = (r) => r.ReadDecimalNullable();
        Reader<string>.read = (r) => r.ReadString();
        // Array and segment readers both expect the size prefix their writers emit.
        Reader<byte[]>.read = (r) => r.ReadBytesAndSize();
        Reader<ArraySegment<byte>>.read = (r) => r.ReadBytesAndSizeSegment();
        Reader<Vector2>.read = (r) => r.ReadVector2();
        Reader<Vector2?>.read = (r) => r.ReadVector2Nullable();
        Reader<Vector3>.read = (r) => r.ReadVector3();
        Reader<Vector3?>.read = (r) => r.ReadVector3Nullable();
        Reader<Vector4>.read = (r) => r.ReadVector4();
        Reader<Vector4?>.read = (r) => r.ReadVector4Nullable();
        Reader<Vector2Int>.read = (r) => r.ReadVector2Int();
        Reader<Vector2Int?>.read = (r) => r.ReadVector2IntNullable();
        Reader<Vector3Int>.read = (r) => r.ReadVector3Int();
        Reader<Vector3Int?>.read = (r) => r.ReadVector3IntNullable();
        Reader<Color>.read = (r) => r.ReadColor();
        Reader<Color?>.read = (r) => r.ReadColorNullable();
        Reader<Color32>.read = (r) => r.ReadColor32();
        Reader<Color32?>.read = (r) => r.ReadColor32Nullable();
        Reader<Quaternion>.read = (r) => r.ReadQuaternion();
        Reader<Quaternion?>.read = (r) => r.ReadQuaternionNullable();
        Reader<Rect>.read = (r) => r.ReadRect();
        Reader<Rect?>.read = (r) => r.ReadRectNullable();
        Reader<Plane>.read = (r) => r.ReadPlane();
        Reader<Plane?>.read = (r) => r.ReadPlaneNullable();
        Reader<Ray>.read = (r) => r.ReadRay();
        Reader<Ray?>.read = (r) => r.ReadRayNullable();
        Reader<Matrix4x4>.read = (r) => r.ReadMatrix4x4();
        Reader<Matrix4x4?>.read = (r) => r.ReadMatrix4x4Nullable();
        Reader<Guid>.read = (r) => r.ReadGuid();
        Reader<Guid?>.read = (r) => r.ReadGuidNullable();
        // Reference readers resolve references on the receiving side rather than rebuilding
        // objects from field data.
        Reader<NetworkIdentity>.read = (r) => r.ReadNetworkIdentity();
        Reader<NetworkBehaviour>.read = (r) => r.ReadNetworkBehaviour();
        Reader<NetworkBehaviourSyncVar>.read = (r) => r.ReadNetworkBehaviourSyncVar();
        Reader<Transform>.read = (r) => r.ReadTransform();
        Reader<GameObject>.read = (r) => r.ReadGameObject();
        Reader<Uri>.read = (r) => r.ReadUri();
        Reader<Texture2D>.read = (r) => r.ReadTexture2D();
        Reader<Sprite>.read = (r) => r.ReadSprite();
        Reader<DateTime>.read = (r) => r.ReadDateTime();
        Reader<DateTime?>.read = (r) => r.ReadDateTimeNullable();
        // Message reader slots start here, each pointing at a _Read function above.
        Reader<TimeSnapshotMessage>.read = (r) => _Read_Mirror_TimeSnapshotMessage(r);
        Reader<ReadyMessage>.read = (r) => _Read_Mirror_ReadyMessage(r);
        Reader<NotReadyMessage>.read = (r) => _Read_Mirror_NotReadyMessage(r);
        Reader<AddPlayerMessage>.read = (r) => _Read_Mirror_AddPlayerMessage(r);
        Reader<SceneMessage>.read = (r) => _Read_Mirror_SceneMessage(r);
        // Reads one byte and casts it without a range check, as the SceneOperation helper does.
        Reader<SceneOperation>.read = (r) => _Read_Mirror_SceneOperation(r);
        Reader<CommandMessage>.read = (r) => _Read_Mirror_CommandMessage(r);
        Reader<RpcMessage>.read = (r) => _Read_Mirror_RpcMessage(r);
        Reader<SpawnMessage>.read = (r) => _Read_Mirror_SpawnMessage(r);
        Reader<ChangeOwnerMessage>.read = (r) => _Read_Mirror_ChangeOwnerMessage(r);
        // The readers for empty messages consume no bytes and return a new default instance on
        // every call.
        Reader<ObjectSpawnStartedMessage>.read = (r) => _Read_Mirror_ObjectSpawnStartedMessage(r);
        Reader<ObjectSpawnFinishedMessage>.read = (r) => _Read_Mirror_ObjectSpawnFinishedMessage(r);
        Reader<ObjectDestroyMessage>.read = (r) => _Read_Mirror_ObjectDestroyMessage(r);
        Reader<ObjectHideMessage>.read = (r) => _Read_Mirror_ObjectHideMessage(r);
        Reader<EntityStateMessage>.read = (r) => _Read_Mirror_EntityStateMessage(r);
        Reader<NetworkPingMessage>.read = (r) => _Read_Mirror_NetworkPingMessage(r);
        Reader<NetworkPongMessage>.read = (r) => _Read_Mirror_NetworkPongMessage(r);
        // The application's message readers start here.
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXChatMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXChatMessage(r);
        // Reading chatMessageType on its own consumes one int, matching its writer slot.
        Reader<RENDABEX.i4MEETING.Network.Messages.chatMessageType>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_chatMessageType(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXVoiceMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXVoiceMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXClientConnectMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientConnectMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXClientNameMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXClientNameMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXMirrorServerVersionMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMirrorServerVersionMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXMarkerParentMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMarkerParentMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXCreateMarkerMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXCreateMarkerMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarker>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarker(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXUpdateMarketList>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXUpdateMarketList(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXStringMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXStringMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXMessageBoxReceive>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXMessageBoxReceive(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.RENDABEXWrappedMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_RENDABEXWrappedMessage(r);
        // Returns a new default kick message without reading from the stream.
        Reader<RENDABEX.i4MEETING.Network.Messages.KickMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_KickMessage(r);
        Reader<RENDABEX.i4MEETING.Network.Messages.MeetingServerNetworkMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_MeetingServerNetworkMessage(r);
        // Last registration; after this every type listed has both a reader and a writer slot
        // except where the writer list differs.
        Reader<RENDABEX.i4MEETING.Network.Messages.TeleportMessage>.read = (r) => _Read_RENDABEX_i4MEETING_Network_Messages_TeleportMessage(r);
    }
}

}
