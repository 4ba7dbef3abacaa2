// Stand-in for the networking library Mirror: the message interface, the library's own messages
// (the fields the project's Mirror.GeneratedNetworkCode reads and writes), message ids by type,
// channels, error and quality enums, and the attributes that mark networked members.
using System;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public enum TransportError : byte { DnsResolve, Refused, Timeout, Congestion, InvalidReceive, InvalidSend, ConnectionClosed, Unexpected }

    public enum ConnectionQuality : byte { ESTIMATING, POOR, FAIR, GOOD, EXCELLENT }

    public enum PlayerSpawnMethod { Random, RoundRobin }

    public enum NetworkManagerMode { Offline, ServerOnly, ClientOnly, Host }

    /// <summary>WebSockets carry everything reliably and in order; the ids are kept for the callers.</summary>
    public static class Channels
    {
        public const int Reliable = 0;
        public const int Unreliable = 1;
        public const int DefaultReliable = 0;
        public const int DefaultUnreliable = 1;
    }

    public struct TimeSnapshotMessage : NetworkMessage { }

    public struct ReadyMessage : NetworkMessage { }

    public struct NotReadyMessage : NetworkMessage { }

    public struct AddPlayerMessage : NetworkMessage { }

    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
        public SceneOperation sceneOperation;
        public bool customHandling;
    }

    public struct CommandMessage : NetworkMessage
    {
        public uint netId;
        public byte componentIndex;
        public ushort functionHash;
        public ArraySegment<byte> payload;
    }

    public struct RpcMessage : NetworkMessage
    {
        public uint netId;
        public byte componentIndex;
        public ushort functionHash;
        public ArraySegment<byte> payload;
    }

    public struct SpawnMessage : NetworkMessage
    {
        public uint netId;
        public bool isLocalPlayer;
        public bool isOwner;
        public ulong sceneId;
        public uint assetId;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public ArraySegment<byte> payload;
    }

    public struct ChangeOwnerMessage : NetworkMessage
    {
        public uint netId;
        public bool isOwner;
        public bool isLocalPlayer;
    }

    public struct ObjectSpawnStartedMessage : NetworkMessage { }

    public struct ObjectSpawnFinishedMessage : NetworkMessage { }

    public struct ObjectDestroyMessage : NetworkMessage
    {
        public uint netId;
    }

    public struct ObjectHideMessage : NetworkMessage
    {
        public uint netId;
    }

    public struct EntityStateMessage : NetworkMessage
    {
        public uint netId;
        public ArraySegment<byte> payload;
    }

    public struct NetworkPingMessage : NetworkMessage
    {
        public double localTime;
    }

    public struct NetworkPongMessage : NetworkMessage
    {
        public double localTime;
    }

    /// <summary>A NetworkBehaviour sent by reference: its object's net id and its index there.</summary>
    public struct NetworkBehaviourSyncVar
    {
        public uint netId;
        public byte componentIndex;

        public NetworkBehaviourSyncVar(uint netId, int componentIndex)
        {
            this.netId = netId;
            this.componentIndex = (byte)componentIndex;
        }
    }

    /// <summary>A message's id on the wire: a stable hash of its full type name, the same in every process.</summary>
    public static class NetworkMessageId<T> where T : struct, NetworkMessage
    {
        public static readonly ushort Id = (ushort)StableHash.Of(typeof(T).FullName);
    }

    internal static class StableHash
    {
        /// <summary>FNV-1a over the UTF-16 code units; never 0.</summary>
        public static uint Of(string text)
        {
            uint hash = 2166136261;
            foreach (char c in text)
                hash = (hash ^ c) * 16777619;
            return hash == 0 ? 1u : hash;
        }

        public static ulong Of64(string text)
        {
            ulong hash = 14695981039346656037;
            foreach (char c in text)
                hash = (hash ^ c) * 1099511628211;
            return hash == 0 ? 1ul : hash;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    /// <summary>Called on a client, the post-build weaver makes the body run on the server.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
        public int channel = Channels.Reliable;
        public bool requiresAuthority = true;
    }

    /// <summary>Called on the server, the post-build weaver makes the body run on every ready client.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
        public int channel = Channels.Reliable;
        public bool includeOwner = true;
    }

    /// <summary>Called on the server, the body runs on one client: the first parameter's connection, else the owner's.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TargetRpcAttribute : Attribute
    {
        public int channel = Channels.Reliable;
    }

    /// <summary>Marks a method meant for the server only; the stand-in does not add a guard.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ServerAttribute : Attribute { }
}
