// Stand-in for the networking library Mirror: NetworkWriter (a growable little-endian byte
// buffer with the Write* methods the project's GeneratedNetworkCode calls) and the Writer<T>
// holder that GeneratedNetworkCode fills. Types with no Writer<T> are written by ValueSerializer.
using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

namespace Mirror
{
    /// <summary>Holds the writer for T; GeneratedNetworkCode.InitReadWriters fills it.</summary>
    public static class Writer<T>
    {
        public static Action<NetworkWriter, T> write;
    }

    public class NetworkWriter
    {
        private byte[] buffer = new byte[256];

        public int Position;

        public void Reset() => Position = 0;

        public ArraySegment<byte> ToArraySegment() => new ArraySegment<byte>(buffer, 0, Position);

        public byte[] ToArray()
        {
            var data = new byte[Position];
            Array.Copy(buffer, data, Position);
            return data;
        }

        private Span<byte> Take(int count)
        {
            if (Position + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, Position + count));
            Span<byte> span = buffer.AsSpan(Position, count);
            Position += count;
            return span;
        }

        /// <summary>Writes any value: the registered Writer&lt;T&gt;, else the stand-in's own rules.</summary>
        public void Write<T>(T value)
        {
            // Mirror's own Write<T> logs an error and writes nothing when no Writer<T> is
            // registered; this stub instead falls back to ValueSerializer, so a type with no
            // generated writer still goes onto the wire here.
            Action<NetworkWriter, T> writer = Writer<T>.write;
            if (writer != null)
                writer(this, value);
            else
                ValueSerializer.Write(this, typeof(T), value);
        }

        /// <summary>Writes a length (4 bytes) and what the action writes, so a reader can skip it.</summary>
        internal void WriteBlock(Action<NetworkWriter> body)
        {
            int start = Position;
            Take(4);
            body(this);
            BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(start, 4), Position - start - 4);
        }

        private void WriteNullable<T>(T? value, Action<T> write) where T : struct
        {
            WriteBool(value.HasValue);
            if (value.HasValue)
                write(value.Value);
        }

        public void WriteBytes(byte[] data, int offset, int count) => data.AsSpan(offset, count).CopyTo(Take(count));

        public void WriteByte(byte value) => Take(1)[0] = value;
        public void WriteByteNullable(byte? value) => WriteNullable(value, WriteByte);
        public void WriteSByte(sbyte value) => WriteByte((byte)value);
        public void WriteSByteNullable(sbyte? value) => WriteNullable(value, WriteSByte);
        public void WriteChar(char value) => WriteUShort(value);
        public void WriteCharNullable(char? value) => WriteNullable(value, WriteChar);
        public void WriteBool(bool value) => WriteByte((byte)(value ? 1 : 0));
        public void WriteBoolNullable(bool? value) => WriteNullable(value, WriteBool);
        public void WriteShort(short value) => BinaryPrimitives.WriteInt16LittleEndian(Take(2), value);
        public void WriteShortNullable(short? value) => WriteNullable(value, WriteShort);
        public void WriteUShort(ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value);
        public void WriteUShortNullable(ushort? value) => WriteNullable(value, WriteUShort);
        public void WriteInt(int value) => BinaryPrimitives.WriteInt32LittleEndian(Take(4), value);
        public void WriteIntNullable(int? value) => WriteNullable(value, WriteInt);
        public void WriteUInt(uint value) => BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value);
        public void WriteUIntNullable(uint? value) => WriteNullable(value, WriteUInt);
        public void WriteLong(long value) => BinaryPrimitives.WriteInt64LittleEndian(Take(8), value);
        public void WriteLongNullable(long? value) => WriteNullable(value, WriteLong);
        public void WriteULong(ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(Take(8), value);
        public void WriteULongNullable(ulong? value) => WriteNullable(value, WriteULong);
        public void WriteFloat(float value) => BinaryPrimitives.WriteSingleLittleEndian(Take(4), value);
        public void WriteFloatNullable(float? value) => WriteNullable(value, WriteFloat);
        public void WriteDouble(double value) => BinaryPrimitives.WriteDoubleLittleEndian(Take(8), value);
        public void WriteDoubleNullable(double? value) => WriteNullable(value, WriteDouble);

        public void WriteDecimal(decimal value)
        {
            foreach (int part in decimal.GetBits(value))
                WriteInt(part);
        }

        public void WriteDecimalNullable(decimal? value) => WriteNullable(value, WriteDecimal);

        /// <summary>Length + 1 (0 for null), then UTF-8; no length limit.</summary>
        public void WriteString(string value)
        {
            // Mirror puts the string's size in a two-byte ushort and throws for a string too long
            // for it; this stub writes a four-byte uint, so the two formats do not match byte for
            // byte.
            if (value == null)
            {
                WriteUInt(0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt((uint)bytes.Length + 1);
            WriteBytes(bytes, 0, bytes.Length);
        }

        public void WriteBytesAndSize(byte[] data)
        {
            if (data == null)
                WriteUInt(0);
            else
                WriteBytesAndSize(data, 0, data.Length);
        }

        public void WriteBytesAndSize(byte[] data, int offset, int count)
        {
            WriteUInt((uint)count + 1);
            WriteBytes(data, offset, count);
        }

        public void WriteBytesAndSizeSegment(ArraySegment<byte> segment)
        {
            if (segment.Array == null)
                WriteBytesAndSize(null);
            else
                WriteBytesAndSize(segment.Array, segment.Offset, segment.Count);
        }

        public void WriteVector2(Vector2 v) { WriteFloat(v.x); WriteFloat(v.y); }
        public void WriteVector2Nullable(Vector2? v) => WriteNullable(v, WriteVector2);
        public void WriteVector3(Vector3 v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.z); }
        public void WriteVector3Nullable(Vector3? v) => WriteNullable(v, WriteVector3);
        public void WriteVector4(Vector4 v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.z); WriteFloat(v.w); }
        public void WriteVector4Nullable(Vector4? v) => WriteNullable(v, WriteVector4);
        public void WriteVector2Int(Vector2Int v) { WriteInt(v.x); WriteInt(v.y); }
        public void WriteVector2IntNullable(Vector2Int? v) => WriteNullable(v, WriteVector2Int);
        public void WriteVector3Int(Vector3Int v) { WriteInt(v.x); WriteInt(v.y); WriteInt(v.z); }
        public void WriteVector3IntNullable(Vector3Int? v) => WriteNullable(v, WriteVector3Int);
        public void WriteColor(Color c) { WriteFloat(c.r); WriteFloat(c.g); WriteFloat(c.b); WriteFloat(c.a); }
        public void WriteColorNullable(Color? c) => WriteNullable(c, WriteColor);
        public void WriteColor32(Color32 c) { WriteByte(c.r); WriteByte(c.g); WriteByte(c.b); WriteByte(c.a); }
        public void WriteColor32Nullable(Color32? c) => WriteNullable(c, WriteColor32);
        public void WriteQuaternion(Quaternion q) { WriteFloat(q.x); WriteFloat(q.y); WriteFloat(q.z); WriteFloat(q.w); }
        public void WriteQuaternionNullable(Quaternion? q) => WriteNullable(q, WriteQuaternion);
        public void WriteRect(Rect r) { WriteFloat(r.x); WriteFloat(r.y); WriteFloat(r.width); WriteFloat(r.height); }
        public void WriteRectNullable(Rect? r) => WriteNullable(r, WriteRect);
        public void WritePlane(Plane p) { WriteVector3(p.normal); WriteFloat(p.distance); }
        public void WritePlaneNullable(Plane? p) => WriteNullable(p, WritePlane);
        public void WriteRay(Ray r) { WriteVector3(r.origin); WriteVector3(r.direction); }
        public void WriteRayNullable(Ray? r) => WriteNullable(r, WriteRay);

        public void WriteMatrix4x4(Matrix4x4 m)
        {
            for (int i = 0; i < 16; i++)
                WriteFloat(m[i]);
        }

        public void WriteMatrix4x4Nullable(Matrix4x4? m) => WriteNullable(m, WriteMatrix4x4);
        public void WriteGuid(Guid g) => WriteBytes(g.ToByteArray(), 0, 16);
        public void WriteGuidNullable(Guid? g) => WriteNullable(g, WriteGuid);
        public void WriteDateTime(DateTime d) => WriteDouble(d.ToOADate());
        public void WriteDateTimeNullable(DateTime? d) => WriteNullable(d, WriteDateTime);
        public void WriteUri(Uri uri) => WriteString(uri?.ToString());

        /// <summary>Objects go by net id (0 for none or not spawned); the receiver looks up its own copy.</summary>
        public void WriteNetworkIdentity(NetworkIdentity value) => WriteUInt(value == null ? 0 : value.netId);

        public void WriteNetworkBehaviour(NetworkBehaviour value)
        {
            if (value == null || value.netIdentity == null)
            {
                WriteUInt(0);
                return;
            }
            WriteUInt(value.netId);
            WriteByte((byte)value.ComponentIndex);
        }

        public void WriteTransform(Transform value) => WriteNetworkIdentity(value == null ? null : value.GetComponent<NetworkIdentity>());

        public void WriteGameObject(GameObject value) => WriteNetworkIdentity(value == null ? null : value.GetComponent<NetworkIdentity>());

        /// <summary>The texture stand-in holds only its size, so only the size travels.</summary>
        public void WriteTexture2D(Texture2D texture)
        {
            if (texture == null)
            {
                WriteInt(-1);
                return;
            }
            WriteInt(texture.width);
            WriteInt(texture.height);
        }

        public void WriteSprite(Sprite sprite)
        {
            Texture2D texture = sprite == null ? null : sprite.texture;
            WriteTexture2D(texture);
            if (texture != null)
                WriteRect(sprite.rect);
        }
    }
}
