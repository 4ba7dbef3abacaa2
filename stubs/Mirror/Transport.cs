// Stand-in for the networking library Mirror's Transport: the base component that moves bytes for
// NetworkServer and NetworkClient. Received data and connect, disconnect and error events are
// handed over on the main thread only, from ClientEarlyUpdate/ServerEarlyUpdate.
using System;
using UnityEngine;

namespace Mirror
{
    public abstract class Transport : MonoBehaviour
    {
        /// <summary>The transport NetworkServer and NetworkClient use; NetworkManager sets it.</summary>
        public static Transport active;

        /// <summary>Stand-in: the port lives on the base class because the project sets Transport.port.</summary>
        public ushort port = 7778;

        public Action OnClientConnected;
        public Action<ArraySegment<byte>, int> OnClientDataReceived;
        public Action<TransportError, string> OnClientError;
        public Action OnClientDisconnected;

        public Action<int> OnServerConnected;
        public Action<int, ArraySegment<byte>, int> OnServerDataReceived;
        public Action<int, TransportError, string> OnServerError;
        public Action<int> OnServerDisconnected;

        public abstract bool Available();
        public abstract bool ClientConnected();
        public abstract void ClientConnect(string address);
        public abstract void ClientSend(ArraySegment<byte> segment, int channelId = Channels.Reliable);
        public abstract void ClientDisconnect();
        public abstract bool ServerActive();
        public abstract void ServerStart();
        public abstract void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable);
        public abstract void ServerDisconnect(int connectionId);
        public abstract string ServerGetClientAddress(int connectionId);
        public abstract void ServerStop();
        public abstract void Shutdown();

        /// <summary>Hands the client side's received data and events to the callbacks.</summary>
        public virtual void ClientEarlyUpdate() { }

        /// <summary>Hands the server side's received data and events to the callbacks.</summary>
        public virtual void ServerEarlyUpdate() { }

        public virtual void OnApplicationQuit() => Shutdown();

        protected virtual void OnDestroy() => Shutdown();
    }
}
