using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>
    /// The files the program fetches (models, bundles, media, audio), served over HTTP on this
    /// machine, optionally after a delay; counts the requests per path.
    /// </summary>
    internal sealed class MediaServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, (byte[] body, int delay)> files = new ConcurrentDictionary<string, (byte[], int)>();
        private readonly ConcurrentDictionary<string, int> requests = new ConcurrentDictionary<string, int>();

        /// <summary>The server's address, ending in "/".</summary>
        public readonly string Url;

        public MediaServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Serves a file at the path and gives its address.</summary>
        public string Put(string name, byte[] body, int delayMilliseconds = 0)
        {
            files[name] = (body, delayMilliseconds);
            return Url + name;
        }

        public string Put(string name, string text) => Put(name, Encoding.UTF8.GetBytes(text));

        /// <summary>How often the path was asked for, found or not.</summary>
        public int Count(string name) => requests.TryGetValue(name, out int n) ? n : 0;

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                if (files.TryGetValue(path, out var file))
                {
                    Thread.Sleep(file.delay);
                    context.Response.ContentLength64 = file.body.Length;
                    context.Response.OutputStream.Write(file.body);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                requests.AddOrUpdate(path, 1, (_, n) => n + 1);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
