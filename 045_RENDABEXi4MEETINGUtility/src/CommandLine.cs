/*
 * Reads start options from the process arguments. The argument array is fetched once, IndexOf
 * finds the option, and TryGetString or TryGetSwitch reads what follows it. The public TryGet_
 * methods bind option names to these readers; each returns false when its option is absent or
 * unusable.
 */
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.Utility
{
    /// <summary>
    /// The program's start options. An option is written "-name value" or "-name" for a switch
    /// (also with "--"), names are not case sensitive; a switch may be followed by true or false.
    /// Options: -server, -batchmode, -developmentVersion, -noSecure, -noSSL, -noDebugServer,
    /// -noCaching, -logFile file, -logLevel 0..3, -mirrorPort port, -meetingID id, -serverID id,
    /// -domainName name, -webSocketServer address, -frameRate fps, -username name.
    /// </summary>
    public class CommandLine : RENDABEXSingleton<CommandLine>
    {
        /// <summary>
        /// Filled on first use; later reads see the same array.
        /// </summary>
        private string[] arguments;

        private string[] Arguments
        {
            get
            {
                if (arguments == null)
                {
                    arguments = Environment.GetCommandLineArgs();
                }
                return arguments;
            }
        }

        /// <summary>
        /// Starts at 1 because the first entry of Environment.GetCommandLineArgs is the program
        /// itself. Any number of leading dashes matches, so "--LogFile" finds logFile. Only the
        /// first occurrence counts.
        /// </summary>
        private int IndexOf(string name)
        {
            for (int i = 1; i < Arguments.Length; i++)
            {
                if (string.Equals(Arguments[i].TrimStart('-'), name, StringComparison.OrdinalIgnoreCase) && Arguments[i].StartsWith("-"))
                {
                    return i;
                }
            }
            return -1;
        }

        private bool TryGetString(string name, out string value)
        {
            value = null;
            int index = IndexOf(name);
            // The value must be the next argument and must not begin with '-'. For example,
            // "-logFile -server" gives false for logFile.
            if (index < 0 || index + 1 >= Arguments.Length || Arguments[index + 1].StartsWith("-"))
            {
                return false;
            }
            value = Arguments[index + 1];
            return true;
        }

        /// <summary>
        /// A present switch is true unless the next argument parses as a bool, matched without
        /// regard to case. "-noSSL False" gives false, while "-noSSL -server" gives true.
        /// </summary>
        private bool TryGetSwitch(string name, out bool value)
        {
            value = false;
            int index = IndexOf(name);
            if (index < 0)
            {
                return false;
            }
            value = true;
            if (index + 1 < Arguments.Length && bool.TryParse(Arguments[index + 1], out bool given))
            {
                value = given;
            }
            return true;
        }

        public bool TryGet_Server(out bool value) => TryGetSwitch("server", out value);
        public bool TryGet_Batchmode(out bool value) => TryGetSwitch("batchmode", out value);
        public bool TryGet_DevelopmentVersion(out bool value) => TryGetSwitch("developmentVersion", out value);
        public bool TryGet_NoSecure(out bool value) => TryGetSwitch("noSecure", out value);
        public bool TryGet_NoSSL(out bool value) => TryGetSwitch("noSSL", out value);
        public bool TryGet_NoDebugServer(out bool value) => TryGetSwitch("noDebugServer", out value);
        public bool TryGet_NoCaching(out bool value) => TryGetSwitch("noCaching", out value);
        public bool TryGet_LogFile(out string value) => TryGetString("logFile", out value);
        public bool TryGet_LogLevel(out string value) => TryGetString("logLevel", out value);
        public bool TryGet_MirrorPort(out string value) => TryGetString("mirrorPort", out value);
        public bool TryGet_MeetingID(out string value) => TryGetString("meetingID", out value);
        public bool TryGet_ServerID(out string value) => TryGetString("serverID", out value);
        public bool TryGet_DomainName(out string value) => TryGetString("domainName", out value);
        public bool TryGet_WebSocketServer(out string value) => TryGetString("webSocketServer", out value);
        public bool TryGet_Username(out string value) => TryGetString("username", out value);

        public bool TryGet_FrameRate(out int value)
        {
            // Stays 0 when the option is missing, and int.TryParse also leaves 0 for non-numeric
            // text. "-frameRate 60" gives true and 60.
            value = 0;
            return TryGetString("frameRate", out string text) && int.TryParse(text, out value);
        }
    }
}
