/*
 * Feeds the radial menu's per-frame input flags from either a VR controller or Rewired player 0,
 * on top of what the base input manager computes. Start picks the path: in VR the Rewired player
 * is never fetched, so CustomInput fills in VR pointer data and then returns. Outside VR, buttons
 * open, close and submit the menu, with WebGL reacting on press and other platforms on release.
 * Opening the POI overview while the menu is active sets the cursor manager's dontfix flag, and a
 * coroutine or the close event clears it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.VR.Interaction;
using Rewired;
using UnityEngine;

namespace RENDABEX.i4MEETING.RadialMenu
{ 

    public class RENDABEXRadialMenuInputManager : UltimateRadialMenuInputManager
    {
        /// <summary>
        /// Only assigned in Start outside VR; staying null is what ends CustomInput after the
        /// VR-only block.
        /// </summary>
        private Rewired.Player player;

        public Action radialInputAction;

        // Use this for initialization
        void Start()
        {
            base.Start();
            if (RENDABEXPlatformHelper.IsVR)
            {
                return;
            }
            
            player = Rewired.ReInput.players.GetPlayer(0);
        }

        void OnEnable()
        {
            // Paired with the removals in OnDisable so a disabled component receives no POI
            // overview events.
            RENDABEXUiEvents.OnOpenPoiOverview += Instance_onOpenToolWindow;
            RENDABEXUiEvents.OnClosePoiOverview += Instance_onCloseToolWinodow;
        }


        void OnDisable()
        {
            RENDABEXUiEvents.OnOpenPoiOverview -= Instance_onOpenToolWindow;
            RENDABEXUiEvents.OnClosePoiOverview -= Instance_onCloseToolWinodow;
        }

        void Instance_onCloseToolWinodow()
        {
            if(RENDABEXCursorManager.Instance != null) 
            {
                RENDABEXCursorManager.Instance.dontfix = false;
            }
            
            // Stops the wait started by Instance_onOpenToolWindow, along with any other coroutine
            // on this component, after dontfix has already been cleared here.
            StopAllCoroutines();
        }

        void Instance_onOpenToolWindow()
        {
            try
            {
                if (RENDABEXRadialMenuManager.Instance != null && RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
                {
                    if (RENDABEXCursorManager.Instance != null)
                    {
                        RENDABEXCursorManager.Instance.dontfix = true;
                    }

                    StartCoroutine(Invoke_RadialInputAction());
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at OpenToolWindow in Radial Menu Manager: " + ex.Message);
            }
        }

        public override void CustomInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown, ref bool inputUp, int radialMenuIndex)
        {
            try 
            {
                // Base values are computed first and then overwritten by the VR or Rewired values
                // below.
                base.CustomInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, radialMenuIndex);

                if (RENDABEXPlatformHelper.IsVR)
                {
                    // In VR the pointer direction comes from the controller interaction and
                    // distance is pinned to the menu's calculated minimum range.
                    input = CSGVRInteraction_RadialMenu.Input;
                    distance = RENDABEXRadialMenuManager.Instance.RadialMenu.CalculatedMinRange;

                    //CHeck if the Input is hover the Radialmenu then launch disable
                    if (input == Vector2.zero)
                    {
                        distance = 0;
                    }

                    
                    //Select Press Action
                    if (CSGVRInteraction_RadialMenu.selectPressed == true)
                    {
                        inputDown = true;
                        // Consuming the flag turns one controller press into exactly one inputDown
                        // frame.
                        CSGVRInteraction_RadialMenu.selectPressed = false;
                    }
                    
                            
                }

                // In VR player is never set, so VR frames end here without the Rewired checks or
                // the unfocused reset.
                if (player == null)
                {
                    return;
                }

                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    // On WebGL buttons react on the press frame, and opening also shows the menu
                    // cursor through the cursor manager.
                    if (player.GetButtonDown("RADIALMENU"))
                    {
                        enableMenu = true;

                        if (RENDABEXCursorManager.Instance != null)
                        {
                            RENDABEXCursorManager.Instance.ShowRadialMenu();
                        }
                    }

                    // Checking enableMenu means a frame that opens the menu cannot also close it;
                    // the same rule applies on other platforms below.
                    if (player.GetButtonDown("UIRightMouseButton") && !enableMenu)
                    {
                        disableMenu = true;

                        if (RENDABEXCursorManager.Instance != null)
                        {
                            RENDABEXCursorManager.Instance.HideRadialMenu(false);
                        }
                    }

                    if (player.GetButtonDown("UISubmit"))
                    {

                        // WebGL submit sets both down and up in the same frame, so a selection
                        // completes on one press, and the menu cursor is hidden.
                        inputUp = true;
                        inputDown = true;


                        if (RENDABEXCursorManager.Instance != null)
                        {
                            RENDABEXCursorManager.Instance.HideRadialMenu(false);
                        }
                    }
                }
                else
                {
                    // Other platforms open on release, and submit reports down and up on separate
                    // frames like a normal press and release.
                    if (player.GetButtonUp("RADIALMENU"))
                    {
                        enableMenu = true;
                    }

                    if (player.GetButtonUp("UIRightMouseButton") && !enableMenu)
                    {

                        disableMenu = true;
                    }

                    if (player.GetButtonUp("UISubmit"))
                    {
                        inputUp = true;
                    }

                    if (player.GetButtonDown("UISubmit"))
                    {
                        inputDown = true;
                    }
                }

                // While the window lacks focus all pointer and selection input is cleared, though
                // open and close requests from this frame are kept.
                if (!Application.isFocused)
                {
                    input = Vector2.zero;
                    distance = 0;
                    inputDown = false;
                    inputUp = false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        private IEnumerator Invoke_RadialInputAction()
        {
            if (RENDABEXCursorManager.Instance == null)
            {
                yield break;
            }

            // Polls each frame until the menu has been scaled to zero and dontfix is still set,
            // then clears it; if dontfix is cleared elsewhere first, the wait continues until the
            // close event stops it.
            yield return new WaitUntil(() => RENDABEXRadialMenuManager.Instance.RadialMenu.transform.lossyScale.magnitude == 0 && RENDABEXCursorManager.Instance.dontfix);
            RENDABEXCursorManager.Instance.dontfix = false;
        }

        public override void CenterScreenInput(ref bool enableMenu, ref bool disableMenu, ref Vector2 input, ref float distance, ref bool inputDown,ref bool inputUp, int radialMenuIndex, bool leftRight = true)
        {

            if (RENDABEXPlatformHelper.IsVR)
            {
                // In VR the controller's leftRight flag replaces the caller's value whenever it is
                // true or false, before the base handles centre-screen input.
                if (CSGVRInteraction_RadialMenu.leftRight == true)
                {
                    leftRight = true;
                }
                else if (CSGVRInteraction_RadialMenu.leftRight == false)
                {
                    leftRight = false;
                }

            }

            base.CenterScreenInput(ref enableMenu, ref disableMenu, ref input, ref distance, ref inputDown, ref inputUp, radialMenuIndex, leftRight);
        }

    }
}
