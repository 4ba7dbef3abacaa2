// Stand-in for the networking library Mirror's generated serialisation (not a library API): writes
// and reads a value of any type, so that SyncVars, SyncList items, Command/Rpc arguments and
// messages work without weaver-generated code. Order of preference: the Writer<T>/Reader<T> that
// GeneratedNetworkCode registered; the library's built-in types; enums (as their underlying type),
// nullables, arrays and List<T>; any other struct or class by its public fields in declaration
// order (public read/write properties if it has no public fields), a class with a null flag first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Mirror
{
    internal static class ValueSerializer
    {
        private static readonly Dictionary<Type, (Action<NetworkWriter, object> write, Func<NetworkReader, object> read)> builtIns =
            new Dictionary<Type, (Action<NetworkWriter, object>, Func<NetworkReader, object>)>
            {
                [typeof(byte)] = ((w, v) => w.WriteByte((byte)v), r => r.ReadByte()),
                [typeof(sbyte)] = ((w, v) => w.WriteSByte((sbyte)v), r => r.ReadSByte()),
                [typeof(char)] = ((w, v) => w.WriteChar((char)v), r => r.ReadChar()),
                [typeof(bool)] = ((w, v) => w.WriteBool((bool)v), r => r.ReadBool()),
                [typeof(short)] = ((w, v) => w.WriteShort((short)v), r => r.ReadShort()),
                [typeof(ushort)] = ((w, v) => w.WriteUShort((ushort)v), r => r.ReadUShort()),
                [typeof(int)] = ((w, v) => w.WriteInt((int)v), r => r.ReadInt()),
                [typeof(uint)] = ((w, v) => w.WriteUInt((uint)v), r => r.ReadUInt()),
                [typeof(long)] = ((w, v) => w.WriteLong((long)v), r => r.ReadLong()),
                [typeof(ulong)] = ((w, v) => w.WriteULong((ulong)v), r => r.ReadULong()),
                [typeof(float)] = ((w, v) => w.WriteFloat((float)v), r => r.ReadFloat()),
                [typeof(double)] = ((w, v) => w.WriteDouble((double)v), r => r.ReadDouble()),
                [typeof(decimal)] = ((w, v) => w.WriteDecimal((decimal)v), r => r.ReadDecimal()),
                [typeof(string)] = ((w, v) => w.WriteString((string)v), r => r.ReadString()),
                [typeof(byte[])] = ((w, v) => w.WriteBytesAndSize((byte[])v), r => r.ReadBytesAndSize()),
                [typeof(ArraySegment<byte>)] = ((w, v) => w.WriteBytesAndSizeSegment((ArraySegment<byte>)v), r => r.ReadBytesAndSizeSegment()),
                [typeof(Vector2)] = ((w, v) => w.WriteVector2((Vector2)v), r => r.ReadVector2()),
                [typeof(Vector3)] = ((w, v) => w.WriteVector3((Vector3)v), r => r.ReadVector3()),
                [typeof(Vector4)] = ((w, v) => w.WriteVector4((Vector4)v), r => r.ReadVector4()),
                [typeof(Vector2Int)] = ((w, v) => w.WriteVector2Int((Vector2Int)v), r => r.ReadVector2Int()),
                [typeof(Vector3Int)] = ((w, v) => w.WriteVector3Int((Vector3Int)v), r => r.ReadVector3Int()),
                [typeof(Color)] = ((w, v) => w.WriteColor((Color)v), r => r.ReadColor()),
                [typeof(Color32)] = ((w, v) => w.WriteColor32((Color32)v), r => r.ReadColor32()),
                [typeof(Quaternion)] = ((w, v) => w.WriteQuaternion((Quaternion)v), r => r.ReadQuaternion()),
                [typeof(Rect)] = ((w, v) => w.WriteRect((Rect)v), r => r.ReadRect()),
                [typeof(Plane)] = ((w, v) => w.WritePlane((Plane)v), r => r.ReadPlane()),
                [typeof(Ray)] = ((w, v) => w.WriteRay((Ray)v), r => r.ReadRay()),
                [typeof(Matrix4x4)] = ((w, v) => w.WriteMatrix4x4((Matrix4x4)v), r => r.ReadMatrix4x4()),
                [typeof(Guid)] = ((w, v) => w.WriteGuid((Guid)v), r => r.ReadGuid()),
                [typeof(DateTime)] = ((w, v) => w.WriteDateTime((DateTime)v), r => r.ReadDateTime()),
                [typeof(Uri)] = ((w, v) => w.WriteUri((Uri)v), r => r.ReadUri()),
                [typeof(NetworkIdentity)] = ((w, v) => w.WriteNetworkIdentity((NetworkIdentity)v), r => r.ReadNetworkIdentity()),
                [typeof(GameObject)] = ((w, v) => w.WriteGameObject((GameObject)v), r => r.ReadGameObject()),
                [typeof(Transform)] = ((w, v) => w.WriteTransform((Transform)v), r => r.ReadTransform()),
                [typeof(Texture2D)] = ((w, v) => w.WriteTexture2D((Texture2D)v), r => r.ReadTexture2D()),
                [typeof(Sprite)] = ((w, v) => w.WriteSprite((Sprite)v), r => r.ReadSprite()),
            };

        private static readonly Dictionary<Type, Func<NetworkWriter, object, bool>> generatedWriters = new Dictionary<Type, Func<NetworkWriter, object, bool>>();
        private static readonly Dictionary<Type, Func<NetworkReader, (bool, object)>> generatedReaders = new Dictionary<Type, Func<NetworkReader, (bool, object)>>();
        private static readonly Dictionary<Type, MemberInfo[]> members = new Dictionary<Type, MemberInfo[]>();

        public static void Write(NetworkWriter w, Type type, object value)
        {
            if (GeneratedWriter(type)(w, value))
                return;
            if (builtIns.TryGetValue(type, out var builtIn))
            {
                builtIn.write(w, value);
                return;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                w.WriteBool(value != null);
                if (value != null)
                    Write(w, underlying, value);
                return;
            }
            if (type.IsEnum)
            {
                Type enumType = Enum.GetUnderlyingType(type);
                Write(w, enumType, Convert.ChangeType(value, enumType));
                return;
            }
            if (typeof(NetworkBehaviour).IsAssignableFrom(type))
            {
                w.WriteNetworkBehaviour((NetworkBehaviour)value);
                return;
            }
            // Mirror's weaver rejects these types when the project is built. This stub instead
            // fails at run time: it logs an error and writes no bytes, and Read below returns null
            // for the same types without reading anything.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type == typeof(object) || type.IsInterface || type.IsAbstract)
            {
                Debug.LogError("Mirror: values of type " + type + " cannot be sent; nothing is written");
                return;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                var list = (IList)value;
                w.WriteUInt(list == null ? 0u : (uint)list.Count + 1);
                if (list != null)
                    foreach (object item in list)
                        Write(w, element, item);
                return;
            }
            if (!type.IsValueType)
            {
                w.WriteBool(value != null);
                if (value == null)
                    return;
            }
            foreach (MemberInfo member in Members(type))
            {
                if (member is FieldInfo field)
                    Write(w, field.FieldType, field.GetValue(value));
                else
                    Write(w, ((PropertyInfo)member).PropertyType, ((PropertyInfo)member).GetValue(value));
            }
        }

        public static object Read(NetworkReader r, Type type)
        {
            (bool found, object generated) = GeneratedReader(type)(r);
            if (found)
                return generated;
            if (builtIns.TryGetValue(type, out var builtIn))
                return builtIn.read(r);
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return r.ReadBool() ? Read(r, underlying) : null;
            if (type.IsEnum)
                return Enum.ToObject(type, Read(r, Enum.GetUnderlyingType(type)));
            if (typeof(NetworkBehaviour).IsAssignableFrom(type))
            {
                NetworkBehaviour behaviour = r.ReadNetworkBehaviour();
                return type.IsInstanceOfType(behaviour) ? behaviour : null;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type == typeof(object) || type.IsInterface || type.IsAbstract)
                return null;
            Type element = ElementType(type);
            if (element != null)
            {
                uint size = r.ReadUInt();
                if (size == 0)
                    return null;
                int count = (int)size - 1;
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++)
                        array.SetValue(Read(r, element), i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                    list.Add(Read(r, element));
                return list;
            }
            if (!type.IsValueType && !r.ReadBool())
                return null;
            // For a class without a public parameterless constructor, Mirror's weaver refuses to
            // generate a reader. This stub instead creates the object without running any
            // constructor, so members that are not read below keep their zero defaults.
            object value = type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type)
                : RuntimeHelpers.GetUninitializedObject(type);
            foreach (MemberInfo member in Members(type))
            {
                if (member is FieldInfo field)
                    field.SetValue(value, Read(r, field.FieldType));
                else
                    ((PropertyInfo)member).SetValue(value, Read(r, ((PropertyInfo)member).PropertyType));
            }
            return value;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
                return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        /// <summary>Public instance fields (base class first, in declaration order); else public read/write properties.</summary>
        private static MemberInfo[] Members(Type type)
        {
            lock (members)
            {
                if (members.TryGetValue(type, out MemberInfo[] cached))
                    return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    chain.Insert(0, t);
                MemberInfo[] found = chain
                    .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        .OrderBy(f => f.MetadataToken))
                    .Cast<MemberInfo>().ToArray();
                // Mirror's weaver serialises public fields only and never uses properties. This
                // fallback to public read/write properties, for a type with no public fields, is
                // this stub's own.
                if (found.Length == 0)
                    found = chain
                        .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                            .OrderBy(p => p.MetadataToken))
                        .Cast<MemberInfo>().ToArray();
                members[type] = found;
                return found;
            }
        }

        private static Func<NetworkWriter, object, bool> GeneratedWriter(Type type)
        {
            lock (generatedWriters)
            {
                if (!generatedWriters.TryGetValue(type, out var writer))
                {
                    writer = typeof(ValueSerializer).GetMethod(nameof(WriteGenerated), BindingFlags.NonPublic | BindingFlags.Static)
                        .MakeGenericMethod(type).CreateDelegate<Func<NetworkWriter, object, bool>>();
                    generatedWriters[type] = writer;
                }
                return writer;
            }
        }

        private static Func<NetworkReader, (bool, object)> GeneratedReader(Type type)
        {
            lock (generatedReaders)
            {
                if (!generatedReaders.TryGetValue(type, out var reader))
                {
                    reader = typeof(ValueSerializer).GetMethod(nameof(ReadGenerated), BindingFlags.NonPublic | BindingFlags.Static)
                        .MakeGenericMethod(type).CreateDelegate<Func<NetworkReader, (bool, object)>>();
                    generatedReaders[type] = reader;
                }
                return reader;
            }
        }

        private static bool WriteGenerated<T>(NetworkWriter w, object value)
        {
            Action<NetworkWriter, T> write = Writer<T>.write;
            if (write == null)
                return false;
            write(w, (T)value);
            return true;
        }

        private static (bool, object) ReadGenerated<T>(NetworkReader r)
        {
            Func<NetworkReader, T> read = Reader<T>.read;
            return read == null ? (false, null) : (true, read(r));
        }

        /// <summary>
        /// Calls the project's Mirror.GeneratedNetworkCode.InitReadWriters once (the engine calls it
        /// at load through [RuntimeInitializeOnLoadMethod]; here the library does when it starts).
        /// </summary>
        internal static void InitGeneratedCode()
        {
            if (initialized)
                return;
            initialized = true;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly == typeof(ValueSerializer).Assembly)
                    continue;
                MethodInfo init = assembly.GetType("Mirror.GeneratedNetworkCode", false)
                    ?.GetMethod("InitReadWriters", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                init?.Invoke(null, null);
            }
        }

        private static bool initialized;
    }
}
