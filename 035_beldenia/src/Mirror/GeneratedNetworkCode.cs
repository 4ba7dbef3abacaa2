/*
 * Turns each network message, plus a few enums and small structs, into bytes and back for Mirror,
 * with one writer and one matching reader per type. Each writer emits its fields in a fixed order
 * with fixed encodings, and its reader consumes them in that same order. Together the two methods
 * of a pair define the wire format, with no field names or tags in the bytes. InitReadWriters
 * fills Mirror's generic Writer<T>.write and Reader<T>.read slots with Mirror's built-in extension
 * methods and with the methods defined here, so generic write and read calls for these types reach
 * them. That registration is hooked to run before the first scene loads.
 */
using Mirror;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using static Mirror.NetworkReaderExtensions;
using System;

using System.Runtime.CompilerServices;
using UnityEngine;
using Mirror;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using static Mirror.NetworkReaderExtensions;

namespace Mirror
{
    /// <summary>
    /// Holds no fields of its own; the only shared state it touches is the static
    /// Writer&lt;T&gt;.write and Reader&lt;T&gt;.read slots assigned in InitReadWriters.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public static class GeneratedNetworkCode
    {
        /// <summary>
        /// ReadyMessage carries no fields, so nothing is taken from the reader and the default
        /// value is returned; the reader's position is unchanged for whatever follows.
        /// </summary>
        public static ReadyMessage _Read_Mirror_ReadyMessage(NetworkReader reader)
        {
            return default(ReadyMessage);
        }

        /// <summary>
        /// Writes nothing, because the body is empty; this must stay in step with the reader above,
        /// which returns default without reading a byte.
        /// </summary>
        public static void _Write_Mirror_ReadyMessage(NetworkWriter writer, ReadyMessage value)
        {
        }

        /// <summary>
        /// Same empty-body pattern as ReadyMessage: no bytes consumed, default value returned.
        /// </summary>
        public static NotReadyMessage _Read_Mirror_NotReadyMessage(NetworkReader reader)
        {
            return default(NotReadyMessage);
        }

        /// <summary>
        /// Empty body; pairs with the reader above, which reads nothing back.
        /// </summary>
        public static void _Write_Mirror_NotReadyMessage(NetworkWriter writer, NotReadyMessage value)
        {
        }

        /// <summary>
        /// No fields are read here, so any data AddPlayerMessage might carry does not travel
        /// through this pair; the result is always the default value.
        /// </summary>
        public static AddPlayerMessage _Read_Mirror_AddPlayerMessage(NetworkReader reader)
        {
            return default(AddPlayerMessage);
        }

        /// <summary>
        /// Writes zero bytes, matching the reader above.
        /// </summary>
        public static void _Write_Mirror_AddPlayerMessage(NetworkWriter writer, AddPlayerMessage value)
        {
        }

        /// <summary>
        /// Reads the scene name, then the operation, then the customHandling flag. C# evaluates
        /// object-initializer assignments in textual order, and that is what keeps this sequence
        /// matched to _Write_Mirror_SceneMessage.
        /// </summary>
        public static SceneMessage _Read_Mirror_SceneMessage(NetworkReader reader)
        {
            return new SceneMessage {
            sceneName = reader.ReadString(),
            sceneOperation = _Read_Mirror_SceneOperation(reader),
            customHandling = reader.ReadBool()
            };
        }

        /// <summary>
        /// The operation travels as a single byte, and the cast accepts any of the 256 values
        /// without checking that it names a defined member; for example, byte 200 comes back as
        /// (SceneOperation)200.
        /// </summary>
        public static SceneOperation _Read_Mirror_SceneOperation(NetworkReader reader)
        {
            return (SceneOperation)reader.ReadByte();
        }

        /// <summary>
        /// The field order here is the format: string, one byte, bool. Swapping two writes without
        /// swapping the matching reads would make the reader take part of the string as the
        /// operation, and every field after it would be misread too.
        /// </summary>
        public static void _Write_Mirror_SceneMessage(NetworkWriter writer, SceneMessage value)
        {
            writer.WriteString(value.sceneName);
            _Write_Mirror_SceneOperation(writer, value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }

        /// <summary>
        /// One byte per operation, read back by the single ReadByte in _Read_Mirror_SceneOperation;
        /// widening this write would need the same change there.
        /// </summary>
        public static void _Write_Mirror_SceneOperation(NetworkWriter writer, SceneOperation value)
        {
            writer.WriteByte((byte)value);
        }

        /// <summary>
        /// Reads the header in a fixed order (network id, component index, function hash) and then
        /// the argument bytes with their size prefix. RpcMessage uses the same layout but has its
        /// own pair, so changing one does not change the other.
        /// </summary>
        public static CommandMessage _Read_Mirror_CommandMessage(NetworkReader reader)
        {
            return new CommandMessage {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// componentIndex goes out as one byte, so only indexes 0 to 255 fit; functionHash is a
        /// ushort, so hashes range over 0 to 65535. The size-prefixed payload must come last to
        /// match the reader.
        /// </summary>
        public static void _Write_Mirror_CommandMessage(NetworkWriter writer, CommandMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        /// <summary>
        /// Same field order as the command reader, with each field read at the same width the
        /// writer below uses.
        /// </summary>
        public static RpcMessage _Read_Mirror_RpcMessage(NetworkReader reader)
        {
            return new RpcMessage {
            netId = reader.ReadUInt(),
            componentIndex = reader.ReadByte(),
            functionHash = reader.ReadUShort(),
            payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// Keep this order and these widths identical to _Read_Mirror_RpcMessage; a mismatch shifts
        /// every later read from the same buffer.
        /// </summary>
        public static void _Write_Mirror_RpcMessage(NetworkWriter writer, RpcMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        /// <summary>
        /// Reads eight fixed-type fields and then the variable-length payload with its size prefix.
        /// The initializer order must match _Write_Mirror_SpawnMessage exactly, because
        /// isLocalPlayer and isOwner are both bools and a swap would give no error, only exchanged
        /// flags.
        /// </summary>
        public static SpawnMessage _Read_Mirror_SpawnMessage(NetworkReader reader)
        {
            return new SpawnMessage {
            netId = reader.ReadUInt(),
            isLocalPlayer = reader.ReadBool(),
            isOwner = reader.ReadBool(),
            sceneId = reader.ReadULong(),
            assetId = reader.ReadGuid(),
            position = reader.ReadVector3(),
            rotation = reader.ReadQuaternion(),
            scale = reader.ReadVector3(),
            payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// sceneId and assetId are both always written, whatever their values; scale is sent as a
        /// full Vector3 after the rotation, and the payload closes the message.
        /// </summary>
        public static void _Write_Mirror_SpawnMessage(NetworkWriter writer, SpawnMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            writer.WriteULong(value.sceneId);
            writer.WriteGuid(value.assetId);
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        /// <summary>
        /// isOwner is read before isLocalPlayer here, which is the reverse of the order in
        /// SpawnMessage. Each pair keeps its own order, so copying field lists from one message to
        /// the other would silently swap the two flags.
        /// </summary>
        public static ChangeOwnerMessage _Read_Mirror_ChangeOwnerMessage(NetworkReader reader)
        {
            return new ChangeOwnerMessage {
            netId = reader.ReadUInt(),
            isOwner = reader.ReadBool(),
            isLocalPlayer = reader.ReadBool()
            };
        }

        /// <summary>
        /// Writes the two flags in the same owner-then-local order the reader above expects.
        /// </summary>
        public static void _Write_Mirror_ChangeOwnerMessage(NetworkWriter writer, ChangeOwnerMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isOwner);
            writer.WriteBool(value.isLocalPlayer);
        }

        /// <summary>
        /// Empty body: no bytes read, default value returned.
        /// </summary>
        public static ObjectSpawnStartedMessage _Read_Mirror_ObjectSpawnStartedMessage(NetworkReader reader)
        {
            return default(ObjectSpawnStartedMessage);
        }

        /// <summary>
        /// Writes zero bytes, matching the reader above.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnStartedMessage(NetworkWriter writer, ObjectSpawnStartedMessage value)
        {
        }

        /// <summary>
        /// Empty body, like the spawn-started marker; only the message kind tells the two apart.
        /// </summary>
        public static ObjectSpawnFinishedMessage _Read_Mirror_ObjectSpawnFinishedMessage(NetworkReader reader)
        {
            return default(ObjectSpawnFinishedMessage);
        }

        /// <summary>
        /// Writes zero bytes, matching the reader above.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnFinishedMessage(NetworkWriter writer, ObjectSpawnFinishedMessage value)
        {
        }

        /// <summary>
        /// The body is only the network id.
        /// </summary>
        public static ObjectDestroyMessage _Read_Mirror_ObjectDestroyMessage(NetworkReader reader)
        {
            return new ObjectDestroyMessage {
            netId = reader.ReadUInt()
            };
        }

        /// <summary>
        /// One uint and nothing else; the reader above takes exactly that.
        /// </summary>
        public static void _Write_Mirror_ObjectDestroyMessage(NetworkWriter writer, ObjectDestroyMessage value)
        {
            writer.WriteUInt(value.netId);
        }

        /// <summary>
        /// The body is byte-for-byte the same as ObjectDestroyMessage's, so the content alone
        /// cannot say which of the two was sent.
        /// </summary>
        public static ObjectHideMessage _Read_Mirror_ObjectHideMessage(NetworkReader reader)
        {
            return new ObjectHideMessage {
            netId = reader.ReadUInt()
            };
        }

        /// <summary>
        /// Same single-uint layout as the destroy writer.
        /// </summary>
        public static void _Write_Mirror_ObjectHideMessage(NetworkWriter writer, ObjectHideMessage value)
        {
            writer.WriteUInt(value.netId);
        }

        /// <summary>
        /// Reads the network id and then the size-prefixed state bytes; the prefix tells the reader
        /// where the payload ends.
        /// </summary>
        public static EntityStateMessage _Read_Mirror_EntityStateMessage(NetworkReader reader)
        {
            return new EntityStateMessage {
            netId = reader.ReadUInt(),
            payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// The id must come before the payload to match the reader above.
        /// </summary>
        public static void _Write_Mirror_EntityStateMessage(NetworkWriter writer, EntityStateMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        /// <summary>
        /// A ping carries only the client's time as a double.
        /// </summary>
        public static NetworkPingMessage _Read_Mirror_NetworkPingMessage(NetworkReader reader)
        {
            return new NetworkPingMessage {
            clientTime = reader.ReadDouble()
            };
        }

        /// <summary>
        /// One double, read back by the single ReadDouble above.
        /// </summary>
        public static void _Write_Mirror_NetworkPingMessage(NetworkWriter writer, NetworkPingMessage value)
        {
            writer.WriteDouble(value.clientTime);
        }

        /// <summary>
        /// Both fields are doubles, so if the read order and the write order disagreed, clientTime
        /// and serverTime would be exchanged with no error raised.
        /// </summary>
        public static NetworkPongMessage _Read_Mirror_NetworkPongMessage(NetworkReader reader)
        {
            return new NetworkPongMessage {
            clientTime = reader.ReadDouble(),
            serverTime = reader.ReadDouble()
            };
        }

        /// <summary>
        /// clientTime is written first and serverTime second, in step with the reader above.
        /// </summary>
        public static void _Write_Mirror_NetworkPongMessage(NetworkWriter writer, NetworkPongMessage value)
        {
            writer.WriteDouble(value.clientTime);
            writer.WriteDouble(value.serverTime);
        }
        /// <summary>
        /// Reads the chat type first, as an int, and then two strings. Because message and from are
        /// both strings, swapping their order on only one side would silently exchange sender and
        /// text.
        /// </summary>
        public static RENDABEXChatMessage _Read_RENDABEXChatMessage(NetworkReader reader)
        {
            return new RENDABEXChatMessage{
            messageType = _Read_chatMessageType(reader),
            message = reader.ReadString(),
            from = reader.ReadString()
            };
        }
        /// <summary>
        /// The int is cast without validation, so a value of 7 becomes (chatMessageType)7 even if
        /// no member has that value.
        /// </summary>
        public static chatMessageType _Read_chatMessageType(NetworkReader reader)
        {
            return (chatMessageType)reader.ReadInt();
        }

        /// <summary>
        /// Type, text, sender: the same three-step order the reader uses.
        /// </summary>
        public static void _Write_RENDABEXChatMessage(NetworkWriter writer, RENDABEXChatMessage value)
        {
            _Write_chatMessageType(writer, value.messageType);
            writer.WriteString(value.message);

            writer.WriteString(value.from);
        }

        /// <summary>
        /// Sends the enum's underlying value as a full int, the width _Read_chatMessageType
        /// expects.
        /// </summary>
        public static void _Write_chatMessageType(NetworkWriter writer, chatMessageType value)
        {
            writer.WriteInt((int)value);
        }

        /// <summary>
        /// voiceMode is read as a plain int rather than through _Read_VoiceMode or _Read_voiceEnum;
        /// since those also read one int, the bytes would be the same either way.
        /// </summary>
        public static RENDABEXVoiceMessage _Read_RENDABEXVoiceMessage(NetworkReader reader)
        {
            return new RENDABEXVoiceMessage{
            voiceMode = reader.ReadInt(),
            isTalking = reader.ReadBool()
            };
        }
        /// <summary>
        /// Writes the int and then the bool, matching the reader above.
        /// </summary>
        public static void _Write_RENDABEXVoiceMessage(NetworkWriter writer, RENDABEXVoiceMessage value)
        {

            writer.WriteInt(value.voiceMode);

            writer.WriteBool(value.isTalking);
        }

        /// <summary>
        /// Reads three strings, then three bools, then the network identity last. The strings and
        /// the bools each share a type, so any reordering within those groups on one side only
        /// would shift values between fields without error.
        /// </summary>
        public static RENDABEXClientConnectMessage _Read_RENDABEXClientConnectMessage(NetworkReader reader)
        {
            return new RENDABEXClientConnectMessage{
            Hostname = reader.ReadString(),
            playername = reader.ReadString(),
            UserRole = reader.ReadString(),

            canTalk = reader.ReadBool(),
            isTalking = reader.ReadBool(),
            newConnected = reader.ReadBool(),
            playerNetworkID=reader.ReadNetworkIdentity()
            };
        }

        /// <summary>
        /// Keep this sequence (Hostname, playername, UserRole, canTalk, isTalking, newConnected,
        /// identity) identical to the reader above.
        /// </summary>
        public static void _Write_RENDABEXClientConnectMessage(NetworkWriter writer, RENDABEXClientConnectMessage value)
        {
            writer.WriteString(value.Hostname);

            writer.WriteString(value.playername);

            writer.WriteString(value.UserRole);

            writer.WriteBool(value.canTalk);
            writer.WriteBool(value.isTalking);
            writer.WriteBool(value.newConnected);

            writer.WriteNetworkIdentity(value.playerNetworkID);
        }

        /// <summary>
        /// The connection id is read as a uint first, then the username string.
        /// </summary>
        public static RENDABEXClientNameMessage _Read_RENDABEXClientNameMessage(NetworkReader reader)
        {
            return new RENDABEXClientNameMessage{
            connectionId = reader.ReadUInt(),
            username = reader.ReadString()
            };
        }

        /// <summary>
        /// Writes the uint before the string, matching the reader above.
        /// </summary>
        public static void _Write_RENDABEXClientNameMessage(NetworkWriter writer, RENDABEXClientNameMessage value)
        {
            writer.WriteUInt(value.connectionId);

            writer.WriteString(value.username);
        }

        /// <summary>
        /// The connection id comes first and the version text second, the same leading layout as
        /// RENDABEXClientNameMessage. The two are told apart by message type, not by content.
        /// </summary>
        public static RENDABEXMirrorServerVersionMessage _Read_RENDABEXMirrorServerVersionMessage(NetworkReader reader)
        {
            return new RENDABEXMirrorServerVersionMessage{
            connectionId = reader.ReadUInt(),
            MirrorServerVersion = reader.ReadString()
            };
        }

        /// <summary>
        /// Same uint-then-string order as the name writer, in line with the reader above.
        /// </summary>
        public static void _Write_RENDABEXMirrorServerVersionMessage(NetworkWriter writer, RENDABEXMirrorServerVersionMessage value)
        {
            writer.WriteUInt(value.connectionId);

            writer.WriteString(value.MirrorServerVersion);
        }

        /// <summary>
        /// The whole body is one int.
        /// </summary>
        public static RENDABEXMarkerParentMessage _Read_RENDABEXMarkerParentMessage(NetworkReader reader)
        {
            return new RENDABEXMarkerParentMessage{
            whichway = reader.ReadInt()
            };
        }

        /// <summary>
        /// Writes one int, the only field the reader above expects.
        /// </summary>
        public static void _Write_RENDABEXMarkerParentMessage(NetworkWriter writer, RENDABEXMarkerParentMessage value)
        {
            writer.WriteInt(value.whichway);
        }

        /// <summary>
        /// Reads a bool and then two Vector3 values. posi and richtung share a type, so keeping
        /// their order the same on both sides is the only thing that keeps them apart.
        /// </summary>
        public static RENDABEXCreateMarkerMessage _Read_RENDABEXCreateMarkerMessage(NetworkReader reader)
        {
            return new RENDABEXCreateMarkerMessage{
            state = reader.ReadBool(),
            posi = reader.ReadVector3(),
            richtung = reader.ReadVector3()
            };
        }

        /// <summary>
        /// The bool goes first, then posi, then richtung, in step with the reader above.
        /// </summary>
        public static void _Write_RENDABEXCreateMarkerMessage(NetworkWriter writer, RENDABEXCreateMarkerMessage value)
        {
            writer.WriteBool(value.state);

            writer.WriteVector3(value.posi);

            writer.WriteVector3(value.richtung);
        }

        /// <summary>
        /// The marker goes through Mirror's GameObject reader, so what travels is the reference
        /// form Mirror uses for GameObjects, not the object's own field data.
        /// </summary>
        public static RENDABEXUpdateMarker _Read_RENDABEXUpdateMarker(NetworkReader reader)
        {
            return new RENDABEXUpdateMarker{
            markerObject = reader.ReadGameObject()
            };
        }

        /// <summary>
        /// Uses the matching GameObject writer so the reader above can turn the bytes back into a
        /// reference.
        /// </summary>
        public static void _Write_RENDABEXUpdateMarker(NetworkWriter writer, RENDABEXUpdateMarker value)
        {
            writer.WriteGameObject(value.markerObject);
        }

        /// <summary>
        /// Reads a string and then two adjacent bools; swapping markOrnot and firstTime on only one
        /// side would exchange them silently.
        /// </summary>
        public static RENDABEXUpdateMarketList _Read_RENDABEXUpdateMarketList(NetworkReader reader)
        {
            return new RENDABEXUpdateMarketList{
            single = reader.ReadString(),
            markOrnot = reader.ReadBool(),
            firstTime = reader.ReadBool()
            };
        }

        /// <summary>
        /// Writes the string and then the two bools in the reader's order.
        /// </summary>
        public static void _Write_RENDABEXUpdateMarketList(NetworkWriter writer, RENDABEXUpdateMarketList value)
        {
            writer.WriteString(value.single);

            writer.WriteBool(value.markOrnot);
            writer.WriteBool(value.firstTime);
        }

        /// <summary>
        /// The whole body is one string.
        /// </summary>
        public static RENDABEXStringMessage _Read_RENDABEXStringMessage(NetworkReader reader)
        {
            return new RENDABEXStringMessage{
            Message = reader.ReadString()
            };
        }

        /// <summary>
        /// Writes the single string the reader above expects.
        /// </summary>
        public static void _Write_RENDABEXStringMessage(NetworkWriter writer, RENDABEXStringMessage value)
        {
            writer.WriteString(value.Message);
        }

        /// <summary>
        /// Reads two strings, fensterTyp first and bodyText second, with no separator other than
        /// their own encoding.
        /// </summary>
        public static RENDABEXMessageBoxReceive _Read_RENDABEXMessageBoxReceive(NetworkReader reader)
        {
            return new RENDABEXMessageBoxReceive{
            fensterTyp = reader.ReadString(),
            bodyText = reader.ReadString()
            };
        }

        /// <summary>
        /// The order must match the reader above, or the two texts come back swapped.
        /// </summary>
        public static void _Write_RENDABEXMessageBoxReceive(NetworkWriter writer, RENDABEXMessageBoxReceive value)
        {
            writer.WriteString(value.fensterTyp);

            writer.WriteString(value.bodyText);
        }

        /// <summary>
        /// Reads the location, then a Quaternion rotation, with the id last.
        /// </summary>
        public static TeleportMessage _Read_TeleportMessage(NetworkReader reader)
        {
            return new TeleportMessage{
            location = reader.ReadVector3(),
            rotation = reader.ReadQuaternion(),
            id = reader.ReadUInt()
            };
        }

        /// <summary>
        /// The id is written after the transform data, matching the reader above.
        /// </summary>
        public static void _Write_TeleportMessage(NetworkWriter writer, TeleportMessage value)
        {
            writer.WriteVector3(value.location);

            writer.WriteQuaternion(value.rotation);

            writer.WriteUInt(value.id);
        }

        /// <summary>
        /// Rotation here is read as a Vector3, not a Quaternion as in TeleportMessage, so the two
        /// messages encode rotation differently and cannot share a reader.
        /// </summary>
        public static RENDABEXSpawnTransform _Read_RENDABEXSpawnTransform(NetworkReader reader)
        {
            return new RENDABEXSpawnTransform{
            Name = reader.ReadString(),
            Position = reader.ReadVector3(),
            Rotation = reader.ReadVector3()
            };
        }

        /// <summary>
        /// Writes the name, the position and the rotation as a Vector3, in step with the reader
        /// above.
        /// </summary>
        public static void _Write_RENDABEXSpawnTransform(NetworkWriter writer, RENDABEXSpawnTransform value)
        {
            writer.WriteString(value.Name);

            writer.WriteVector3(value.Position);

            writer.WriteVector3(value.Rotation);
        }


        /// <summary>
        /// Sends the enum's underlying value as an int.
        /// </summary>
        public static void _Write_voiceEnum(NetworkWriter writer, voiceEnum value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// The cast does not check membership, so an int with no matching member still produces a
        /// voiceEnum value.
        /// </summary>
        public static voiceEnum _Read_voiceEnum(NetworkReader reader)
        {
            return (voiceEnum)reader.ReadInt();
        }

        /// <summary>
        /// The hit point travels as three separate floats rather than as a Vector3. For example, a
        /// hit at (1.5, 0, -2) is read as hitX 1.5, hitY 0 and hitZ -2, after the name and the
        /// showInfo flag.
        /// </summary>
        public static hightlightedObj _Read_hightlightedObj(NetworkReader reader)
        {
            return new hightlightedObj{
            Name = reader.ReadString(),
            showInfo = reader.ReadBool(),
            hitX = reader.ReadFloat(),
            hitY = reader.ReadFloat(),
            hitZ = reader.ReadFloat()
            };
        }

        /// <summary>
        /// Writes the name, the flag, then X, Y and Z in that order; the reader above assigns each
        /// float purely by position.
        /// </summary>
        public static void _Write_hightlightedObj(NetworkWriter writer, hightlightedObj value)
        {
            writer.WriteString(value.Name);

            writer.WriteBool(value.showInfo);

            writer.WriteFloat(value.hitX);

            writer.WriteFloat(value.hitY);

            writer.WriteFloat(value.hitZ);
        }
        /// <summary>
        /// Same int encoding as voiceEnum and chatMessageType.
        /// </summary>
        public static void _Write_VoiceMode(NetworkWriter writer, VoiceMode value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// Unvalidated cast from int, like the other enum readers here.
        /// </summary>
        public static VoiceMode _Read_VoiceMode(NetworkReader reader)
        {
            return (VoiceMode)reader.ReadInt();
        }

        /// <summary>
        /// Hooked by Unity's RuntimeInitializeOnLoadMethod with BeforeSceneLoad, so these slots are
        /// set before the first scene loads. Every line is a plain assignment, so running this
        /// again just stores the same delegates, and a later assignment to the same slot would
        /// replace the one made here.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
            public static void InitReadWriters()
            {
                // Built-in primitives, their nullable forms and Unity value types map to Mirror's
                // own extension methods. T and T? are distinct generic arguments, so each needs
                // its own slot.
                Writer<byte>.write = NetworkWriterExtensions.WriteByte;
                Writer<byte?>.write = NetworkWriterExtensions.WriteByteNullable;
                Writer<sbyte>.write = NetworkWriterExtensions.WriteSByte;
                Writer<sbyte?>.write = NetworkWriterExtensions.WriteSByteNullable;
                Writer<char>.write = NetworkWriterExtensions.WriteChar;
                Writer<char?>.write = NetworkWriterExtensions.WriteCharNullable;
                Writer<bool>.write = NetworkWriterExtensions.WriteBool;
                Writer<bool?>.write = NetworkWriterExtensions.WriteBoolNullable;
                Writer<short>.write = NetworkWriterExtensions.WriteShort;
                Writer<short?>.write = NetworkWriterExtensions.WriteShortNullable;
                Writer<ushort>.write = NetworkWriterExtensions.WriteUShort;
                Writer<ushort?>.write = NetworkWriterExtensions.WriteUShortNullable;
                Writer<int>.write = NetworkWriterExtensions.WriteInt;
                Writer<int?>.write = NetworkWriterExtensions.WriteIntNullable;
                Writer<uint>.write = NetworkWriterExtensions.WriteUInt;
                Writer<uint?>.write = NetworkWriterExtensions.WriteUIntNullable;
                Writer<long>.write = NetworkWriterExtensions.WriteLong;
                Writer<long?>.write = NetworkWriterExtensions.WriteLongNullable;
                Writer<ulong>.write = NetworkWriterExtensions.WriteULong;
                Writer<ulong?>.write = NetworkWriterExtensions.WriteULongNullable;
                Writer<float>.write = NetworkWriterExtensions.WriteFloat;
                Writer<float?>.write = NetworkWriterExtensions.WriteFloatNullable;
                Writer<double>.write = NetworkWriterExtensions.WriteDouble;
                Writer<double?>.write = NetworkWriterExtensions.WriteDoubleNullable;
                Writer<decimal>.write = NetworkWriterExtensions.WriteDecimal;
                Writer<decimal?>.write = NetworkWriterExtensions.WriteDecimalNullable;
                Writer<string>.write = NetworkWriterExtensions.WriteString;
                Writer<ArraySegment<byte>>.write = NetworkWriterExtensions.WriteBytesAndSizeSegment;
                Writer<byte[]>.write = NetworkWriterExtensions.WriteBytesAndSize;
                Writer<UnityEngine.Vector2>.write = NetworkWriterExtensions.WriteVector2;
                Writer<UnityEngine.Vector2?>.write = NetworkWriterExtensions.WriteVector2Nullable;
                Writer<UnityEngine.Vector3>.write = NetworkWriterExtensions.WriteVector3;
                Writer<UnityEngine.Vector3?>.write = NetworkWriterExtensions.WriteVector3Nullable;
                Writer<UnityEngine.Vector4>.write = NetworkWriterExtensions.WriteVector4;
                Writer<UnityEngine.Vector4?>.write = NetworkWriterExtensions.WriteVector4Nullable;
                Writer<UnityEngine.Vector2Int>.write = NetworkWriterExtensions.WriteVector2Int;
                Writer<UnityEngine.Vector2Int?>.write = NetworkWriterExtensions.WriteVector2IntNullable;
                Writer<UnityEngine.Vector3Int>.write = NetworkWriterExtensions.WriteVector3Int;
                Writer<UnityEngine.Vector3Int?>.write = NetworkWriterExtensions.WriteVector3IntNullable;
                Writer<UnityEngine.Color>.write = NetworkWriterExtensions.WriteColor;
                Writer<UnityEngine.Color?>.write = NetworkWriterExtensions.WriteColorNullable;
                Writer<UnityEngine.Color32>.write = NetworkWriterExtensions.WriteColor32;
                Writer<UnityEngine.Color32?>.write = NetworkWriterExtensions.WriteColor32Nullable;
                Writer<UnityEngine.Quaternion>.write = NetworkWriterExtensions.WriteQuaternion;
                Writer<UnityEngine.Quaternion?>.write = NetworkWriterExtensions.WriteQuaternionNullable;
                Writer<UnityEngine.Rect>.write = NetworkWriterExtensions.WriteRect;
                Writer<UnityEngine.Rect?>.write = NetworkWriterExtensions.WriteRectNullable;
                Writer<UnityEngine.Plane>.write = NetworkWriterExtensions.WritePlane;
                Writer<UnityEngine.Plane?>.write = NetworkWriterExtensions.WritePlaneNullable;
                Writer<UnityEngine.Ray>.write = NetworkWriterExtensions.WriteRay;
                Writer<UnityEngine.Ray?>.write = NetworkWriterExtensions.WriteRayNullable;
                Writer<UnityEngine.Matrix4x4>.write = NetworkWriterExtensions.WriteMatrix4x4;
                Writer<UnityEngine.Matrix4x4?>.write = NetworkWriterExtensions.WriteMatrix4x4Nullable;
                Writer<System.Guid>.write = NetworkWriterExtensions.WriteGuid;
                Writer<System.Guid?>.write = NetworkWriterExtensions.WriteGuidNullable;
                // Object-reference types such as NetworkIdentity and GameObject get their slots
                // here too, which is what lets message fields of those types go through the
                // generic calls.
                Writer<NetworkIdentity>.write = NetworkWriterExtensions.WriteNetworkIdentity;
                Writer<NetworkBehaviour>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
                Writer<UnityEngine.Transform>.write = NetworkWriterExtensions.WriteTransform;
                Writer<UnityEngine.GameObject>.write = NetworkWriterExtensions.WriteGameObject;
                Writer<Uri>.write = NetworkWriterExtensions.WriteUri;
                Writer<UnityEngine.Texture2D>.write = NetworkWriterExtensions.WriteTexture2D;
                Writer<UnityEngine.Sprite>.write = NetworkWriterExtensions.WriteSprite;
                // Writers defined in this class. Each of its _Write_ methods is assigned to the
                // slot for its own type, so a generic write of that type reaches the method above.
                Writer<Mirror.ReadyMessage>.write = GeneratedNetworkCode._Write_Mirror_ReadyMessage;
                Writer<Mirror.NotReadyMessage>.write = GeneratedNetworkCode._Write_Mirror_NotReadyMessage;
                Writer<Mirror.AddPlayerMessage>.write = GeneratedNetworkCode._Write_Mirror_AddPlayerMessage;
                Writer<Mirror.SceneMessage>.write = GeneratedNetworkCode._Write_Mirror_SceneMessage;
                Writer<Mirror.SceneOperation>.write = GeneratedNetworkCode._Write_Mirror_SceneOperation;
                Writer<Mirror.CommandMessage>.write = GeneratedNetworkCode._Write_Mirror_CommandMessage;
                Writer<Mirror.RpcMessage>.write = GeneratedNetworkCode._Write_Mirror_RpcMessage;
                Writer<Mirror.SpawnMessage>.write = GeneratedNetworkCode._Write_Mirror_SpawnMessage;
                Writer<Mirror.ChangeOwnerMessage>.write = GeneratedNetworkCode._Write_Mirror_ChangeOwnerMessage;
                Writer<Mirror.ObjectSpawnStartedMessage>.write = GeneratedNetworkCode._Write_Mirror_ObjectSpawnStartedMessage;
                Writer<Mirror.ObjectSpawnFinishedMessage>.write = GeneratedNetworkCode._Write_Mirror_ObjectSpawnFinishedMessage;
                Writer<Mirror.ObjectDestroyMessage>.write = GeneratedNetworkCode._Write_Mirror_ObjectDestroyMessage;
                Writer<Mirror.ObjectHideMessage>.write = GeneratedNetworkCode._Write_Mirror_ObjectHideMessage;
                Writer<Mirror.EntityStateMessage>.write = GeneratedNetworkCode._Write_Mirror_EntityStateMessage;
                Writer<Mirror.NetworkPingMessage>.write = GeneratedNetworkCode._Write_Mirror_NetworkPingMessage;
                Writer<Mirror.NetworkPongMessage>.write = GeneratedNetworkCode._Write_Mirror_NetworkPongMessage;
                // Assignments for the chat, voice, connection and marker messages follow the same
                // slot-per-type rule as Mirror's own messages above.
                Writer<RENDABEXChatMessage>.write = GeneratedNetworkCode._Write_RENDABEXChatMessage;
                Writer<chatMessageType>.write = GeneratedNetworkCode._Write_chatMessageType;
                Writer<RENDABEXVoiceMessage>.write = GeneratedNetworkCode._Write_RENDABEXVoiceMessage;
                Writer<RENDABEXClientConnectMessage>.write = GeneratedNetworkCode._Write_RENDABEXClientConnectMessage;
                Writer<RENDABEXClientNameMessage>.write = GeneratedNetworkCode._Write_RENDABEXClientNameMessage;
                Writer<RENDABEXMirrorServerVersionMessage>.write = GeneratedNetworkCode._Write_RENDABEXMirrorServerVersionMessage;
                Writer<RENDABEXMarkerParentMessage>.write = GeneratedNetworkCode._Write_RENDABEXMarkerParentMessage;
                Writer<RENDABEXCreateMarkerMessage>.write = GeneratedNetworkCode._Write_RENDABEXCreateMarkerMessage;
                Writer<RENDABEXUpdateMarker>.write = GeneratedNetworkCode._Write_RENDABEXUpdateMarker;
                Writer<RENDABEXUpdateMarketList>.write = GeneratedNetworkCode._Write_RENDABEXUpdateMarketList;
                Writer<RENDABEXStringMessage>.write = GeneratedNetworkCode._Write_RENDABEXStringMessage;
                Writer<RENDABEXMessageBoxReceive>.write = GeneratedNetworkCode._Write_RENDABEXMessageBoxReceive;
                Writer<TeleportMessage>.write = GeneratedNetworkCode._Write_TeleportMessage;
                Writer<RENDABEXSpawnTransform>.write = GeneratedNetworkCode._Write_RENDABEXSpawnTransform;

                // These three come after the message writers, but the position has no effect,
                // since each assignment targets a separate Writer<T> slot.
                Writer<voiceEnum>.write = GeneratedNetworkCode._Write_voiceEnum;
                Writer<hightlightedObj>.write = GeneratedNetworkCode._Write_hightlightedObj;
                Writer<VoiceMode>.write = GeneratedNetworkCode._Write_VoiceMode;


                // Reader slots mirror the writer slots. For each type, the registered reader must
                // consume exactly what the registered writer produced, or every later read from
                // the same buffer starts at the wrong position.
                Reader<byte>.read = NetworkReaderExtensions.ReadByte;
                Reader<byte?>.read = NetworkReaderExtensions.ReadByteNullable;
                Reader<sbyte>.read = NetworkReaderExtensions.ReadSByte;
                Reader<sbyte?>.read = NetworkReaderExtensions.ReadSByteNullable;
                Reader<char>.read = NetworkReaderExtensions.ReadChar;
                Reader<char?>.read = NetworkReaderExtensions.ReadCharNullable;
                Reader<bool>.read = NetworkReaderExtensions.ReadBool;
                Reader<bool?>.read = NetworkReaderExtensions.ReadBoolNullable;
                Reader<short>.read = NetworkReaderExtensions.ReadShort;
                Reader<short?>.read = NetworkReaderExtensions.ReadShortNullable;
                Reader<ushort>.read = NetworkReaderExtensions.ReadUShort;
                Reader<ushort?>.read = NetworkReaderExtensions.ReadUShortNullable;
                Reader<int>.read = NetworkReaderExtensions.ReadInt;
                Reader<int?>.read = NetworkReaderExtensions.ReadIntNullable;
                Reader<uint>.read = NetworkReaderExtensions.ReadUInt;
                Reader<uint?>.read = NetworkReaderExtensions.ReadUIntNullable;
                Reader<long>.read = NetworkReaderExtensions.ReadLong;
                Reader<long?>.read = NetworkReaderExtensions.ReadLongNullable;
                Reader<ulong>.read = NetworkReaderExtensions.ReadULong;
                Reader<ulong?>.read = NetworkReaderExtensions.ReadULongNullable;
                Reader<float>.read = NetworkReaderExtensions.ReadFloat;
                Reader<float?>.read = NetworkReaderExtensions.ReadFloatNullable;
                Reader<double>.read = NetworkReaderExtensions.ReadDouble;
                Reader<double?>.read = NetworkReaderExtensions.ReadDoubleNullable;
                Reader<decimal>.read = NetworkReaderExtensions.ReadDecimal;
                Reader<decimal?>.read = NetworkReaderExtensions.ReadDecimalNullable;
                Reader<string>.read = NetworkReaderExtensions.ReadString;
                Reader<byte[]>.read = NetworkReaderExtensions.ReadBytesAndSize;
                // The byte[] and ArraySegment<byte> readers are separate slots, just as on the
                // writer side; each one must pair with the writer of the same type.
                Reader<ArraySegment<byte>>.read = NetworkReaderExtensions.ReadBytesAndSizeSegment;
                Reader<UnityEngine.Vector2>.read = NetworkReaderExtensions.ReadVector2;
                Reader<UnityEngine.Vector2?>.read = NetworkReaderExtensions.ReadVector2Nullable;
                Reader<UnityEngine.Vector3>.read = NetworkReaderExtensions.ReadVector3;
                Reader<UnityEngine.Vector3?>.read = NetworkReaderExtensions.ReadVector3Nullable;
                Reader<UnityEngine.Vector4>.read = NetworkReaderExtensions.ReadVector4;
                Reader<UnityEngine.Vector4?>.read = NetworkReaderExtensions.ReadVector4Nullable;
                Reader<UnityEngine.Vector2Int>.read = NetworkReaderExtensions.ReadVector2Int;
                Reader<UnityEngine.Vector2Int?>.read = NetworkReaderExtensions.ReadVector2IntNullable;
                Reader<UnityEngine.Vector3Int>.read = NetworkReaderExtensions.ReadVector3Int;
                Reader<UnityEngine.Vector3Int?>.read = NetworkReaderExtensions.ReadVector3IntNullable;
                Reader<UnityEngine.Color>.read = NetworkReaderExtensions.ReadColor;
                Reader<UnityEngine.Color?>.read = NetworkReaderExtensions.ReadColorNullable;
                Reader<UnityEngine.Color32>.read = NetworkReaderExtensions.ReadColor32;
                Reader<UnityEngine.Color32?>.read = NetworkReaderExtensions.ReadColor32Nullable;
                Reader<UnityEngine.Quaternion>.read = NetworkReaderExtensions.ReadQuaternion;
                Reader<UnityEngine.Quaternion?>.read = NetworkReaderExtensions.ReadQuaternionNullable;
                Reader<UnityEngine.Rect>.read = NetworkReaderExtensions.ReadRect;
                Reader<UnityEngine.Rect?>.read = NetworkReaderExtensions.ReadRectNullable;
                Reader<UnityEngine.Plane>.read = NetworkReaderExtensions.ReadPlane;
                Reader<UnityEngine.Plane?>.read = NetworkReaderExtensions.ReadPlaneNullable;
                Reader<UnityEngine.Ray>.read = NetworkReaderExtensions.ReadRay;
                Reader<UnityEngine.Ray?>.read = NetworkReaderExtensions.ReadRayNullable;
                Reader<UnityEngine.Matrix4x4>.read = NetworkReaderExtensions.ReadMatrix4x4;
                Reader<UnityEngine.Matrix4x4?>.read = NetworkReaderExtensions.ReadMatrix4x4Nullable;
                Reader<System.Guid>.read = NetworkReaderExtensions.ReadGuid;
                Reader<System.Guid?>.read = NetworkReaderExtensions.ReadGuidNullable;
                Reader<NetworkIdentity>.read = NetworkReaderExtensions.ReadNetworkIdentity;
                Reader<NetworkBehaviour>.read = NetworkReaderExtensions.ReadNetworkBehaviour;
                Reader<NetworkBehaviour.NetworkBehaviourSyncVar>.read = NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
                Reader<UnityEngine.Transform>.read = NetworkReaderExtensions.ReadTransform;
                Reader<UnityEngine.GameObject>.read = NetworkReaderExtensions.ReadGameObject;
                Reader<Uri>.read = NetworkReaderExtensions.ReadUri;
                Reader<UnityEngine.Texture2D>.read = NetworkReaderExtensions.ReadTexture2D;
                Reader<UnityEngine.Sprite>.read = NetworkReaderExtensions.ReadSprite;
                // Readers defined in this class, one for each message and enum writer registered
                // above.
                Reader<Mirror.ReadyMessage>.read = GeneratedNetworkCode._Read_Mirror_ReadyMessage;
                Reader<Mirror.NotReadyMessage>.read = GeneratedNetworkCode._Read_Mirror_NotReadyMessage;
                Reader<Mirror.AddPlayerMessage>.read = GeneratedNetworkCode._Read_Mirror_AddPlayerMessage;
                Reader<Mirror.SceneMessage>.read = GeneratedNetworkCode._Read_Mirror_SceneMessage;
                Reader<Mirror.SceneOperation>.read = GeneratedNetworkCode._Read_Mirror_SceneOperation;
                Reader<Mirror.CommandMessage>.read = GeneratedNetworkCode._Read_Mirror_CommandMessage;
                Reader<Mirror.RpcMessage>.read = GeneratedNetworkCode._Read_Mirror_RpcMessage;
                Reader<Mirror.SpawnMessage>.read = GeneratedNetworkCode._Read_Mirror_SpawnMessage;
                Reader<Mirror.ChangeOwnerMessage>.read = GeneratedNetworkCode._Read_Mirror_ChangeOwnerMessage;
                Reader<Mirror.ObjectSpawnStartedMessage>.read = GeneratedNetworkCode._Read_Mirror_ObjectSpawnStartedMessage;
                Reader<Mirror.ObjectSpawnFinishedMessage>.read = GeneratedNetworkCode._Read_Mirror_ObjectSpawnFinishedMessage;
                Reader<Mirror.ObjectDestroyMessage>.read = GeneratedNetworkCode._Read_Mirror_ObjectDestroyMessage;
                Reader<Mirror.ObjectHideMessage>.read = GeneratedNetworkCode._Read_Mirror_ObjectHideMessage;
                Reader<Mirror.EntityStateMessage>.read = GeneratedNetworkCode._Read_Mirror_EntityStateMessage;
                Reader<Mirror.NetworkPingMessage>.read = GeneratedNetworkCode._Read_Mirror_NetworkPingMessage;
                Reader<Mirror.NetworkPongMessage>.read = GeneratedNetworkCode._Read_Mirror_NetworkPongMessage;
                // The reader slots for the chat through spawn-transform messages, each paired with
                // the writer registered for the same type.
                Reader<RENDABEXChatMessage>.read = GeneratedNetworkCode._Read_RENDABEXChatMessage;
                Reader<chatMessageType>.read = GeneratedNetworkCode._Read_chatMessageType;
                Reader<RENDABEXVoiceMessage>.read = GeneratedNetworkCode._Read_RENDABEXVoiceMessage;
                Reader<RENDABEXClientConnectMessage>.read = GeneratedNetworkCode._Read_RENDABEXClientConnectMessage;
                Reader<RENDABEXClientNameMessage>.read = GeneratedNetworkCode._Read_RENDABEXClientNameMessage;
                Reader<RENDABEXMirrorServerVersionMessage>.read = GeneratedNetworkCode._Read_RENDABEXMirrorServerVersionMessage;
                Reader<RENDABEXMarkerParentMessage>.read = GeneratedNetworkCode._Read_RENDABEXMarkerParentMessage;
                Reader<RENDABEXCreateMarkerMessage>.read = GeneratedNetworkCode._Read_RENDABEXCreateMarkerMessage;
                Reader<RENDABEXUpdateMarker>.read = GeneratedNetworkCode._Read_RENDABEXUpdateMarker;
                Reader<RENDABEXUpdateMarketList>.read = GeneratedNetworkCode._Read_RENDABEXUpdateMarketList;
                Reader<RENDABEXStringMessage>.read = GeneratedNetworkCode._Read_RENDABEXStringMessage;
                Reader<RENDABEXMessageBoxReceive>.read = GeneratedNetworkCode._Read_RENDABEXMessageBoxReceive;
                Reader<TeleportMessage>.read = GeneratedNetworkCode._Read_TeleportMessage;
                Reader<RENDABEXSpawnTransform>.read = GeneratedNetworkCode._Read_RENDABEXSpawnTransform;

                // As on the writer side, the placement of these three is only their position in
                // the list; each assignment fills its own Reader<T> slot.
                Reader<voiceEnum>.read = GeneratedNetworkCode._Read_voiceEnum;
                Reader<hightlightedObj>.read = GeneratedNetworkCode._Read_hightlightedObj;
                Reader<VoiceMode>.read = GeneratedNetworkCode._Read_VoiceMode;

            }
    }
}
