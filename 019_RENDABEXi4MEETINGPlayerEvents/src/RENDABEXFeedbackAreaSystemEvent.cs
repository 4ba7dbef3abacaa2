/*
 * Static events that push status text to a feedback display. ConnectStatusChanged relays text with
 * a show flag that defaults to true. NetworkStatusChanged relays text with a timer that defaults
 * to 3, and its two enum overloads funnel into that text-and-timer version.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    /// <summary>
    /// Kinds of status texts; each is shown for the default time.
    /// </summary>
    public enum RENDABEXNetworkStatus
    {
        Error
    }

    /// <summary>
    /// In this file a value of this type only selects an overload and is not passed on.
    /// </summary>
    public enum RENDABEXSystemMessageType
    {
        Error,
        DownloadError
    }

    public static class RENDABEXFeedbackAreaSystemEvent
    {
        public static event Action<string, bool> onConnectStatusChanged;
        public static void ConnectStatusChanged(string text, bool show = true) { onConnectStatusChanged?.Invoke(text, show); }
        public static void ConnectStatusChangedRemoveAllListeners()
        {
            if (onConnectStatusChanged != null)
            {
                foreach (Action<string, bool> action in onConnectStatusChanged.GetInvocationList())
                {
                    onConnectStatusChanged -= action;
                }
            }
        }

        public static event Action<string, int> onNetworkStatusChanged;
        public static void NetworkStatusChanged(string text, int timer = 3) { onNetworkStatusChanged?.Invoke(text, timer); }
        /// <summary>
        /// The status is dropped here, and listeners get the text with the default timer. For
        /// example, NetworkStatusChanged("x", RENDABEXNetworkStatus.Error) arrives at handlers as
        /// ("x", 3).
        /// </summary>
        public static void NetworkStatusChanged(string text, RENDABEXNetworkStatus status) { NetworkStatusChanged(text); }
        public static void NetworkStatusChanged(string text, RENDABEXSystemMessageType type) { NetworkStatusChanged(text); }
        public static void NetworkStatusChangedRemoveAllListeners()
        {
            if (onNetworkStatusChanged != null)
            {
                foreach (Action<string, int> action in onNetworkStatusChanged.GetInvocationList())
                {
                    onNetworkStatusChanged -= action;
                }
            }
        }
    }
}
