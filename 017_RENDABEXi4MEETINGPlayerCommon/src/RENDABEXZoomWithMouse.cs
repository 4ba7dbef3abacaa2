/*
 * Scales a RawImage with a pinch gesture while its canvas renders in screen space, and restores
 * the starting size when the canvas switches to world space. The first screen-space frame after a
 * switch records the current size as startSize. Each pinch then multiplies the rect's current
 * sizeDelta by the pinch scale. The world-space branch puts startSize back.
 */
using Lean.Touch;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Player.Common
{
    public class RENDABEXZoomWithMouse : MonoBehaviour
    {
        [SerializeField] private RawImage image = null;
        [SerializeField] private Canvas canvas = null;

        // Rewired player
        private Rewired.Player player;
        private RectTransform rectTransform;

        private Vector2 size;
        private Vector2 startSize;
        /// <summary>
        /// Records whether the last frame ran in screen space, so startSize is captured once on
        /// entering and restored once on leaving.
        /// </summary>
        private bool isScreen;

        float pinchScale;

        public bool IgnoreStartedOverGui;
        public bool IgnoreIsOverGui = false;

        void Start()
        {
            if (!PlatformHelper.RENDABEXPlatformHelper.IsVR)
            {
                player = ReInput.players.GetPlayer(0);
            }
            rectTransform = image.GetComponent<RectTransform>();
            initialize();
        }


        public void initialize()
        {
            size = rectTransform.sizeDelta;
            startSize = size;
        }

        void Update()
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                if (!isScreen)
                {
                    isScreen = true;
                    initialize();
                }

                // Get fingers
                var fingers = Lean.Touch.LeanTouch.GetFingers(IgnoreStartedOverGui, IgnoreIsOverGui, 0, true);



                // Calculate pinch scale (returns 1 when not used)
                pinchScale = Lean.Touch.LeanGesture.GetPinchScale(fingers, .1f);

                // A scale of exactly 1 means no pinch this frame, so the size is left alone.
                if (pinchScale != 1)
                {
                    Debug.Log(string.Format("pinchScale: {0}", pinchScale));
                    // Read size from UI
                    size = rectTransform.sizeDelta;

                    // Set size but adapt to pinch

                    size.x *= pinchScale;
                    // Scaling is cumulative: two frames at 1.1 grow a 100 wide image to 110 and
                    // then to 121.
                    size.y *= pinchScale;

                    rectTransform.sizeDelta = size;
                }
            }
            if (canvas.renderMode == RenderMode.WorldSpace && isScreen)
            {
                // Restoring startSize undoes every pinch made while the canvas was in screen
                // space.
                rectTransform.sizeDelta = startSize;
                isScreen = false;
            }
        }
    }
}
