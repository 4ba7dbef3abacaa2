// Stand-in for the networking library Mirror's SimpleWebTransport: real WebSockets
// (System.Net.WebSockets). The server is a TcpListener on bindAddress:port that answers the
// WebSocket handshake on any path; the client is a ClientWebSocket to ws://address:port/ (wss when
// clientUseWss), where an address of the form "host/path" becomes ws://host:port/path and an
// address with a scheme is used as it is. Each message is one binary frame (text frames are
// accepted too). Network threads only queue what they receive; the callbacks run on the main
// thread from ClientEarlyUpdate/ServerEarlyUpdate. The server side has no TLS.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace Mirror.SimpleWeb
{
    public class SimpleWebTransport : Transport
    {
        public bool sslEnabled;
        public bool clientUseWss;
        /// <summary>Stand-in: the address the server listens on.</summary>
        public string bindAddress = "127.0.0.1";
        public int maxMessageSize = 16 * 1024 * 1024;

        private enum Kind { Connected, Data, Error, Disconnected }

        private struct Event
        {
            public Kind kind;
            public int connectionId;
            public byte[] data;
            public TransportError error;
            public string reason;
        }

        /// <summary>One open websocket: its outgoing queue (null = close) and its remote address.</summary>
        private sealed class Peer
        {
            public WebSocket socket;
            public string address;
            public readonly Channel<byte[]> outgoing = Channel.CreateUnbounded<byte[]>();
        }

        private sealed class ServerState
        {
            public TcpListener listener;
            public readonly CancellationTokenSource cancel = new CancellationTokenSource();
            public readonly ConcurrentDictionary<int, Peer> peers = new ConcurrentDictionary<int, Peer>();
            public readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
            public int nextId;
        }

        private sealed class ClientState
        {
            public Peer peer;
            public volatile bool connected;
            public volatile bool finished;
            public readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        }

        private ServerState server;
        private ClientState client;

        public override bool Available() => true;

        #region Client

        public override bool ClientConnected() => client != null && client.connected;

        public override void ClientConnect(string address)
        {
            if (client != null && !client.finished)
            {
                Debug.LogWarning("SimpleWebTransport: the client is already connecting or connected");
                return;
            }
            Uri uri;
            try
            {
                uri = BuildUri(address);
            }
            catch (Exception e)
            {
                var failed = new ClientState { finished = true };
                failed.events.Enqueue(new Event { kind = Kind.Error, error = TransportError.DnsResolve, reason = e.Message });
                failed.events.Enqueue(new Event { kind = Kind.Disconnected });
                client = failed;
                return;
            }
            var state = new ClientState();
            client = state;
            Task.Run(() => RunClientAsync(state, uri));
        }

        /// <summary>"host", "host:port", "host/path" or a full ws:// or wss:// address.</summary>
        public Uri BuildUri(string address)
        {
            if (address.StartsWith("ws://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("wss://", StringComparison.OrdinalIgnoreCase))
                return new Uri(address);
            int slash = address.IndexOf('/');
            string host = slash < 0 ? address : address.Substring(0, slash);
            string path = slash < 0 ? "/" : address.Substring(slash);
            if (!host.Contains(':'))
                host += ":" + port;
            return new Uri((clientUseWss ? "wss://" : "ws://") + host + path);
        }

        private async Task RunClientAsync(ClientState state, Uri uri)
        {
            var socket = new ClientWebSocket();
            try
            {
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                    await socket.ConnectAsync(uri, timeout.Token);
            }
            catch (Exception e)
            {
                state.events.Enqueue(new Event { kind = Kind.Error, error = ConnectError(e), reason = "Connect to " + uri + " failed: " + e.Message });
                state.events.Enqueue(new Event { kind = Kind.Disconnected });
                state.finished = true;
                socket.Dispose();
                return;
            }
            if (state.finished)
            {
                socket.Abort();
                socket.Dispose();
                state.events.Enqueue(new Event { kind = Kind.Disconnected });
                return;
            }
            state.peer = new Peer { socket = socket, address = uri.Host };
            state.connected = true;
            state.events.Enqueue(new Event { kind = Kind.Connected });
            _ = SendLoopAsync(state.peer);
            try
            {
                await ReceiveLoopAsync(state.peer, data => state.events.Enqueue(new Event { kind = Kind.Data, data = data }));
            }
            catch (Exception e)
            {
                state.events.Enqueue(new Event { kind = Kind.Error, error = TransportError.ConnectionClosed, reason = e.Message });
            }
            state.connected = false;
            state.finished = true;
            state.peer.outgoing.Writer.TryWrite(null);
            state.events.Enqueue(new Event { kind = Kind.Disconnected });
        }

        private static TransportError ConnectError(Exception e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                if (inner is OperationCanceledException || inner is TimeoutException)
                    return TransportError.Timeout;
                if (inner is SocketException se)
                    return se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData
                        ? TransportError.DnsResolve
                        : TransportError.Refused;
            }
            return TransportError.Unexpected;
        }

        public override void ClientSend(ArraySegment<byte> segment, int channelId = Channels.Reliable)
        {
            ClientState state = client;
            if (state == null || !state.connected)
            {
                Debug.LogWarning("SimpleWebTransport: the client is not connected; nothing sent");
                return;
            }
            // Mirror's SimpleWebTransport logs an error and sends nothing when a message is empty
            // or larger than maxMessageSize; this stub queues any segment, empty ones included,
            // and only the receiving side checks the size.
            state.peer.outgoing.Writer.TryWrite(segment.AsSpan().ToArray());
        }

        /// <summary>Closes the connection; OnClientDisconnected follows from ClientEarlyUpdate.</summary>
        public override void ClientDisconnect()
        {
            ClientState state = client;
            if (state == null || state.finished)
                return;
            if (state.peer != null)
                state.peer.outgoing.Writer.TryWrite(null);
            else
                state.finished = true;
        }

        public override void ClientEarlyUpdate()
        {
            ClientState state = client;
            while (state != null && client == state && state.events.TryDequeue(out Event e))
            {
                switch (e.kind)
                {
                    case Kind.Connected:
                        OnClientConnected?.Invoke();
                        break;
                    case Kind.Data:
                        OnClientDataReceived?.Invoke(new ArraySegment<byte>(e.data), Channels.Reliable);
                        break;
                    case Kind.Error:
                        OnClientError?.Invoke(e.error, e.reason);
                        break;
                    case Kind.Disconnected:
                        if (client == state)
                            client = null;
                        OnClientDisconnected?.Invoke();
                        break;
                }
            }
        }

        #endregion

        #region Server

        public override bool ServerActive() => server != null;

        public override void ServerStart()
        {
            if (server != null)
            {
                Debug.LogWarning("SimpleWebTransport: the server is already running");
                return;
            }
            if (sslEnabled)
                Debug.LogWarning("SimpleWebTransport: the stand-in's server has no TLS; it listens without it");
            var state = new ServerState { listener = new TcpListener(IPAddress.Parse(bindAddress), port) };
            state.listener.Start();
            server = state;
            Task.Run(() => AcceptLoopAsync(state));
        }

        private async Task AcceptLoopAsync(ServerState state)
        {
            while (!state.cancel.IsCancellationRequested)
            {
                TcpClient tcp;
                try
                {
                    tcp = await state.listener.AcceptTcpClientAsync(state.cancel.Token);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(state, tcp));
            }
        }

        private async Task ServeAsync(ServerState state, TcpClient tcp)
        {
            tcp.NoDelay = true;
            NetworkStream stream = tcp.GetStream();
            WebSocket socket;
            try
            {
                string key = await ReadHandshakeKeyAsync(stream);
                if (key == null)
                {
                    tcp.Dispose();
                    return;
                }
                string accept = System.Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                await stream.WriteAsync(response, 0, response.Length);
                socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true, KeepAliveInterval = TimeSpan.FromSeconds(20) });
            }
            catch (Exception)
            {
                tcp.Dispose();
                return;
            }
            var remote = (IPEndPoint)tcp.Client.RemoteEndPoint;
            var peer = new Peer { socket = socket, address = (remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address).ToString() };
            int id = Interlocked.Increment(ref state.nextId);
            state.peers[id] = peer;
            state.events.Enqueue(new Event { kind = Kind.Connected, connectionId = id });
            Task sending = SendLoopAsync(peer);
            try
            {
                await ReceiveLoopAsync(peer, data => state.events.Enqueue(new Event { kind = Kind.Data, connectionId = id, data = data }));
            }
            catch (Exception)
            {
                // a reset or an aborted socket ends the connection like a close
            }
            peer.outgoing.Writer.TryWrite(null);
            state.peers.TryRemove(id, out _);
            state.events.Enqueue(new Event { kind = Kind.Disconnected, connectionId = id });
            // The client's close frame is answered before the socket goes.
            await sending;
            tcp.Dispose();
        }

        /// <summary>Reads the HTTP upgrade request; returns its Sec-WebSocket-Key, or null.</summary>
        private static async Task<string> ReadHandshakeKeyAsync(NetworkStream stream)
        {
            var request = new MemoryStream();
            var one = new byte[1];
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                while (request.Length < 16384)
                {
                    if (await stream.ReadAsync(one.AsMemory(), timeout.Token) == 0)
                        return null;
                    request.WriteByte(one[0]);
                    if (request.Length >= 4 && request.GetBuffer()[request.Length - 1] == '\n' && request.GetBuffer()[request.Length - 3] == '\n')
                        break;
                }
            }
            foreach (string line in Encoding.ASCII.GetString(request.ToArray()).Split("\r\n"))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase))
                    return line.Substring(colon + 1).Trim();
            }
            return null;
        }

        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable)
        {
            // As in ClientSend, there is no check for an empty or oversized message before it is
            // queued, unlike Mirror, which refuses such a message with an error.
            if (server != null && server.peers.TryGetValue(connectionId, out Peer peer))
                peer.outgoing.Writer.TryWrite(segment.AsSpan().ToArray());
        }

        /// <summary>Closes one connection; OnServerDisconnected follows from ServerEarlyUpdate.</summary>
        public override void ServerDisconnect(int connectionId)
        {
            if (server != null && server.peers.TryGetValue(connectionId, out Peer peer))
                peer.outgoing.Writer.TryWrite(null);
        }

        public override string ServerGetClientAddress(int connectionId)
            => server != null && server.peers.TryGetValue(connectionId, out Peer peer) ? peer.address : "";

        public override void ServerEarlyUpdate()
        {
            ServerState state = server;
            while (state != null && server == state && state.events.TryDequeue(out Event e))
            {
                switch (e.kind)
                {
                    case Kind.Connected:
                        OnServerConnected?.Invoke(e.connectionId);
                        break;
                    case Kind.Data:
                        OnServerDataReceived?.Invoke(e.connectionId, new ArraySegment<byte>(e.data), Channels.Reliable);
                        break;
                    case Kind.Error:
                        OnServerError?.Invoke(e.connectionId, e.error, e.reason);
                        break;
                    case Kind.Disconnected:
                        OnServerDisconnected?.Invoke(e.connectionId);
                        break;
                }
            }
        }

        public override void ServerStop()
        {
            ServerState state = server;
            if (state == null)
                return;
            server = null;
            state.cancel.Cancel();
            state.listener.Stop();
            foreach (Peer peer in state.peers.Values)
                peer.outgoing.Writer.TryWrite(null);
        }

        #endregion

        public override void Shutdown()
        {
            ServerStop();
            ClientDisconnect();
        }

        /// <summary>Sends the queued messages one at a time; a null entry closes the socket.</summary>
        private static async Task SendLoopAsync(Peer peer)
        {
            WebSocket socket = peer.socket;
            try
            {
                await foreach (byte[] data in peer.outgoing.Reader.ReadAllAsync())
                {
                    if (data == null)
                        break;
                    await socket.SendAsync(data, WebSocketMessageType.Binary, true, CancellationToken.None);
                }
                peer.outgoing.Writer.TryComplete();
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                {
                    using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token);
                }
            }
            catch (Exception)
            {
                socket.Abort();
                return;
            }
            // A peer that does not answer the close frame is cut off.
            for (int waited = 0; waited < 2000 && socket.State != WebSocketState.Closed; waited += 50)
                await Task.Delay(50);
            if (socket.State != WebSocketState.Closed)
                socket.Abort();
        }

        private async Task ReceiveLoopAsync(Peer peer, Action<byte[]> received)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            WebSocket socket = peer.socket;
            while (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseSent)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                    return;
                message.Write(buffer, 0, result.Count);
                if (message.Length > maxMessageSize)
                    throw new InvalidDataException("message larger than maxMessageSize");
                if (result.EndOfMessage)
                {
                    received(message.ToArray());
                    message.SetLength(0);
                }
            }
        }
    }
}
