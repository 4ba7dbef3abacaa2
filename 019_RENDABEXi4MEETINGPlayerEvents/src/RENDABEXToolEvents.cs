/*
 * Static events for switching the laser pointer and the select tool on and off. Each of the four
 * actions has two events: an _urb event that receives an object, and a parameterless one. The
 * raise method fires the _urb event first, and only when an object is supplied, then always fires
 * the plain event. The matching RemoveAllListeners method empties both events.
 */
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXToolEvents
    {
        public static event Action<object> OnActivLaserpointer_urb;
        public static event Action OnActivLaserpointer;
        /// <summary>
        /// For example, LaserpointerActiv() calls only the OnActivLaserpointer handlers.
        /// LaserpointerActiv(info) calls the OnActivLaserpointer_urb handlers with info and then
        /// the OnActivLaserpointer handlers. If an _urb handler throws, the plain event is not
        /// raised.
        /// </summary>
        public static void LaserpointerActiv(object ButtonInfo = null) { if (ButtonInfo != null) { OnActivLaserpointer_urb?.Invoke(ButtonInfo); } OnActivLaserpointer?.Invoke(); }
        /// <summary>
        /// Clears both events of the pair, the object-taking one first. Each loop uses a snapshot
        /// from GetInvocationList, so removal during iteration is allowed.
        /// </summary>
        public static void LaserpointerActivRemoveAllListeners()
        {
            if (OnActivLaserpointer_urb != null)
            {
                foreach (Action<object> action in OnActivLaserpointer_urb.GetInvocationList())
                {
                    OnActivLaserpointer_urb -= action;
                }
            }
            if (OnActivLaserpointer != null)
            {
                foreach (Action action in OnActivLaserpointer.GetInvocationList())
                {
                    OnActivLaserpointer -= action;
                }
            }
        }

        public static event Action<object> OnInactivLaserpointer_urb;
        public static event Action OnInactivLaserpointer;
        /// <summary>
        /// Follows the same order as LaserpointerActiv. A null ButtonInfo skips
        /// OnInactivLaserpointer_urb entirely, and OnInactivLaserpointer runs either way.
        /// </summary>
        public static void LaserpointerInactiv(object ButtonInfo = null) { if (ButtonInfo != null) { OnInactivLaserpointer_urb?.Invoke(ButtonInfo); } OnInactivLaserpointer?.Invoke(); }
        public static void LaserpointerInactivRemoveAllListeners()
        {
            if (OnInactivLaserpointer_urb != null)
            {
                foreach (Action<object> action in OnInactivLaserpointer_urb.GetInvocationList())
                {
                    OnInactivLaserpointer_urb -= action;
                }
            }
            if (OnInactivLaserpointer != null)
            {
                foreach (Action action in OnInactivLaserpointer.GetInvocationList())
                {
                    OnInactivLaserpointer -= action;
                }
            }
        }

        public static event Action<object> OnActivSelectTool_urb;
        public static event Action OnActivSelectTool;
        public static void SelectToolActiv(object ButtonInfo = null) { if (ButtonInfo != null) { OnActivSelectTool_urb?.Invoke(ButtonInfo); } OnActivSelectTool?.Invoke(); }
        public static void SelectToolActivRemoveAllListeners()
        {
            if (OnActivSelectTool_urb != null)
            {
                foreach (Action<object> action in OnActivSelectTool_urb.GetInvocationList())
                {
                    OnActivSelectTool_urb -= action;
                }
            }
            if (OnActivSelectTool != null)
            {
                foreach (Action action in OnActivSelectTool.GetInvocationList())
                {
                    OnActivSelectTool -= action;
                }
            }
        }

        public static event Action<object> OnInactivSelectTool_urb;
        public static event Action OnInactivSelectTool;
        /// <summary>
        /// Handlers attached only to OnInactivSelectTool_urb are not called when SelectToolInactiv
        /// gets no argument, because the null check gates that event.
        /// </summary>
        public static void SelectToolInactiv(object ButtonInfo = null) { if (ButtonInfo != null) { OnInactivSelectTool_urb?.Invoke(ButtonInfo); } OnInactivSelectTool?.Invoke(); }
        public static void SelectToolInactivRemoveAllListeners()
        {
            if (OnInactivSelectTool_urb != null)
            {
                foreach (Action<object> action in OnInactivSelectTool_urb.GetInvocationList())
                {
                    OnInactivSelectTool_urb -= action;
                }
            }
            if (OnInactivSelectTool != null)
            {
                foreach (Action action in OnInactivSelectTool.GetInvocationList())
                {
                    OnInactivSelectTool -= action;
                }
            }
        }
    }
}
