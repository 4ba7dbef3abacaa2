// Stand-in for the game engine's Instantiate: copies a GameObject hierarchy with its components.
// As the engine does, a component's serialized fields (public or [SerializeField], not
// [NonSerialized]) are copied: references to objects inside the copied hierarchy point at their
// copies (so do the events' listeners on them), lists, arrays and [Serializable] classes and structs are
// copied by value; other fields keep what the component's constructor gave them (a plain
// Transform copies its position, rotation and scale; a RectTransform its serialized fields too).
// Awake and OnEnable run once the copy is complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map, true);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && from.GetType() != typeof(Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);

            if (position != null)
            {
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation.Value;
            }
            if (parent != null)
            {
                // Still marked as a template here, so that SetParent runs Awake/OnEnable under an active parent.
                copy.transform.SetParent(parent, position != null || worldPositionStays);
                copy.isPrefab = false;
            }
            else
            {
                copy.isPrefab = false;
                EngineLoop.AddRoot(copy);
                EngineLoop.HierarchyActiveChanged(copy, false);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = new GameObject(source.name, true);
            if (!source.activeSelf)
                go.SetActive(false);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform st = source.transform;
            if (st.GetType() != typeof(Transform))
                go.AddComponent(st.GetType());
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                    continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                EngineLoop.ComponentAdded(nc);
                if (c is Behaviour b && !b.enabled)
                    ((Behaviour)nc).enabled = false;
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyTree(child.gameObject, map, false);
                cc.isPrefab = false;
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            if (!isRoot)
                go.isPrefab = false;
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))
                            continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            list.Add(f);
                    }
                cached = list.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                if (TryCopyValue(value, f.FieldType, map, depth, out object copied))
                    f.SetValue(to, copied);
            }
        }

        private static object CopyClosure(object closure, Dictionary<Object, Object> map)
        {
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(closure, null);
            foreach (FieldInfo f in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.GetValue(copy) is Object obj && map.TryGetValue(obj, out Object mapped))
                    f.SetValue(copy, mapped);
            return copy;
        }

        private static bool IsSerializableClass(Type type)
            => type.IsClass && !type.IsAbstract && !(type.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string)
               && type.IsDefined(typeof(SerializableAttribute), false)
               && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        private static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = value;
            if (value == null)
            {
                // As the engine's serializer does, a serialized list, array or [Serializable] class
                // is never null in a copy.
                if (depth <= 10 && (declared.IsArray || declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)
                    || IsSerializableClass(declared)))
                    value = declared.IsArray ? Array.CreateInstance(declared.GetElementType(), 0) : Activator.CreateInstance(declared, true);
                else
                    return !declared.IsValueType;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
                return true;
            if (value is Object obj)
            {
                copied = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            if (depth > 10)
                return false;
            if (value is UnityEventBase ev)
            {
                // Listeners that are lambdas are carried into the copy here, with their captured
                // references mapped to the copies, unlike Unity, whose copy keeps only persistent
                // listeners and drops those added with AddListener.
                var ne = (UnityEventBase)Activator.CreateInstance(type, true);
                ev.CopyListenersTo(ne);
                // As the engine's inspector (persistent) listeners do, a listener on an object of
                // the copied hierarchy calls that object's copy; so does one with a fixed argument
                // (a lambda here) on the objects it names.
                for (int i = 0; i < ne.listeners.Count; i++)
                    if (ne.listeners[i].Target is Object target && map.TryGetValue(target, out Object mappedTarget))
                        ne.listeners[i] = Delegate.CreateDelegate(ne.listeners[i].GetType(), mappedTarget, ne.listeners[i].Method);
                    else if (ne.listeners[i].Target is UnityEventBase.FixedArgumentCall f && f.Method.Target is Object fixedTarget && map.TryGetValue(fixedTarget, out mappedTarget))
                        ne.listeners[i] = new UnityEventBase.FixedArgumentCall(Delegate.CreateDelegate(f.Method.GetType(), mappedTarget, f.Method.Method), f.Argument).AsListener;
                    else if (ne.listeners[i].Target is object closure && closure.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                        ne.listeners[i] = Delegate.CreateDelegate(ne.listeners[i].GetType(), CopyClosure(closure, map), ne.listeners[i].Method);
                copied = ne;
                return true;
            }
            // An array of arrays or lists is copied here, and so is a list of lists, unlike Unity,
            // which does not serialize nested containers.
            if (value is Array array)
            {
                Type et = type.GetElementType();
                Array na = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopyValue(array.GetValue(i), et, map, depth + 1, out object e))
                        na.SetValue(e, i);
                copied = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    nl.Add(TryCopyValue(item, et, map, depth + 1, out object e) ? e : null);
                copied = nl;
                return true;
            }
            // Every struct is copied by value here, marked [Serializable] or not, unlike Unity,
            // which does not serialize a custom struct that lacks [Serializable], so its copy
            // keeps what the constructor gave.
            if (type.IsValueType)
            {
                // A [Serializable] struct's references into the copied hierarchy point at the copies too.
                if (type.IsDefined(typeof(SerializableAttribute), false))
                {
                    object boxed = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(value);
                    CopyFields(value, boxed, map, depth + 1);
                    copied = boxed;
                }
                return true;
            }
            // The copy is made as the value's own type, so a subclass held in a field declared as
            // its base class stays that subclass, unlike Unity, which without SerializeReference
            // rebuilds it as the declared type.
            if (IsSerializableClass(type))
            {
                object nc = Activator.CreateInstance(type, true);
                CopyFields(value, nc, map, depth + 1);
                copied = nc;
                return true;
            }
            return false;
        }
    }
}
