// Stand-in for the networking library Mirror: NetworkReader (reads what NetworkWriter wrote, with
// the Read* methods the project's GeneratedNetworkCode calls) and the Reader<T> holder that
// GeneratedNetworkCode fills. Types with no Reader<T> are read by ValueSerializer.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    /// <summary>Holds the reader for T; GeneratedNetworkCode.InitReadWriters fills it.</summary>
    public static class Reader<T>
    {
        public static Func<NetworkReader, T> read;
    }

    public class NetworkReader
    {
        private readonly ArraySegment<byte> data;

        public int Position;

        public NetworkReader(ArraySegment<byte> segment)
        {
            data = segment;
        }

        public NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes)) { }

        public int Remaining => data.Count - Position;

        private ReadOnlySpan<byte> Take(int count)
        {
            if (count < 0 || Position + count > data.Count)
                throw new EndOfStreamException("NetworkReader: " + count + " bytes wanted, " + Remaining + " left");
            ReadOnlySpan<byte> span = data.AsSpan(Position, count);
            Position += count;
            return span;
        }

        /// <summary>Reads any value: the registered Reader&lt;T&gt;, else the stand-in's own rules.</summary>
        public T Read<T>()
        {
            Func<NetworkReader, T> reader = Reader<T>.read;
            // When no reader is registered for T, this stub falls back to ValueSerializer. Mirror
            // instead logs an error and returns default.
            return reader != null ? reader(this) : (T)ValueSerializer.Read(this, typeof(T));
        }

        /// <summary>Reads a block written by WriteBlock; afterwards the position is past it even if the body failed.</summary>
        internal void ReadBlock(Action<NetworkReader> body, string what)
        {
            int length = ReadInt();
            int end = Position + length;
            try
            {
                body(new NetworkReader(data.Slice(Position, length)));
            }
            catch (Exception e)
            {
                Debug.LogError("Mirror: could not read " + what + ": " + e.Message);
            }
            Position = end;
        }

        private T? ReadNullable<T>(Func<T> read) where T : struct => ReadBool() ? read() : (T?)null;

        public ArraySegment<byte> ReadBytesSegment(int count)
        {
            Take(count);
            return data.Slice(Position - count, count);
        }

        public byte ReadByte() => Take(1)[0];
        public byte? ReadByteNullable() => ReadNullable(ReadByte);
        public sbyte ReadSByte() => (sbyte)ReadByte();
        public sbyte? ReadSByteNullable() => ReadNullable(ReadSByte);
        public char ReadChar() => (char)ReadUShort();
        public char? ReadCharNullable() => ReadNullable(ReadChar);
        public bool ReadBool() => ReadByte() != 0;
        public bool? ReadBoolNullable() => ReadNullable(ReadBool);
        public short ReadShort() => BinaryPrimitives.ReadInt16LittleEndian(Take(2));
        public short? ReadShortNullable() => ReadNullable(ReadShort);
        public ushort ReadUShort() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        public ushort? ReadUShortNullable() => ReadNullable(ReadUShort);
        public int ReadInt() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        public int? ReadIntNullable() => ReadNullable(ReadInt);
        public uint ReadUInt() => BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
        public uint? ReadUIntNullable() => ReadNullable(ReadUInt);
        public long ReadLong() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        public long? ReadLongNullable() => ReadNullable(ReadLong);
        public ulong ReadULong() => BinaryPrimitives.ReadUInt64LittleEndian(Take(8));
        public ulong? ReadULongNullable() => ReadNullable(ReadULong);
        public float ReadFloat() => BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        public float? ReadFloatNullable() => ReadNullable(ReadFloat);
        public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(Take(8));
        public double? ReadDoubleNullable() => ReadNullable(ReadDouble);
        public decimal ReadDecimal() => new decimal(new[] { ReadInt(), ReadInt(), ReadInt(), ReadInt() });
        public decimal? ReadDecimalNullable() => ReadNullable(ReadDecimal);

        public string ReadString()
        {
            uint size = ReadUInt();
            return size == 0 ? null : Encoding.UTF8.GetString(Take((int)(size - 1)));
        }

        public byte[] ReadBytesAndSize()
        {
            uint size = ReadUInt();
            return size == 0 ? null : Take((int)(size - 1)).ToArray();
        }

        public ArraySegment<byte> ReadBytesAndSizeSegment()
        {
            uint size = ReadUInt();
            return size == 0 ? default : ReadBytesSegment((int)(size - 1));
        }

        public Vector2 ReadVector2() => new Vector2(ReadFloat(), ReadFloat());
        public Vector2? ReadVector2Nullable() => ReadNullable(ReadVector2);
        public Vector3 ReadVector3() => new Vector3(ReadFloat(), ReadFloat(), ReadFloat());
        public Vector3? ReadVector3Nullable() => ReadNullable(ReadVector3);
        public Vector4 ReadVector4() => new Vector4(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Vector4? ReadVector4Nullable() => ReadNullable(ReadVector4);
        public Vector2Int ReadVector2Int() => new Vector2Int(ReadInt(), ReadInt());
        public Vector2Int? ReadVector2IntNullable() => ReadNullable(ReadVector2Int);
        public Vector3Int ReadVector3Int() => new Vector3Int(ReadInt(), ReadInt(), ReadInt());
        public Vector3Int? ReadVector3IntNullable() => ReadNullable(ReadVector3Int);
        public Color ReadColor() => new Color(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Color? ReadColorNullable() => ReadNullable(ReadColor);
        public Color32 ReadColor32() => new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte());
        public Color32? ReadColor32Nullable() => ReadNullable(ReadColor32);
        public Quaternion ReadQuaternion() => new Quaternion(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Quaternion? ReadQuaternionNullable() => ReadNullable(ReadQuaternion);
        public Rect ReadRect() => new Rect(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Rect? ReadRectNullable() => ReadNullable(ReadRect);
        public Plane ReadPlane() => new Plane(ReadVector3(), ReadFloat());
        public Plane? ReadPlaneNullable() => ReadNullable(ReadPlane);
        public Ray ReadRay() => new Ray(ReadVector3(), ReadVector3());
        public Ray? ReadRayNullable() => ReadNullable(ReadRay);

        public Matrix4x4 ReadMatrix4x4()
        {
            var m = new Matrix4x4();
            for (int i = 0; i < 16; i++)
                m[i] = ReadFloat();
            return m;
        }

        public Matrix4x4? ReadMatrix4x4Nullable() => ReadNullable(ReadMatrix4x4);
        public Guid ReadGuid() => new Guid(Take(16));
        public Guid? ReadGuidNullable() => ReadNullable(ReadGuid);
        public DateTime ReadDateTime() => DateTime.FromOADate(ReadDouble());
        public DateTime? ReadDateTimeNullable() => ReadNullable(ReadDateTime);

        public Uri ReadUri()
        {
            string text = ReadString();
            return string.IsNullOrEmpty(text) ? null : new Uri(text, UriKind.RelativeOrAbsolute);
        }

        /// <summary>This process's spawned objects: the server's while it runs, else the client's.</summary>
        internal static Dictionary<uint, NetworkIdentity> Spawned => NetworkServer.active ? NetworkServer.spawned : NetworkClient.spawned;

        public NetworkIdentity ReadNetworkIdentity()
        {
            uint netId = ReadUInt();
            return netId != 0 && Spawned.TryGetValue(netId, out NetworkIdentity identity) ? identity : null;
        }

        public NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar()
        {
            uint netId = ReadUInt();
            return netId == 0 ? default : new NetworkBehaviourSyncVar(netId, ReadByte());
        }

        public NetworkBehaviour ReadNetworkBehaviour()
        {
            NetworkBehaviourSyncVar reference = ReadNetworkBehaviourSyncVar();
            if (reference.netId == 0 || !Spawned.TryGetValue(reference.netId, out NetworkIdentity identity) || identity == null)
                return null;
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            // A component index past the end of the object's behaviours gives null here. Mirror
            // indexes the array without this check.
            return reference.componentIndex < behaviours.Length ? behaviours[reference.componentIndex] : null;
        }

        public Transform ReadTransform() => ReadNetworkIdentity()?.transform;

        public GameObject ReadGameObject() => ReadNetworkIdentity()?.gameObject;

        public Texture2D ReadTexture2D()
        {
            int width = ReadInt();
            // Only the width and height are read, so the texture comes back blank. Mirror's reader
            // also reads the pixels.
            return width < 0 ? null : new Texture2D(width, ReadInt());
        }

        public Sprite ReadSprite()
        {
            Texture2D texture = ReadTexture2D();
            // The pivot is fixed at the centre and is not read from the data. Mirror's reader
            // takes the pivot from the stream after the rect.
            return texture == null ? null : Sprite.Create(texture, ReadRect(), new Vector2(0.5f, 0.5f));
        }
    }
}
