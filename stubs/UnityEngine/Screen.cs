// Stand-in for the game engine's display and device settings: Screen, Resolution, QualitySettings
// and SystemInfo. They hold what is set; the host or a test may set what the device would report
// (screen size, resolutions, dpi). SystemInfo.deviceUniqueIdentifier is a stable id of this machine
// (a hash of /etc/machine-id, else of the host name).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        private static Rect? safeAreaValue;

        /// <summary>Stand-in setter: the window's size in pixels (SetResolution changes it too).</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        /// <summary>Stand-in setter: the display's current mode.</summary>
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        /// <summary>Stand-in setter: the display's modes.</summary>
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 800, height = 600, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>Stand-in setter: dots per inch.</summary>
        public static float dpi { get; set; } = 96f;

        public static int sleepTimeout { get; set; } = -2;

        /// <summary>The whole screen unless a test sets a smaller area.</summary>
        public static Rect safeArea
        {
            get => safeAreaValue ?? new Rect(0f, 0f, width, height);
            set => safeAreaValue = value;
        }

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        private static int level = -1;

        /// <summary>Stand-in setter: the quality levels of the project's settings.</summary>
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        /// <summary>The highest level until one is set.</summary>
        public static int GetQualityLevel() => level >= 0 && level < names.Length ? level : names.Length - 1;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (names.Length > 0)
                level = Math.Clamp(index, 0, names.Length - 1);
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        private static string uniqueId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueId == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                    if (seed.Length == 0)
                        seed = Environment.MachineName;
                    uniqueId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
                }
                return uniqueId;
            }
        }

        public static string deviceName => Environment.MachineName;

        /// <summary>Stand-in setter: what the device reports.</summary>
        public static string deviceModel { get; set; } = "PC";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
