// Stand-in for the networking library Mirror's NetworkBehaviour: the base of networked scripts.
// Roles come from the object's NetworkIdentity. [SyncVar] fields are found by reflection; each
// frame the server compares their values with the last ones sent and sends the changed ones (the
// clients then set them and call the hook with old and new value); SyncList/SyncDictionary fields
// send their operations. [Command]/[ClientRpc]/[TargetRpc] methods are rewritten by the post-build
// weaver (stubs/Mirror/Weaver) into calls of Send*Internal; the receiving side runs the moved body,
// "UserCode_<name>", by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// Imitates Mirror's NetworkBehaviour, with reflection in place of woven serialization. The
    /// field lists are cached per type. SyncVar values are compared by Equals with the last copy
    /// written, instead of being tracked with dirty bits. Remote calls are matched by a hash of
    /// "Type:UserCode_Name" and carry their arguments as an object array. The class has no
    /// syncInterval, syncMode or syncDirection, so WriteChanges writes every changed value each
    /// time it is called.
    /// </summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity identity;
        private SyncMeta meta;
        private object[] lastSent;
        private SyncObject[] syncObjects;

        internal int ComponentIndex;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (identity == null)
                    identity = GetComponentInParent<NetworkIdentity>(true);
                return identity;
            }
        }

        public uint netId => netIdentity == null ? 0 : netIdentity.netId;
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool isOwned => netIdentity != null && netIdentity.isOwned;
        public NetworkConnectionToClient connectionToClient => netIdentity == null ? null : netIdentity.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }

        /// <summary>What the weaver generates for a SyncVar's property setter; the stand-in finds changes itself.</summary>
        public void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged)
        {
            // Only assigns: dirtyBit and OnChanged are ignored, so setting a SyncVar through this
            // setter never calls its hook. Mirror's setter skips equal values, marks the dirty bit
            // and calls the hook on a host. Here changes are found later, when WriteChanges
            // compares the field with lastSent.
            field = value;
        }

        #region SyncVars and SyncObjects

        /// <summary>The [SyncVar] fields (base class first, in declaration order), their hooks, and the SyncObject fields.</summary>
        private sealed class SyncMeta
        {
            public FieldInfo[] vars;
            public MethodInfo[] hooks;
            public FieldInfo[] objects;

            private static readonly Dictionary<Type, SyncMeta> cache = new Dictionary<Type, SyncMeta>();

            public static SyncMeta Of(Type type)
            {
                lock (cache)
                {
                    if (cache.TryGetValue(type, out SyncMeta found))
                        return found;
                    var chain = new List<Type>();
                    for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                        chain.Insert(0, t);
                    FieldInfo[] fields = chain
                        .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .OrderBy(f => f.MetadataToken))
                        .ToArray();
                    var meta = new SyncMeta
                    {
                        vars = fields.Where(f => f.IsDefined(typeof(SyncVarAttribute))).ToArray(),
                        objects = fields.Where(f => typeof(SyncObject).IsAssignableFrom(f.FieldType)).ToArray()
                    };
                    meta.hooks = meta.vars.Select(f => FindHook(type, f)).ToArray();
                    cache[type] = meta;
                    return meta;
                }
            }

            private static MethodInfo FindHook(Type type, FieldInfo field)
            {
                string hook = field.GetCustomAttribute<SyncVarAttribute>().hook;
                if (string.IsNullOrEmpty(hook))
                    return null;
                for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == hook && x.GetParameters().Length == 2);
                    if (m != null)
                        return m;
                }
                // A missing hook is a weaver error in Mirror. Here it is only logged, once per
                // type since SyncMeta is cached, and the SyncVar still syncs, just without a hook.
                Debug.LogError("Mirror: SyncVar hook " + hook + "(old, new) not found in " + type);
                return null;
            }
        }

        internal void InitSyncState()
        {
            if (meta != null)
                return;
            meta = SyncMeta.Of(GetType());
            lastSent = new object[meta.vars.Length];
            syncObjects = meta.objects.Select(f => f.GetValue(this) as SyncObject).ToArray();
            foreach (SyncObject so in syncObjects)
                if (so != null)
                    so.owner = this;
        }

        internal void WriteFullState(NetworkWriter writer)
        {
            InitSyncState();
            for (int i = 0; i < meta.vars.Length; i++)
            {
                object value = meta.vars[i].GetValue(this);
                ValueSerializer.Write(writer, meta.vars[i].FieldType, value);
                lastSent[i] = value;
            }
            foreach (SyncObject so in syncObjects)
            {
                if (so == null)
                    continue;
                so.WriteAll(writer);
                so.ClearChanges();
            }
        }

        internal void ReadFullState(NetworkReader reader)
        {
            InitSyncState();
            for (int i = 0; i < meta.vars.Length; i++)
                SetSyncVar(i, ValueSerializer.Read(reader, meta.vars[i].FieldType));
            foreach (SyncObject so in syncObjects)
                so?.ReadAll(reader);
        }

        internal void WriteChanges(ref NetworkWriter writer)
        {
            if (meta == null)
                return;
            for (int i = 0; i < meta.vars.Length; i++)
            {
                object value = meta.vars[i].GetValue(this);
                if (Equals(value, lastSent[i]))
                    continue;
                lastSent[i] = value;
                writer ??= new NetworkWriter();
                WriteChangeHeader(writer, 0, i);
                writer.WriteBlock(w => ValueSerializer.Write(w, meta.vars[i].FieldType, value));
            }
            for (int i = 0; i < syncObjects.Length; i++)
            {
                SyncObject so = syncObjects[i];
                if (so == null || !so.HasChanges)
                    continue;
                writer ??= new NetworkWriter();
                WriteChangeHeader(writer, 1, i);
                writer.WriteBlock(so.WriteChanges);
                so.ClearChanges();
            }
        }

        private void WriteChangeHeader(NetworkWriter writer, byte kind, int index)
        {
            writer.WriteByte((byte)ComponentIndex);
            writer.WriteByte(kind);
            writer.WriteByte((byte)index);
        }

        internal void ReadChange(byte kind, byte index, NetworkReader reader)
        {
            InitSyncState();
            if (kind == 0)
                SetSyncVar(index, ValueSerializer.Read(reader, meta.vars[index].FieldType));
            else
                syncObjects[index]?.ReadChanges(reader);
        }

        /// <summary>On a client: sets the field and calls its hook with (old, new) if the value changed.</summary>
        private void SetSyncVar(int index, object value)
        {
            FieldInfo field = meta.vars[index];
            object old = field.GetValue(this);
            field.SetValue(this, value);
            MethodInfo hook = meta.hooks[index];
            if (hook == null || Equals(old, value))
                return;
            try
            {
                hook.Invoke(this, new[] { old, value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }

        #endregion

        #region Remote calls

        /// <summary>Woven into a [Command] method: sends its arguments to the server, which runs the moved body.</summary>
        protected void SendCommandInternal(string functionKey, object[] args, bool requiresAuthority, int channelId)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command " + Display(functionKey) + " called on " + name + " without an active client.");
                return;
            }
            if (!NetworkClient.ready)
            {
                Debug.LogWarning("Command " + Display(functionKey) + " on " + name + " not sent: the client is not ready.");
                return;
            }
            if (requiresAuthority && !isOwned)
            {
                Debug.LogWarning("Command " + Display(functionKey) + " called on " + name + " without authority.");
                return;
            }
            RemoteCall call = RemoteCall.Find(GetType(), functionKey);
            if (call == null)
                return;
            NetworkClient.Send(new CommandMessage
            {
                netId = netId,
                componentIndex = (byte)ComponentIndex,
                functionHash = call.hash,
                payload = call.WriteArgs(args)
            }, channelId);
        }

        /// <summary>Woven into a [ClientRpc] method: runs the moved body on every ready client that observes the object.</summary>
        protected void SendRPCInternal(string functionKey, object[] args, bool includeOwner, int channelId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function " + Display(functionKey) + " called on " + name + " without an active server.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc " + Display(functionKey) + " called on un-spawned object: " + name);
                return;
            }
            RpcMessage message = RpcFor(functionKey, args);
            foreach (NetworkConnectionToClient conn in netIdentity.observers.Values.ToList())
                if (conn.isReady && (includeOwner || conn != connectionToClient))
                    conn.Send(message, channelId);
        }

        /// <summary>Woven into a [TargetRpc] method: runs the moved body on one client (the owner's when conn is null).</summary>
        protected void SendTargetRPCInternal(NetworkConnection conn, string functionKey, object[] args, int channelId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("TargetRPC " + Display(functionKey) + " called on " + name + " without an active server.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning("TargetRpc " + Display(functionKey) + " called on un-spawned object: " + name);
                return;
            }
            conn ??= connectionToClient;
            if (conn == null)
            {
                Debug.LogError("TargetRPC " + Display(functionKey) + " on " + name + " was given a null connection and the object has no owner.");
                return;
            }
            conn.Send(RpcFor(functionKey, args), channelId);
        }

        /// <summary>"Ns.Type:UserCode_CmdX" as "Ns.Type.CmdX" for messages.</summary>
        private static string Display(string functionKey) => functionKey.Replace(":UserCode_", ".");

        private RpcMessage RpcFor(string functionKey, object[] args)
        {
            RemoteCall call = RemoteCall.Find(GetType(), functionKey);
            return new RpcMessage
            {
                netId = netId,
                componentIndex = (byte)ComponentIndex,
                functionHash = call?.hash ?? 0,
                payload = call?.WriteArgs(args) ?? default
            };
        }

        /// <summary>Runs a received call's moved body; NetworkConnection parameters get the connection it came over.</summary>
        internal void InvokeRemote(ushort hash, ArraySegment<byte> payload, NetworkConnection from, bool isCommand)
        {
            RemoteCall call = RemoteCall.Find(GetType(), hash);
            if (call == null || (call.kind == typeof(CommandAttribute)) != isCommand)
            {
                Debug.LogWarning("Mirror: no " + (isCommand ? "Command" : "Rpc") + " with hash " + hash + " on " + GetType().Name);
                return;
            }
            if (isCommand && call.requiresAuthority && netIdentity.connectionToClient != from)
            {
                Debug.LogWarning("Command " + call.method.Name.Substring(9) + " received for " + name + " from " + from + ", which does not own it.");
                return;
            }
            object[] args = call.ReadArgs(new NetworkReader(payload), from);
            try
            {
                call.method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }

        /// <summary>A woven method's moved body "UserCode_…", found by its key "Type:UserCode_…" or by the key's 16-bit hash.</summary>
        private sealed class RemoteCall
        {
            public MethodInfo method;
            public ParameterInfo[] parameters;
            public Type kind;
            public bool requiresAuthority;
            public ushort hash;

            private static readonly Dictionary<Type, List<RemoteCall>> cache = new Dictionary<Type, List<RemoteCall>>();
            private static readonly Dictionary<Type, Dictionary<string, RemoteCall>> byKey = new Dictionary<Type, Dictionary<string, RemoteCall>>();

            private static List<RemoteCall> Of(Type type, out Dictionary<string, RemoteCall> keys)
            {
                lock (cache)
                {
                    if (!cache.TryGetValue(type, out List<RemoteCall> calls))
                    {
                        calls = new List<RemoteCall>();
                        keys = new Dictionary<string, RemoteCall>();
                        for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                        {
                            string typeKey = (t.IsGenericType ? t.GetGenericTypeDefinition() : t).FullName;
                            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            {
                                if (!m.Name.StartsWith("UserCode_"))
                                    continue;
                                Attribute attribute = m.GetCustomAttributes().FirstOrDefault(a => a is CommandAttribute || a is ClientRpcAttribute || a is TargetRpcAttribute);
                                if (attribute == null)
                                    continue;
                                string key = typeKey + ":" + m.Name;
                                var call = new RemoteCall
                                {
                                    method = m,
                                    parameters = m.GetParameters(),
                                    kind = attribute.GetType(),
                                    requiresAuthority = (attribute as CommandAttribute)?.requiresAuthority ?? false,
                                    hash = (ushort)StableHash.Of(key)
                                };
                                calls.Add(call);
                                keys[key] = call;
                            }
                        }
                        cache[type] = calls;
                        byKey[type] = keys;
                    }
                    keys = byKey[type];
                    return calls;
                }
            }

            public static RemoteCall Find(Type type, string key)
            {
                Of(type, out Dictionary<string, RemoteCall> keys);
                if (keys.TryGetValue(key, out RemoteCall call))
                    return call;
                Debug.LogError("Mirror: " + key + " not found on " + type + "; was Assembly-CSharp woven?");
                return null;
            }

            public static RemoteCall Find(Type type, ushort hash) => Of(type, out _).FirstOrDefault(c => c.hash == hash);

            private static bool IsConnection(ParameterInfo p) => typeof(NetworkConnection).IsAssignableFrom(p.ParameterType);

            public ArraySegment<byte> WriteArgs(object[] args)
            {
                var writer = new NetworkWriter();
                for (int i = 0; i < parameters.Length; i++)
                    if (!IsConnection(parameters[i]))
                        ValueSerializer.Write(writer, parameters[i].ParameterType, args[i]);
                return writer.ToArraySegment();
            }

            public object[] ReadArgs(NetworkReader reader, NetworkConnection from)
            {
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    args[i] = IsConnection(parameters[i])
                        ? (type.IsInstanceOfType(from) ? from : null)
                        : ValueSerializer.Read(reader, type);
                }
                return args;
            }
        }

        #endregion
    }
}
