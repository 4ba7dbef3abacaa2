/*
 * Switches between a locked, hidden cursor with the Rewired "GAME" rule set and a free, visible
 * cursor with the "UI" rule set. Open dialogs are tracked in currentShownDialogs, and while any is
 * registered the cursor stays released; the radial menu registers the manager's own GameObject as
 * its entry. Update watches mouse, select and radial-menu buttons and calls RaycastUI. RaycastUI
 * relocks only when no screen-space UI is under the pointer, no dialog is registered and dontfix
 * is false. The manager removes itself on server or VR platforms and when a scene named "main"
 * loads.
 */
#region Namespace
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Utility;
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endregion
namespace RENDABEX.i4MEETING.Player.Manager
{
    public class RENDABEXCursorManager : RENDABEXSingleton<RENDABEXCursorManager>
    {
        /// <summary>
        /// Rewired player 0; it stays null on server or VR platforms, which makes Update and
        /// ActivateRuleSet return at once.
        /// </summary>
        private Rewired.Player player;
        /// <summary>
        /// Open dialogs; while non-empty, RaycastUI never relocks the cursor.
        /// </summary>
        private List<GameObject> currentShownDialogs;
        /// <summary>
        /// Set by the tool window events and read only in the forced WebGL path of HideRadialMenu.
        /// </summary>
        private bool ToolWindowIsOpen;
        /// <summary>
        /// Blocks only the automatic relock in RaycastUI; direct fixCursor calls still lock.
        /// </summary>
        public bool dontfix;
        void Start()
        {
            // Destroy takes effect at the end of the frame, so the list below is still created.
            if (PlatformHelper.RENDABEXPlatformHelper.IsServerPlatform || PlatformHelper.RENDABEXPlatformHelper.IsVR)
            {
                Destroy(this.gameObject);
            }
            else
            {
                player = ReInput.players.GetPlayer(0);
            }
            currentShownDialogs = new List<GameObject>();
        }
        void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so the handlers run only while the
            // component is enabled.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXUiEvents.OnOpenToolWindow += RENDABEXUiEvents_OnOpenToolWindow;
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXUiEvents.OnCloseToolWindow += RENDABEXUiEvents_OnCloseToolWindow;
        }
        void RENDABEXUiEvents_OnCloseToolWindow()
        {
            ToolWindowIsOpen = false;
        }
        void RENDABEXUiEvents_OnOpenToolWindow()
        {
            ToolWindowIsOpen = true;
        }
        void OnDisable()
        {
            try
            {
                RENDABEX.i4MEETING.PlayerEvents.RENDABEXUiEvents.OnOpenToolWindow -= RENDABEXUiEvents_OnOpenToolWindow;
                RENDABEX.i4MEETING.PlayerEvents.RENDABEXUiEvents.OnCloseToolWindow -= RENDABEXUiEvents_OnCloseToolWindow;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            }
            catch (Exception) { }
        }
        void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (scene.name == "main")
            {
                // In the editor DestroyImmediate removes the object at once; in a player Destroy
                // waits for the end of the frame.
                if (Application.isEditor)
                {
                    DestroyImmediate(this.gameObject);
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }
        }
        /// <summary>
        /// FOR DIALOGS ADD A NEW DiALOG TO LIST
        /// </summary>
        /// <param name="gop"></param>
        public void ShowNewDialog(GameObject gop)
        {
            // An already registered dialog is ignored, so each GameObject sits in the list at most
            // once.
            if (currentShownDialogs.Contains(gop) == false)
            {
                currentShownDialogs.Add(gop);
                releaseCursor();
            }
        }
        /// <summary>
        /// FOR DIALOGS REMOVE A DiALOG FROM LIST
        /// </summary>
        /// <param name="gop"></param>
        public void HideDialog(GameObject gop)
        {
            if (currentShownDialogs.Contains(gop))
            {
                currentShownDialogs.Remove(gop);
                // The cursor relocks only when the last dialog closes; with two dialogs open,
                // hiding one keeps it free.
                if (currentShownDialogs.Count == 0)
                {
                    fixCursor();
                }
            }
        }
        /// <summary>
        /// FOR RADIAL MENU SHOW
        /// </summary>
        public void ShowRadialMenu()
        {
            // The manager's own GameObject serves as the radial menu's key, so the menu counts
            // like one more dialog.
            if (currentShownDialogs.Contains(this.gameObject) == false)
            {
                currentShownDialogs.Add(this.gameObject);
                releaseCursor();
            }
        }
        /// <summary>
        /// FOR RADIAL MENU HIDE
        /// </summary>
        public void HideRadialMenu(bool force = false)
        {
            if (currentShownDialogs.Contains(this.gameObject))
            {
                currentShownDialogs.Remove(this.gameObject);
                if (currentShownDialogs.Count == 0)
                {
                    // Unlike HideDialog, this relocks through RaycastUI, so a pointer resting on
                    // UI keeps the cursor free.
                    RaycastUI();
                }
            }

            if (RENDABEXPlatformHelper.IsWebGL)
            {
                // On WebGL a forced hide locks even when the pointer is over UI, but only with no
                // tool window and no dialogs open.
                if (force && ToolWindowIsOpen == false)
                {
                    if (currentShownDialogs.Count == 0)
                    {
                        fixCursor();
                    }
                }
            }
        }
        /// <summary>
        /// LOcK CURSOR IN THE CENTER
        /// </summary>
        public void fixCursor()
        {
            try
            {
                // Lock, hide and the GAME rule set go together; any exception is logged, not
                // rethrown.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                ActivateRuleSet("GAME");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("error at lock cursor: " + e.Message);
            }
        }
        /// <summary>
        /// SHOW CURSOR VISIBLE
        /// </summary>
        public void releaseCursor()
        {
            try
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                ActivateRuleSet("UI");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Error at release Cursor: " + e.Message);
            }
        }
        /// <summary>
        /// FIX FOR WEBGL MODE
        /// </summary>
        public void VisibleCursor()
        {
            // A visible cursor is left as it is; only a hidden one is released.
            if (Cursor.visible == false)
            {
                releaseCursor();
            }
        }
        void Update()
        {
            if (player == null)
            {
                return;
            }
            // WebGL reacts on button press, other platforms on release.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                if (player.GetButtonDown("RADIALMENU") || player.GetButtonDown("UIRightMouseButton") || player.GetButtonDown("SELECT") || player.GetButtonDown("UILeftMouseButton"))
                {
                    RaycastUI();
                }
            }
            else
            {
                if (player.GetButtonUp("RADIALMENU") || player.GetButtonUp("UIRightMouseButton") || player.GetButtonUp("SELECT") || player.GetButtonUp("UILeftMouseButton"))
                {
                    RaycastUI();
                }
            }
        }
        public void RaycastUI()
        {
            // All three must hold: no screen-space UI under the pointer, no registered dialog, and
            // dontfix false.
            if (isUIUnderCursor() == false && currentShownDialogs.Count <= 0 && !dontfix)
            {
                fixCursor();
            }
        }
        public bool isUIUnderCursor()
        {
            // True when any raycast hit is on the "UI" or "MedieAnnotations" layer and its nearest
            // Canvas ancestor is not world space.
            bool isUI = false;
            var results = RaycastMouse();

            foreach (var item in results)
            {
                //check UI Layer
                if (item.gameObject.layer == LayerMask.NameToLayer("UI") || item.gameObject.layer == LayerMask.NameToLayer("MedieAnnotations"))
                {
                    //check worldspace canvas
                    try
                    {
                        GameObject targetGo = item.gameObject;
                        // Walks up the parents to the first Canvas. If none exists up to the root,
                        // reading the missing parent throws; the catch logs it and the hit still
                        // counts as UI.
                        while (targetGo != null)
                        {
                            if (targetGo.GetComponent<Canvas>() != null)
                            {
                                break;
                            }
                            targetGo = targetGo.transform.parent.gameObject;
                        }
                        Canvas c = targetGo.GetComponent<Canvas>();
                        if (c != null && c.renderMode == RenderMode.WorldSpace)
                        {
                            // Hits on world-space canvases are skipped, so they never keep the
                            // cursor free.
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("Error at check Worldspace Ui : " + e.Message);
                    }
                    isUI = true;
                }
            }

            return isUI;
        }
        List<RaycastResult> RaycastMouse()
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
            {
                pointerId = -1
            };

            // Uses the legacy Input.mousePosition as the screen point.
            pointerData.position = Input.mousePosition;

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            // Collects hits from every raycaster of the current EventSystem.
            EventSystem.current.RaycastAll(pointerData, raycastResults);

            return raycastResults;
        }
        /// <summary>
        /// GAME RULESET
        /// </summary>
        public void ActivateGameRuleset()
        {
            ActivateRuleSet("GAME");
        }
        /// <summary>
        /// UI RULSET
        /// </summary>
        public void ActivateUIRuleset()
        {
            ActivateRuleSet("UI");
        }
        /// <summary>
        /// ACTIVATE RULESET
        /// </summary>
        /// <param name="Tag"></param>
        void ActivateRuleSet(string Tag)
        {
            if (player == null)
            {
                return;
            }

            // Every rule set is disabled first, so afterwards only the first set whose tag matches
            // is enabled. If no set carries the tag, Find returns null and the assignment throws,
            // with all sets already disabled.
            foreach (var item in player.controllers.maps.mapEnabler.ruleSets)
            {
                item.enabled = false;
            }
            player
                .controllers
                .maps
                .mapEnabler
                .ruleSets
                .Find(item => item.tag == Tag)
                .enabled = true;
            // Apply pushes the new enabled states to the player's controller maps.
            player.controllers.maps.mapEnabler.Apply();
        }
    }
}
