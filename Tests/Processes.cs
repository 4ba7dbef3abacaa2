/*
 * Starts .NET programs through the dotnet host in a per-run data folder and collects every line
 * they print, on both output and error, into one concurrent queue filled by the asynchronous read
 * handlers. Tests poll that queue through WaitForLine or read it whole through Output.
 * StartService retries while the fixed ports are still taken by an earlier run. StartServer adds
 * fixed server switches. Dispose kills the whole process tree before releasing the handle.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A program the tests start beside themselves (the meeting service, the dedicated server),
    /// with its output kept so that a test can wait for a line.
    /// </summary>
    public sealed class ChildProcess : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Written from the process's output and error handlers on thread-pool threads while tests
        /// enumerate it, which is why it is a concurrent queue. It is never cleared, so it holds
        /// every line since the start.
        /// </summary>
        private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

        private ChildProcess(Process process)
        {
            this.process = process;
        }

        public static string RepoRoot
        {
            get
            {
                // Walks up from the test binaries' folder until one holds Assembly-CSharp.csproj.
                // Path.GetDirectoryName returns null above the filesystem root, so the result is
                // null when no ancestor holds that file.
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// For example, ProgramPath("Host", "Host.dll") gives
        /// &lt;root&gt;/Host/bin/Debug/net10.0/Host.dll, the Debug output of that project.
        /// </summary>
        public static string ProgramPath(string project, string assembly)
            => Path.Combine(RepoRoot, project, "bin", "Debug", "net10.0", assembly);

        public static ChildProcess Start(string dll, string arguments, string dataRoot)
        {
            // Created first because it is also the child's working directory, which must exist
            // before Process.Start.
            Directory.CreateDirectory(dataRoot);
            // The dll path is quoted so that a repository path with spaces stays one argument.
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
            {
                WorkingDirectory = dataRoot,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // ProcessStartInfo.Environment starts as a copy of this process's environment, so
            // variables the caller sets just before Start, such as ENGINE_QUIET, reach the child
            // too.
            info.Environment["ENGINE_DATA_ROOT"] = dataRoot;
            var child = new ChildProcess(Process.Start(info));
            // Handlers are attached before BeginOutputReadLine and BeginErrorReadLine, and nothing
            // is read until those calls, so no early line is lost. A null Data marks the end of a
            // stream and is skipped.
            child.process.OutputDataReceived += (s, e) => { if (e.Data != null) child.lines.Enqueue(e.Data); };
            child.process.ErrorDataReceived += (s, e) => { if (e.Data != null) child.lines.Enqueue(e.Data); };
            child.process.BeginOutputReadLine();
            child.process.BeginErrorReadLine();
            return child;
        }

        /// <summary>The meeting service on this machine's usual ports, with the users and meetings given.</summary>
        public static ChildProcess StartService(string dataRoot, string arguments)
        {
            // Each try waits up to 30 s for either the ready line or a port conflict, and counts
            // as started only if the ready line is there. A conflict is retried every 2 s. The 120
            // s limit is only checked after a failed try, so the whole call can run somewhat
            // longer.
            var watch = Stopwatch.StartNew();
            while (true)
            {
                ChildProcess service = Start(ProgramPath("stubs/MeetingService", "MeetingService.dll"), arguments, dataRoot);
                if (service.WaitForLine(l => l.StartsWith("MeetingService ready") || l.Contains("Address already in use"), 30)
                    && service.lines.Any(l => l.StartsWith("MeetingService ready")))
                {
                    return service;
                }
                string output = service.Output;
                service.Dispose();
                // The ports are fixed by the client's code: wait while another run still holds them.
                if (!output.Contains("Address already in use") || watch.Elapsed.TotalSeconds > 120)
                {
                    throw new InvalidOperationException("The meeting service did not start:\n" + output);
                }
                Thread.Sleep(2000);
            }
        }

        /// <summary>The dedicated server (the host program's server mode) linked to the meeting service.</summary>
        public static ChildProcess StartServer(string dataRoot, string arguments = "")
        {
            ChildProcess server = Start(ProgramPath("Host", "Host.dll"),
                "-server -noSecure -mirrorPort 7777 -serverID S1 -webSocketServer 127.0.0.1:7778 " + arguments, dataRoot);
            return server;
        }

        /// <summary>
        /// A snapshot in arrival order, with output and error lines mixed as they came.
        /// </summary>
        public string Output => string.Join("\n", lines);

        public bool HasExited => process.HasExited;

        /// <summary>
        /// Rescans the whole queue every 50 ms, so a line printed before the call also matches. The
        /// call returns false once the time is up, even if the process has already exited.
        /// </summary>
        public bool WaitForLine(Func<string, bool> match, float seconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (lines.Any(match))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    // Kill(true) also ends the child's own children. The wait gives them up to 5 s
                    // to go before the handle is released.
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
