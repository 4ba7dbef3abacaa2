// Stand-in for the Lean Touch library: the fingers on the screen and the pinch gesture computed
// from them. Touch input is a device: the host or a test sets LeanTouch.Fingers (each finger's
// position now and in the last frame); nothing reads a real touch screen. The pinch gesture also
// takes the mouse wheel (Input.mouseScrollDelta) when asked to.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 ScreenPosition;
        public Vector2 LastScreenPosition;

        /// <summary>The finger went down over a UI element.</summary>
        public bool StartedOverGui;

        /// <summary>The finger is over a UI element now.</summary>
        public bool IsOverGui;

        /// <summary>The mouse hovering without a press, not a real finger.</summary>
        public bool IsHover;
    }

    public static class LeanTouch
    {
        /// <summary>Stand-in: the fingers now on the screen (set by the host or a test).</summary>
        public static List<LeanFinger> Fingers { get; } = new List<LeanFinger>();

        /// <summary>
        /// The fingers left after the filters; an empty list when requiredFingerCount is above 0
        /// and a different number is left.
        /// </summary>
        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0, bool ignoreHoverFinger = false)
        {
            var result = new List<LeanFinger>();
            foreach (LeanFinger finger in Fingers)
            {
                if (ignoreIfStartedOverGui && finger.StartedOverGui)
                    continue;
                if (ignoreIfOverGui && finger.IsOverGui)
                    continue;
                if (ignoreHoverFinger && finger.IsHover)
                    continue;
                result.Add(finger);
            }
            if (requiredFingerCount > 0 && result.Count != requiredFingerCount)
                result.Clear();
            return result;
        }
    }

    public static class LeanGesture
    {
        /// <summary>
        /// How much the fingers spread since the last frame: their mean distance from their centre
        /// now divided by the same in the last frame. 1 with fewer than two fingers or no spread.
        /// With a wheelSensitivity, a turn of the mouse wheel up scales by 1 + wheelSensitivity and
        /// down by 1 - wheelSensitivity.
        /// </summary>
        public static float GetPinchScale(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            float scale = 1f;
            if (fingers != null && fingers.Count >= 2)
            {
                float last = Spread(fingers, true);
                float now = Spread(fingers, false);
                if (last > 0f && now > 0f)
                    scale = now / last;
            }
            float wheel = Input.mouseScrollDelta.y;
            if (wheelSensitivity != 0f && wheel != 0f)
                scale *= wheel > 0f ? 1f + wheelSensitivity : 1f - wheelSensitivity;
            return scale;
        }

        private static float Spread(List<LeanFinger> fingers, bool last)
        {
            Vector2 centre = Vector2.zero;
            foreach (LeanFinger f in fingers)
                centre += last ? f.LastScreenPosition : f.ScreenPosition;
            centre /= fingers.Count;
            float sum = 0f;
            foreach (LeanFinger f in fingers)
                sum += Vector2.Distance(centre, last ? f.LastScreenPosition : f.ScreenPosition);
            return sum / fingers.Count;
        }
    }
}
