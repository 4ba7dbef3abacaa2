/*
 * On desktop runs without XR, shows a focus-lost panel while the application is unfocused, and
 * locks and hides the cursor while the Rewired player's rule set tagged UI is disabled. It also
 * keeps the screen from sleeping and destroys its own GameObject on mobile or server platforms.
 * Once Escape has been pressed, the per-frame cursor lock stops for the rest of the session,
 * though regaining focus still locks the cursor.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.UI.Common
{
    public class RENDABEXInactivity : MonoBehaviour
    {
        [SerializeField]
        GameObject FocusLostPrefab;
        private bool isFocusPanelOpen = false;
        private CursorLockMode CursorlockMode;
        private bool CursorVisiblity;
        private Rewired.Player player;
        private bool escapePressed;
        private bool _enabled => !XRSettings.enabled;
        private GameObject FocusLostPanel;

        private void OnEnable()
        {
            if (RENDABEXPlatformHelper.IsMobilePlatform || RENDABEXPlatformHelper.IsServerPlatform)
            {
                Destroy(gameObject);
            }
        }

        void Awake()
        {
            // -1 equals SleepTimeout.NeverSleep.
            Screen.sleepTimeout = -1;
        }

        // Use this for initialization
        void Start()
        {
            try
            {
                if (!_enabled)
                {
                    return;
                }
                // Player 0 is fetched only when XR is off. If the fetch fails, player stays null
                // and Update's catch absorbs the resulting exceptions every frame.
                player = ReInput.players.GetPlayer(0);
            }
            catch (Exception)
            {
            }

        }

        // Update is called once per frame
        void Update()
        {
            try
            {
                if (!_enabled)
                {
                    return;
                }
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    escapePressed = true;
                }
                // Find returns null if no rule set is tagged UI; the access then throws and skips
                // the remaining checks for this frame.
                if (!player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled && !isFocusPanelOpen && Application.isFocused && !escapePressed)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                    
                }
                if (!Application.isFocused && !isFocusPanelOpen)
                {
                    // isFocusPanelOpen ensures only one panel is instantiated per loss of focus,
                    // and it is destroyed once focus returns.
                    FocusLostPanel = Instantiate(FocusLostPrefab);
                    isFocusPanelOpen = true;
                }
                if (Application.isFocused && isFocusPanelOpen)
                {
                    Destroy(FocusLostPanel);
                    isFocusPanelOpen = false;
                    if (!player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled)
                    {
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                    }
                }

            }
            catch (Exception)
            {
                
            }


        }


    }
}
