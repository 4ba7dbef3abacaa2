// Stand-in for the game engine's JsonUtility, doing the real work by reflection with the engine's
// serialization rules: an object's fields that are public or [SerializeField] (not static,
// readonly or [NonSerialized]) are written and read; properties and dictionaries are not. Field
// types: numbers, bool, string, enums (as numbers), [Serializable] classes and structs (a null one
// is written with its default values), arrays and List<T> of these, and engine objects (written as
// {"instanceID": n}; reading leaves such a field as it is).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            Type type = obj.GetType();
            if (IsLeaf(type) || type.IsArray || IsList(type))
                return "{}";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, SkipValidation = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(writer, obj, type, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (IsLeaf(type) || type.IsArray || IsList(type) || type.IsAbstract || type.IsInterface)
                throw new ArgumentException("JSON must represent an object type.");
            if (string.IsNullOrWhiteSpace(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            object result = Activator.CreateInstance(type, true);
            result = ReadInto(json, result, type);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json))
                return;
            Type type = objectToOverwrite.GetType();
            if (type.IsValueType)
                throw new ArgumentException("Cannot overwrite a value type; pass a class instance.");
            ReadInto(json, objectToOverwrite, type);
        }

        #region Types and fields

        private static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>Whether a field of this type is serialized at all (as a member of an object).</summary>
        private static bool IsSerializableFieldType(Type t)
        {
            if (IsLeaf(t) || typeof(Object).IsAssignableFrom(t))
                return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && IsSerializableFieldType(e);
            }
            return IsSerializableStruct(t);
        }

        /// <summary>A [Serializable] class or struct of the scripts or the engine (the framework's own types, e.g. dictionaries, are not).</summary>
        private static bool IsSerializableStruct(Type t)
            => !(t.Namespace ?? "").StartsWith("System") && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
               && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);

        private static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
                {
                    if (t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t))
                        break;
                    chain.Insert(0, t);
                }
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            continue;
                        if (IsSerializableFieldType(f.FieldType))
                            list.Add(f);
                    }
                cached = list.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        #endregion

        #region Writing

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
                w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (type == typeof(char))
                w.WriteNumberValue((char)value);
            else if (type.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type == typeof(float))
                w.WriteNumberValue((float)value);
            else if (type == typeof(double))
                w.WriteNumberValue((double)value);
            else if (type == typeof(decimal))
                w.WriteNumberValue((decimal)value);
            else if (type == typeof(ulong))
                w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive)
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type.IsArray || IsList(type))
            {
                Type e = ElementType(type);
                w.WriteStartArray();
                if (value != null && depth <= MaxDepth)
                    foreach (object item in (IEnumerable)value)
                        WriteValue(w, item, e, depth + 1);
                w.WriteEndArray();
            }
            else
                WriteObject(w, value ?? Activator.CreateInstance(type, true), type, depth);
        }

        #endregion

        #region Reading

        private static object ReadInto(string json, object target, Type type)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, target, type, 0);
            }
        }

        /// <summary>Fills the fields named in the JSON object; returns the target (a boxed copy for structs).</summary>
        private static object ReadObject(JsonElement e, object target, Type type, int depth)
        {
            if (depth > MaxDepth)
                return target;
            foreach (FieldInfo f in Fields(type))
            {
                if (!e.TryGetProperty(f.Name, out JsonElement v))
                    continue;
                if (TryRead(v, f.FieldType, f.GetValue(target), depth + 1, out object value))
                    f.SetValue(target, value);
            }
            return target;
        }

        private static bool TryRead(JsonElement v, Type type, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    if (v.ValueKind == JsonValueKind.Null)
                        return true;
                    value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (v.ValueKind != JsonValueKind.True && v.ValueKind != JsonValueKind.False)
                        return false;
                    value = v.GetBoolean();
                    return true;
                }
                if (type.IsEnum || type.IsPrimitive || type == typeof(decimal))
                {
                    if (v.ValueKind != JsonValueKind.Number)
                        return false;
                    Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                    object n = target == typeof(float) ? v.GetSingle()
                             : target == typeof(double) ? v.GetDouble()
                             : target == typeof(decimal) ? v.GetDecimal()
                             : target == typeof(ulong) ? v.GetUInt64()
                             : target == typeof(char) ? (object)(char)v.GetInt32()
                             : Convert.ChangeType(v.TryGetInt64(out long l) ? l : (long)v.GetDouble(), target, CultureInfo.InvariantCulture);
                    value = type.IsEnum ? Enum.ToObject(type, n) : n;
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type))
                    return false;
                if (type.IsArray || IsList(type))
                {
                    if (v.ValueKind != JsonValueKind.Array)
                        return false;
                    Type et = ElementType(type);
                    var items = new List<object>();
                    foreach (JsonElement item in v.EnumerateArray())
                        items.Add(TryRead(item, et, null, depth + 1, out object x) ? x : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (type.IsArray)
                    {
                        Array a = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++)
                            a.SetValue(items[i], i);
                        value = a;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (object x in items)
                            list.Add(x);
                        value = list;
                    }
                    return true;
                }
                if (v.ValueKind != JsonValueKind.Object)
                    return false;
                object instance = current ?? Activator.CreateInstance(type, true);
                value = ReadObject(v, instance, type, depth);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException)
            {
                return false;
            }
        }

        #endregion
    }
}
