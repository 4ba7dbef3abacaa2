/*
 * A single static event relays a bool state through AndroidScreen to every subscribed handler, and
 * AndroidScreenRemoveAllListeners detaches them all from a snapshot of the invocation list.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXPlatformEvents
    {
        public static event Action<bool> onAndroidScreen;
        public static void AndroidScreen(bool state) { onAndroidScreen?.Invoke(state); }
        public static void AndroidScreenRemoveAllListeners()
        {
            if (onAndroidScreen != null)
            {
                foreach (Action<bool> action in onAndroidScreen.GetInvocationList())
                {
                    onAndroidScreen -= action;
                }
            }
        }
    }
}
