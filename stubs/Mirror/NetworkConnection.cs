// Stand-in for the networking library Mirror's connections: the server's connection to one client
// (NetworkConnectionToClient: id, address, player, owned and observed objects) and the client's connection to
// the server. Send packs a message as its 2-byte id and its fields and hands it to the transport.
using System.Collections.Generic;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isAuthenticated;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        public readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();

        protected NetworkConnection(int connectionId)
        {
            this.connectionId = connectionId;
        }

        public void Send<T>(T message, int channelId = Channels.Reliable) where T : struct, NetworkMessage
        {
            var writer = new NetworkWriter();
            MessagePacking.Pack(message, writer);
            SendBytes(writer, channelId);
        }

        internal abstract void SendBytes(NetworkWriter writer, int channelId);

        public abstract void Disconnect();

        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public readonly string address;
        /// <summary>The spawned objects this connection has been sent (it is among their observers).</summary>
        internal readonly HashSet<NetworkIdentity> observing = new HashSet<NetworkIdentity>();

        public NetworkConnectionToClient(int networkConnectionId, string clientAddress = "localhost") : base(networkConnectionId)
        {
            address = clientAddress;
        }

        internal override void SendBytes(NetworkWriter writer, int channelId)
            => Transport.active?.ServerSend(connectionId, writer.ToArraySegment(), channelId);

        /// <summary>Closes the connection; the server's disconnect handling follows when the transport reports it.</summary>
        public override void Disconnect()
        {
            isReady = false;
            Transport.active?.ServerDisconnect(connectionId);
        }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }

        public string address => NetworkClient.serverAddress;

        internal override void SendBytes(NetworkWriter writer, int channelId)
            => Transport.active?.ClientSend(writer.ToArraySegment(), channelId);

        public override void Disconnect() => NetworkClient.Disconnect();
    }

    /// <summary>Stand-in helper: a message on the wire is its id (ushort) followed by its fields.</summary>
    internal static class MessagePacking
    {
        public static void Pack<T>(T message, NetworkWriter writer) where T : struct, NetworkMessage
        {
            writer.WriteUShort(NetworkMessageId<T>.Id);
            writer.Write(message);
        }

        /// <summary>A registered handler: reads the message from the reader and runs the callback.</summary>
        internal delegate void Handler(NetworkConnection connection, NetworkReader reader);

        private static readonly HashSet<ushort> unknownIds = new HashSet<ushort>();

        /// <summary>Reads a message's id and runs its handler; an unknown id is reported once.</summary>
        internal static void Dispatch(Dictionary<ushort, Handler> handlers, NetworkConnection connection, System.ArraySegment<byte> data)
        {
            var reader = new NetworkReader(data);
            ushort id = reader.Remaining >= 2 ? reader.ReadUShort() : (ushort)0;
            if (!handlers.TryGetValue(id, out Handler handler))
            {
                if (unknownIds.Add(id))
                    UnityEngine.Debug.LogWarning("Mirror: no handler for message " + MessageName(id) + " (from " + connection + ")");
                return;
            }
            try
            {
                handler(connection, reader);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        private static string MessageName(ushort id)
        {
            foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                System.Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (System.Type t in types)
                    if (t != null && t.IsValueType && typeof(NetworkMessage).IsAssignableFrom(t) && (ushort)StableHash.Of(t.FullName) == id)
                        return t.FullName;
            }
            return "id " + id;
        }

        internal static Handler Wrap<T, TConnection>(System.Action<TConnection, T> callback)
            where T : struct, NetworkMessage
            where TConnection : NetworkConnection
            => (connection, reader) =>
            {
                T message = reader.Read<T>();
                callback((TConnection)connection, message);
            };
    }
}
