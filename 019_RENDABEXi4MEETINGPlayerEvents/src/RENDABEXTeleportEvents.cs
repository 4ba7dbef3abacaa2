/*
 * Static events that report a per-connection teleport state: waiting, accepted, rejected or
 * nothing. Each raise method passes the int connection id straight to handlers and does nothing
 * without subscribers. Each RemoveAllListeners method detaches every handler from a snapshot of
 * the invocation list. This class keeps no record of which state a connection is in, so any order
 * between the four events is left to callers and handlers.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXTeleportEvents
    {
        public static event Action<int> OnUserWaitForTeleport;
        /// <summary>
        /// The id is not validated, so zero or negative values reach handlers the same as any
        /// other.
        /// </summary>
        public static void UserWaitForTeleport(int connectionID) { OnUserWaitForTeleport?.Invoke(connectionID); }
        public static void UserWaitForTeleportRemoveAllListeners()
        {
            if (OnUserWaitForTeleport != null)
            {
                foreach (Action<int> action in OnUserWaitForTeleport.GetInvocationList())
                {
                    OnUserWaitForTeleport -= action;
                }
            }
        }

        public static event Action<int> OnUserAcceptForTeleport;
        public static void UserAcceptForTeleport(int connectionID) { OnUserAcceptForTeleport?.Invoke(connectionID); }
        public static void UserAcceptForTeleportRemoveAllListeners()
        {
            if (OnUserAcceptForTeleport != null)
            {
                foreach (Action<int> action in OnUserAcceptForTeleport.GetInvocationList())
                {
                    OnUserAcceptForTeleport -= action;
                }
            }
        }

        public static event Action<int> OnUserRejectForTeleport;
        public static void UserRejectForTeleport(int connectionID) { OnUserRejectForTeleport?.Invoke(connectionID); }
        public static void UserRejectForTeleportRemoveAllListeners()
        {
            if (OnUserRejectForTeleport != null)
            {
                foreach (Action<int> action in OnUserRejectForTeleport.GetInvocationList())
                {
                    OnUserRejectForTeleport -= action;
                }
            }
        }

        public static event Action<int> OnNothingStateForTeleport;
        /// <summary>
        /// This event has the same int-id signature as the other three, so one handler method can
        /// be attached to all four.
        /// </summary>
        public static void NothingStateForTeleport(int connectionID) { OnNothingStateForTeleport?.Invoke(connectionID); }
        public static void NothingStateForTeleportRemoveAllListeners()
        {
            if (OnNothingStateForTeleport != null)
            {
                foreach (Action<int> action in OnNothingStateForTeleport.GetInvocationList())
                {
                    OnNothingStateForTeleport -= action;
                }
            }
        }
    }
}
