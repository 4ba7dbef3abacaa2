/*
 * Builds the help screen for the current platform and switches input between UI and game while it
 * is open. Start loads the show-on-start toggle and lets CheckDevice nest the keyboard, VR
 * controller, WebGL or mobile layout into layoutCanvas. enableUI then moves the Rewired player to
 * its UI rule set. In VR the controller manufacturer may not be known yet, so FixedUpdate clears
 * and rebuilds the layout until one is found.
 */
using Lean.Localization;
using RENDABEX.i4MEETING.VR.Base;
using Rewired;
using System;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.UI;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXHelpScreenLanguage : MonoBehaviour
    {
        [Header("Layout")]
        [SerializeField]
        private GameObject keyboardLayout;

        [SerializeField] 
        private GameObject WebGLLayout;

        [SerializeField]
        private GameObject vrControllerLayout;

        [SerializeField]
        private GameObject vrControllerLayoutWide;

        [SerializeField]
        private GameObject mobileLayout;

        [Header("Settings")]
        [SerializeField]
        private Toggle showOnStart;

        public Action OnClose;
        private Rewired.Player player;
        [SerializeField] private GameObject layoutCanvas;
        [SerializeField] private LeanLocalizedTextMeshProUGUI ButtonText;

        /// <summary>
        /// Set only once a VR manufacturer has been read; until then FixedUpdate keeps retrying.
        /// </summary>
        private bool controllerManufactorFound;
        /// <summary>
        /// Set by enableUI outside VR and cleared in OnDestroy, so it reads true while a non-VR
        /// help screen exists.
        /// </summary>
        public static bool isShown = false;
        
        void Start()
        {
            Debug.Log("HELP SCREEN!");
            // Default 1 shows the help screen on first run until the toggle is saved as off.
            showOnStart.isOn = (PlayerPrefs.GetInt("HelpOnStart", 1) == 1 ? true : false);
            CheckDevice();
            
            enableUI();
        }

        private void FixedUpdate()
        {
            if (!RENDABEXPlatformHelper.IsVR)
                return;

            if (!controllerManufactorFound)
            {
                // GetComponentInChildren returns layoutCanvas's own Transform first, and
                // enumerating it yields its direct children, so only the previous layout instances
                // are removed before CheckDevice adds new ones.
                foreach (Transform TC in layoutCanvas.GetComponentInChildren<Transform>())
                    Destroy(TC.gameObject);

                CheckDevice();
            }
        }

        private void CheckDevice()
        {
            if (RENDABEXPlatformHelper.IsDesktopPlatform && !RENDABEXPlatformHelper.IsVR)
            {
                // layoutCanvas is reassigned to each new instance, so later layouts, such as the
                // WebGL or mobile ones below, nest inside the one just created.
                layoutCanvas = Instantiate(keyboardLayout, layoutCanvas.transform);               
            }
            else if(RENDABEXPlatformHelper.IsVR)
            {
                //Detect VR Controller type and add layout of it to the helpmenu
                string deviceType = InputDevices.GetDeviceAtXRNode(XRNode.RightHand).manufacturer;
                // An empty manufacturer on the right hand falls back to the left hand, so one
                // tracked controller is enough.
                if (deviceType == null || deviceType == "")
                    deviceType = InputDevices.GetDeviceAtXRNode(XRNode.LeftHand).manufacturer;

                if (deviceType != null && deviceType != "")
                {
                    // Matching is by substring: Oculus and HTC get their own layouts, and any
                    // other non-empty manufacturer is treated as Mixed Reality.
                    if (deviceType.Contains("Oculus"))
                    {
                        layoutCanvas = Instantiate(vrControllerLayout, layoutCanvas.transform);
                        layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.Oculus, XRNode.Head);
                    }
                    else if (deviceType.Contains("HTC"))
                    {
                        // Widens the first Canvas under the root by half, so a width of 1000
                        // becomes 1500 with the height unchanged, and sets the solver's
                        // MaxDistance to 1.5.
                        var parent = layoutCanvas.transform.root.GetComponentInChildren<Canvas>();
                        var parentRect = parent.GetComponent<RectTransform>();
                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x * 1.5f, parentRect.sizeDelta.y);
                        parent.GetComponent<RENDABEXSolver>().MaxDistance = 1.5f;

                        layoutCanvas.AddComponent<HorizontalLayoutGroup>();
                        layoutCanvas = Instantiate(vrControllerLayoutWide, layoutCanvas.transform);
                        layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.Vive, XRNode.Head);
                    }
                    else
                    {
                        var parent = layoutCanvas.transform.root.GetComponentInChildren<Canvas>();
                        var parentRect = parent.GetComponent<RectTransform>();
                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x * 1.5f, parentRect.sizeDelta.y);
                        parent.GetComponent<RENDABEXSolver>().MaxDistance = 1.5f;

                        layoutCanvas.AddComponent<HorizontalLayoutGroup>();
                        layoutCanvas = Instantiate(vrControllerLayoutWide, layoutCanvas.transform);
                        layoutCanvas.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.MixedReality, XRNode.Head);
                    }
                    controllerManufactorFound = true;
                }
                else
                {
                    // The placeholder is not stored in layoutCanvas, so the next FixedUpdate
                    // clears it from the same container and tries again.
                    var placeholder = Instantiate(vrControllerLayout, layoutCanvas.transform);
                    placeholder.GetComponent<CSGVRHelpScreenGetController>().SetControllerLayout(HelpVRController.None, XRNode.Head);
                }
            }

            // These checks run after the branches above, independent of them, and nest into
            // whatever layoutCanvas points to by then.
            if(Application.platform == RuntimePlatform.WebGLPlayer)
                layoutCanvas = Instantiate(WebGLLayout, layoutCanvas.transform);

            if (RENDABEXPlatformHelper.IsMobilePlatform)
                layoutCanvas = Instantiate(mobileLayout, layoutCanvas.transform);
        }

        public void enableUI()
        {
            if (!RENDABEXPlatformHelper.IsVR)
            {
                // Rewired player 0 gets all rule sets disabled and only the one tagged UI enabled;
                // Apply pushes that to its controller maps, and the cursor is freed for clicking.
                player = ReInput.players.GetPlayer(0);
                foreach (ControllerMapEnabler.RuleSet RS in player.controllers.maps.mapEnabler.ruleSets)
                    RS.enabled = false;

                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = true;
                player.controllers.maps.mapEnabler.Apply();

                if (RENDABEXPlatformHelper.IsMobilePlatform)
                    RENDABEXPlatformEvents.AndroidScreen(false);

                isShown = true;
            }
        }

        private void OnDestroy()
        {
            isShown = false;
        }

        public void CloseThis()
        {
            PlayerPrefs.SetInt("HelpOnStart", (showOnStart.isOn ? 1 : 0));
            PlayerPrefs.Save();
            // When the options menu clone is open, input is left unchanged and only OnClose and
            // destruction run.
            if (!GameObject.Find("Options_Menu_v2(Clone)"))
            {
                if (RENDABEXPlatformHelper.IsVR)
                {
                    OnClose?.Invoke();
                    Destroy(gameObject);
                    return;
                }

                // Mirrors enableUI: only the GAME rule set stays enabled and the cursor is locked
                // again; player is set only in enableUI, so this path depends on Start having run.
                foreach (ControllerMapEnabler.RuleSet RS in player.controllers.maps.mapEnabler.ruleSets)
                    RS.enabled = false;

                player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;
                player.controllers.maps.mapEnabler.Apply();
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                // Unlike in enableUI, this call is made on every non-VR platform, not only on
                // mobile.
                RENDABEXPlatformEvents.AndroidScreen(true);
            }
            OnClose?.Invoke();
            Destroy(gameObject);
        }
    }
}
