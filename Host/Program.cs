using System;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the program the way the engine would: the dedicated server when the command line
    /// has -server (the options CommandLine reads), else the client, which reads a deep link given
    /// as "--url &lt;link&gt;". Runs frames until the program quits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            EngineLoop.BindToCurrentThread();
            bool server = args.Any(a => string.Equals(a.TrimStart('-'), "server", StringComparison.OrdinalIgnoreCase));
            if (server)
            {
                Application.platform = RuntimePlatform.LinuxServer;
                Application.isBatchMode = true;
                Scenes.StartServer();
            }
            else
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
                Scenes.StartClient();
            }
            while (!Application.QuitRequested)
            {
                EngineLoop.RunFrame();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                Thread.Sleep(1000 / fps);
            }
            EngineLoop.Reset();
            return Application.ExitCode;
        }
    }
}
