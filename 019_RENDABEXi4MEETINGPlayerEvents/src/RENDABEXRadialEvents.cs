/*
 * Static events for markers, call-all, ground, information rays, port answers and message windows.
 * Each event is paired with a method that raises it and does nothing when no handler is attached.
 * No method here clears them, so each subscriber removes its own handler with -=.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXRadialEvents
    {
        public static event Action onTriggerMarker;
        public static void TriggerMarker() { onTriggerMarker?.Invoke();  }
        public static event Action<uint> onTriggerCallAllPlayer;
        /// <summary>
        /// Unlike CallAllPlayers in RENDABEXCharacterEvents, this event carries a uint id to its
        /// handlers.
        /// </summary>
        public static void TriggerCallAllPlayer(uint id) { onTriggerCallAllPlayer?.Invoke(id);  }
        public static event Action<bool> onTriggerGroundEvent;
        public static void TriggerGroundEvent(bool state) { onTriggerGroundEvent?.Invoke(state);  }
        public static event Action<bool> onTriggerPfeilMarker;
        /// <summary>
        /// The bool named setDelete is passed through as is.
        /// </summary>
        public static void TriggerPfeilMarker(bool setDelete) { onTriggerPfeilMarker?.Invoke(setDelete); }
        public static event Action<Transform, Vector3> onVRMarkerTriggerEnter;
        public static void VRMarkerTriggerEnter(Transform firstTransform, Vector3 rotation) { onVRMarkerTriggerEnter?.Invoke(firstTransform, rotation); }
        public static event Action<int> onMarkerMarkParentEnter;
        public static void MarkerMarkParentEnter(int direction) { onMarkerMarkParentEnter?.Invoke(direction); }
        public static event Action<Vector3, Vector3> onShootForInformation;
        public static void ShootForInformation(Vector3 origin, Vector3 direction) { onShootForInformation?.Invoke(origin, direction); }
        public static event Action<bool> onGetAskedForPort;
        public static void GetAskedForPort(bool answer) { onGetAskedForPort?.Invoke(answer); }
        public static event Action<string, string> onMessageReceive;
        /// <summary>
        /// Both strings are relayed in the order fensterTyp, bodyText, without checks.
        /// </summary>
        public static void MessageReceive(string fensterTyp, string bodyText) { onMessageReceive?.Invoke(fensterTyp, bodyText); }
    }
}
