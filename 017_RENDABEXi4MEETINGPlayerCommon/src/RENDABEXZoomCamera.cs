using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Lean.Touch;
using Rewired;
using System.Collections.Generic;
using UnityEngine;

namespace RENDABEX.i4MEETING.Player.Common
{
    /// <summary>
    /// Steps through a fixed table of field-of-view values by wheel, pinch or zoom events, easing
    /// the main camera and its stacked cameras toward the selected step.
    /// </summary>
    public class RENDABEXZoomCamera : MonoBehaviour
    {
        private Camera mainCamera;
        // Ranges from 0 to 4
        private float currentPovTmp = 0;

        /// <summary>
        /// Continuous zoom position; its integer part selects the step, so 2.7 means step 2 (fov
        /// 40).
        /// </summary>
        private float currentPov = 0;
        private int currentPovInt = 0;
        /// <summary>
        /// Last step for which ZoomLevelChanged was raised, so the event fires once per change
        /// rather than every frame.
        /// </summary>
        private int lastPovInt = 0;

        // Rewired player
        private Rewired.Player player;

        private List<Lean.Touch.LeanFinger> fingers;

        float pinchScale;
        bool isZooming;

        bool cursorVisible;

        CursorLockMode cursorLockMode;

        [Range(1, 8)]
        [SerializeField] private float amp = 4;

        #region singleton

        /// <summary>
        /// Set by the first instance to wake; later instances remove this component.
        /// </summary>
        public static RENDABEXZoomCamera Instance;

        #endregion singleton

        // The steps of field of view the camera has

        private float[] steps = { 60, 50, 40, 30, 20 };

        /// <summary>
        /// Buttons can be registered from external objects
        /// </summary>
        private void OnEnable()
        {
            // Subscribed per enable and removed in OnDisable, so a re-enabled component is never
            // registered twice.
            RENDABEXCharacterEvents.OnZoomLevelUp += Instance_OnZoomLevelUp;
            RENDABEXCharacterEvents.OnZoomLevelDown += Instance_OnZoomLevelDown;
        }



        private void Instance_OnZoomLevelDown()
        {
            ZoomLevelDown();
            // Update derives the step from currentPov, so the button's step is kept there too.
            currentPov = currentPovInt;
        }

        private void Instance_OnZoomLevelUp()
        {
            ZoomLevelUp();
            currentPov = currentPovInt;
        }

        /// <summary>
        /// Buttons can be unregistered from external objects
        /// </summary>
        private void OnDisable()
        {
            RENDABEXCharacterEvents.OnZoomLevelUp -= Instance_OnZoomLevelUp;
            RENDABEXCharacterEvents.OnZoomLevelDown -= Instance_OnZoomLevelDown;
        }



        private void Awake()
        {
            // singleton pattern in awake
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                DestroyImmediate(this);
            }

        }

        void Start()
        {
            // Get the main camera

            mainCamera = Camera.main;

            // Initialise from first step

            currentPov = 0;
            currentPovTmp = 0;
            // Both stay 0, so no ZoomLevelChanged is raised before the player actually changes
            // step.
            lastPovInt = currentPovInt;
            // VR and server builds get no Rewired player, which makes Update return at once and
            // leaves the fov untouched.
            if (!RENDABEXPlatformHelper.IsVR && !RENDABEXPlatformHelper.IsServerPlatform)
            {
                player = ReInput.players.GetPlayer(0);
            }
        }

        // Increment fov step
        private void ZoomLevelUp()
        {
            // if over ranges, go to opposite step
            if (currentPovInt + 1 > steps.Length - 1)
            {
                // Wraps from the narrowest fov back to 60 instead of stopping.
                currentPovInt = 0;
                return;
            }

            // increment to next step
            currentPovInt++;
        }

        // Decrement fov step
        void ZoomLevelDown()
        {
            // if over ranges, go to opposite step
            if (currentPovInt - 1 < 0)
            {
                // Wraps from 60 to the narrowest fov (20).
                currentPovInt = (steps.Length - 1);
                return;
            }

            // decrement to next step
            currentPovInt--;
        }

        // Update Camera field of view
        void updateCameraFov()
        {
            // Guards the table index; currentPovInt only leaves 0..4 if set from elsewhere.
            if (currentPovInt < steps.Length && currentPovInt >= 0)
            {

                // lerp to proper fov

                if (System.Math.Round(mainCamera.fieldOfView, 2) != System.Math.Round(steps[currentPovInt], 2))
                {
                    // Moves 30% of the remaining gap each frame, e.g. 60 toward 50 gives 57, then
                    // 54.9.
                    mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, steps[currentPovInt], .3f);
                    foreach (var item in mainCamera.GetComponent<CSGUICamera>().cameraStack)
                    {
                        // Reads the already updated main fov, so stacked cameras end up one lerp
                        // step ahead of it rather than matching.
                        item.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, steps[currentPovInt], .3f);
                    }
                    isZooming = true;
                }
                else if (isZooming)
                {
                    isZooming = false;
                }
            }

            // raise event if step changed
            if (lastPovInt != currentPovInt)
            {
                // Sends the fov value, not the index; RENDABEXZoomValueCanvas turns it into a
                // magnification.
                RENDABEXCharacterEvents.ZoomLevelChanged(steps[currentPovInt]);
                lastPovInt = currentPovInt;
            }
        }

        void Update()
        {
            // Skip, if player is null

            if (player == null)
            {
                return;
            }
            // Mobile is treated as locked and hidden so zoom input is read even with no desktop
            // cursor state.
            if (RENDABEXPlatformHelper.IsMobilePlatform)
            {
                cursorLockMode = CursorLockMode.Locked;
                cursorVisible = false;
            }
            else
            {
                cursorLockMode = Cursor.lockState;
                cursorVisible = Cursor.visible;
            }
            // Zoom is read only while the "UI" rule set is off and the cursor is captured, so
            // wheel and pinch on menus do not zoom.
            if (!player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled && cursorLockMode == CursorLockMode.Locked && cursorVisible == false)
            {

                // Read pinch scale
                fingers = Lean.Touch.LeanTouch.GetFingers(true, false, 0, true);


                // Inverted so the wheel direction matches the pinch sign below.
                pinchScale = player.GetAxis("ZOOM") * -1;
                if (fingers.Count == 2)
                {
                    // Two fingers replace the wheel value; pinch returns 1 at rest, so 1 - scale
                    // is 0 with no movement.
                    pinchScale = Lean.Touch.LeanGesture.GetPinchScale(fingers, 0.1f);
                    pinchScale = 1 - pinchScale;
                }

                // Calculate current
                currentPovTmp = currentPov + (pinchScale * -amp);

                // Update only if in range

                if ((currentPovTmp < steps.Length) && (currentPovTmp > 0))
                {
                    currentPov = currentPovTmp;
                }

                // Convert float into int to track steps
                currentPovInt = (int)currentPov;
            }

            // Update Fov

            updateCameraFov();
        }
    }
}
