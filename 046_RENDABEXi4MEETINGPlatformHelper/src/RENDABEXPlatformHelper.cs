using System;
using System.Linq;
using RENDABEX.I4.Deeplinking;
using UnityEngine;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.PlatformHelper
{
    /// <summary>
    /// What kind of program is running, from the engine's platform and XR state and the
    /// program's start options.
    /// </summary>
    public static class RENDABEXPlatformHelper
    {
        public static bool IsEditor => Application.isEditor;

        public static bool IsDevelopmentBuild => Debug.isDebugBuild;

        public static bool IsWebGL => Application.platform == RuntimePlatform.WebGLPlayer;

        /// <summary>
        /// An XR headset is active.
        /// </summary>
        public static bool IsVR => XRSettings.enabled;

        public static bool IsMobilePlatform => Application.isMobilePlatform;

        /// <summary>
        /// The dedicated server: a server build, or a player started without graphics.
        /// </summary>
        public static bool IsServerPlatform => Application.platform == RuntimePlatform.LinuxServer || Application.platform == RuntimePlatform.WindowsServer
            || Application.platform == RuntimePlatform.OSXServer || Application.isBatchMode;

        public static bool IsDesktopPlatform => !IsServerPlatform && (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor);

        /// <summary>
        /// The Quarerex edition: chosen by the start option -quarerex or by edition=quarerex in
        /// the link the program was opened with.
        /// </summary>
        public static bool IsQuarerex
        {
            get
            {
                if (Environment.GetCommandLineArgs().Any(a => string.Equals(a.TrimStart('-'), "quarerex", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
                Uri link = DeeplinkHandler.ReadUriFromDeepLink();
                return link != null && link.Query.TrimStart('?').Split('&').Any(p => string.Equals(p, "edition=quarerex", StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
