/*
 * Drives a client-side radial menu built from a fixed table of five buttons. The buttons are
 * indexed by key, filtered by platform and presenter rights, and registered again with the menu
 * named CSGRADIALMENUNAME whenever the language, the user rights or the active tool changes. A
 * button press goes through callback, which runs the button's handlers and then closes the menu.
 * Tool events raised anywhere update currentMode, and a rebuild one frame later copies that mode
 * into the laser and select buttons' isOn. Event subscriptions are made one frame after OnEnable
 * and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using RENDABEX.i4MEETING.VR.Interaction;
using Rewired;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.PlatformHelper;
using Lean.Localization;
using RENDABEX.i4MEETING.Player.Manager;

namespace RENDABEX.i4MEETING.RadialMenu
{
    public class RENDABEXRadialMenuManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake and cleared in OnDestroy, so it is null on server
        /// platforms and before any Awake has run.
        /// </summary>
        public static RENDABEXRadialMenuManager Instance { get; private set; }

        public static bool IsInitialized
        {
            get
            {
                return Instance != null;
            }
        }
        
        /// <summary>
        /// Start sets this to laserPointer, which matches the laser entry's isOn = true in
        /// ButtonsList; RebuildMenu derives the two tool buttons' isOn from this value.
        /// </summary>
        public RENDABEXRadialElementFunktion currentMode = RENDABEXRadialElementFunktion.empty;

        /// <summary>
        /// Each Button.key must be unique because Start adds the entries to ButtonDict with Add.
        /// RebuildMenu matches the keys "laser" and "select_local" case-insensitively. Only the two
        /// toggle entries have OnInactiv; the others only react to activation.
        /// </summary>
        public RENDABEXRadialMenuLocalization[] ButtonsList = new RENDABEXRadialMenuLocalization[] {
            new RENDABEXRadialMenuLocalization() {
                FallbackText = "Laser Tool",
                isToggle = true,
                OnlyForPresenter = false,
                isVisibleOnMobile = false,
                isOn = true,
                TranslationName = "INGAME/RADIALMENU/LASER",
                Button = new UltimateRadialButtonInfo() {
                    key = "laser",
                    name = "Laser",
                    id = 0
                },
                OnActiv = LaserpointerActivAction,
                OnInactiv = LaserpointerInactivAction
            },
            new RENDABEXRadialMenuLocalization() {
                FallbackText = "Select Tool",
                isToggle = true,
                OnlyForPresenter = false,
                isVisibleOnMobile = false,
                isOn = false,
                TranslationName = "INGAME/RADIALMENU/SELECTLOCAL",
                Button = new UltimateRadialButtonInfo() {
                    key = "Select_Local",
                    name = "Select local",
                    id = 0
                },
                OnActiv = SelectLocalActivAction,
                OnInactiv = SelectLocalInactivAction
            },
            new RENDABEXRadialMenuLocalization() {
                FallbackText = "Call all players",
                isToggle = false,
                OnlyForPresenter = true,
                isVisibleOnMobile = true,
                isOn = false,
                TranslationName = "CONTROLL/CALLALLPLAYER",
                Button = new UltimateRadialButtonInfo() {
                    key = "call_all_players",
                    name = "Call all players",
                    id = 0
                },
                OnActiv = CallAllPlayersAction
            },
            new RENDABEXRadialMenuLocalization() {
                FallbackText = "Open Poi List",
                isToggle = false,
                OnlyForPresenter = false,
                isVisibleOnMobile = true,
                isOn = false,
                TranslationName = "INGAME/RADIALMENU/OPENPOILIST",
                Button = new UltimateRadialButtonInfo() {
                    key = "open_poi_list",
                    name = "open poi List",
                    id = 0
                },
                OnActiv = PoiListAction
            },
            new RENDABEXRadialMenuLocalization() {
                FallbackText = "Open Mainmenu",
                isToggle = false,
                OnlyForPresenter = false,
                isVisibleOnMobile = true,
                isOn = false,
                TranslationName = "INGAME/RADIALMENU/OPENMENU",
                Button = new UltimateRadialButtonInfo() {
                    key = "open_menu",
                    name = "Open Mainmenu",
                    id = 0
                },
                OnActiv = MenuAktion
            }
        };

        /// <summary>
        /// Filled once in Start. RebuildMenu registers buttons in this dictionary's enumeration
        /// order, and callback looks buttons up here by the key it receives.
        /// </summary>
        public Dictionary<string, RENDABEXRadialMenuLocalization> ButtonDict = new Dictionary<string, RENDABEXRadialMenuLocalization>();

        private const String CSGRADIALMENUNAME = "rendabexMenu";
        /// <summary>
        /// Starts false, so presenter-only buttons such as "call all players" stay hidden until
        /// ChangePresenter(true) runs.
        /// </summary>
        private bool PresenterMode;
        /// <summary>
        /// Set by the menu-enabled handler and cleared by the menu-disabled handler; exposed as
        /// RadialMenuIsShown.
        /// </summary>
        private bool isShown;

        private void Awake()
        {
            // On a server the whole GameObject is removed, and the early return leaves Instance
            // unset.
            if(RENDABEXPlatformHelper.IsServerPlatform)
            {
                Destroy(this.gameObject);
                return;
            }

            // A second manager removes only its own component, not its GameObject. In the editor
            // DestroyImmediate is used; otherwise Destroy is used.
            if (IsInitialized && Instance != this)
            {
                if (Application.isEditor)
                {
                    DestroyImmediate(this);
                }
                else
                {
                    Destroy(this);
                }
            }
            else if (!IsInitialized)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            // The check keeps a destroyed duplicate from clearing the instance that is still live.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            // Set before the first RebuildMenu so that the laser button is drawn selected from the
            // start.
            currentMode = RENDABEXRadialElementFunktion.laserPointer;

            foreach(RENDABEXRadialMenuLocalization but in this.ButtonsList)
            {
                // A duplicate key makes Add throw, which ends Start before the menu is built.
                ButtonDict.Add(but.Button.key, but);
            }

            this.RebuildMenu();

            // The try wraps the whole loop, so the first button whose icon or texture access
            // throws stops the bias change for every later button; the empty catch hides that.
            try
            {
                foreach (RENDABEXRadialMenuLocalization but in this.ButtonsList)
                {
                    but.Button.icon.texture.mipMapBias = -1f;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Subscribes at the end of the frame in which OnEnable ran. Any exception is logged, and
        /// every subscription after the failing line is left unmade; for example, a null
        /// RENDABEXUserRightsManager.Instance skips all tool-event handlers.
        /// </summary>
        IEnumerator waitForFrame()
        {
            yield return new WaitForEndOfFrame();
            try
            {
                UltimateRadialMenu.ReturnComponent(CSGRADIALMENUNAME).OnMenuEnabled += this.RENDABEXRadialMenuManager_OnRadialMenuEnabled;
                UltimateRadialMenu.ReturnComponent(CSGRADIALMENUNAME).OnMenuDisabled += this.RENDABEXRadialMenuManager_OnRadialMenuDisabled;
                LeanLocalization.OnLocalizationChanged += this.LeanLocalization_OnLocalizationChanged;

                RENDABEXUiEvents.OnOpenMenu += RENDABEXUiEvents_OnOpenMenu;
                RENDABEXUserRightsManager.Instance.UserRightsUpdated += this.updateUserRights;

                RENDABEXToolEvents.OnActivLaserpointer += LaserpointerActivMode;
                RENDABEXToolEvents.OnActivSelectTool += SelectToolActivMode;
                RENDABEXToolEvents.OnInactivLaserpointer += LaserpointerInactivMode;
                RENDABEXToolEvents.OnInactivSelectTool += SelectToolInactivMode;

                // Each tool event has two handlers: the mode update runs first, and the rebuild is
                // deferred to the end of the frame, so the rebuild reads currentMode after it has
                // already changed.
                RENDABEXToolEvents.OnActivLaserpointer += RebuildMenuDelayed;
                RENDABEXToolEvents.OnActivSelectTool += RebuildMenuDelayed;
                RENDABEXToolEvents.OnInactivLaserpointer += RebuildMenuDelayed;
                RENDABEXToolEvents.OnInactivSelectTool += RebuildMenuDelayed;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at register RadialMenu Callbacks : " + ex.Message);
            }
        }

        private void LeanLocalization_OnLocalizationChanged()
        {
            RebuildMenu();
        }

        private void OnEnable()
        {
            StartCoroutine(waitForFrame());
        }

        private void OnDisable()
        {
            UltimateRadialMenu.ReturnComponent(CSGRADIALMENUNAME).OnMenuEnabled -= this.RENDABEXRadialMenuManager_OnRadialMenuEnabled;
            UltimateRadialMenu.ReturnComponent(CSGRADIALMENUNAME).OnMenuDisabled -= this.RENDABEXRadialMenuManager_OnRadialMenuDisabled;
            RENDABEXUserRightsManager.Instance.UserRightsUpdated -= this.updateUserRights;

            RENDABEXUiEvents.OnOpenMenu -= RENDABEXUiEvents_OnOpenMenu;
            LeanLocalization.OnLocalizationChanged -= this.LeanLocalization_OnLocalizationChanged;

            RENDABEXToolEvents.OnActivLaserpointer -= LaserpointerActivMode;
            RENDABEXToolEvents.OnActivSelectTool -= SelectToolActivMode;
            RENDABEXToolEvents.OnInactivLaserpointer -= LaserpointerInactivMode;
            RENDABEXToolEvents.OnInactivSelectTool -= SelectToolInactivMode;

            RENDABEXToolEvents.OnActivLaserpointer -= RebuildMenuDelayed;
            RENDABEXToolEvents.OnActivSelectTool -= RebuildMenuDelayed;
            RENDABEXToolEvents.OnInactivLaserpointer -= RebuildMenuDelayed;
            RENDABEXToolEvents.OnInactivSelectTool -= RebuildMenuDelayed;
        }
        
        /// <summary>
        /// Every tool event starts its own coroutine. Switching from laser to select raises an
        /// inactive event and then an active one, which queues two rebuilds in the same frame.
        /// </summary>
        private void RebuildMenuDelayed()
        {
            StartCoroutine(RebuildMenuCoroutine());
        }

        /// <summary>
        /// The rebuild waits for the end of the frame, so it runs after callback has finished and
        /// overwrites the tool buttons' isOn with values derived from currentMode.
        /// </summary>
        private IEnumerator RebuildMenuCoroutine()
        {
            yield return new WaitForEndOfFrame();
            this.RebuildMenu();
        }

        // The tool chosen here or on the HUD is the current mode; switching a tool off leaves no
        // mode unless the other tool has already taken over.
        private void LaserpointerActivMode()
        {
            currentMode = RENDABEXRadialElementFunktion.laserPointer;
        }

        private void SelectToolActivMode()
        {
            currentMode = RENDABEXRadialElementFunktion.information;
        }

        /// <summary>
        /// Example: callback switching from select to laser raises SelectToolInactiv while the mode
        /// is information, which sets it to empty; LaserpointerActiv then sets laserPointer.
        /// </summary>
        private void LaserpointerInactivMode()
        {
            if (currentMode == RENDABEXRadialElementFunktion.laserPointer)
            {
                currentMode = RENDABEXRadialElementFunktion.empty;
            }
        }

        private void SelectToolInactivMode()
        {
            if (currentMode == RENDABEXRadialElementFunktion.information)
            {
                currentMode = RENDABEXRadialElementFunktion.empty;
            }
        }

        /// <summary>
        /// Any OnOpenMenu event closes the radial menu.
        /// </summary>
        private void RENDABEXUiEvents_OnOpenMenu()
        {
            DisableMenu();
        }

        /// <summary>
        /// The Admin flag is ignored; only the presenter flag changes which buttons appear.
        /// </summary>
        private void updateUserRights(bool Presenter, bool Admin)
        {
            ChangePresenter(Presenter);
        }

        /// <summary>
        /// Rebuilds the menu from scratch. On a mobile platform only entries with isVisibleOnMobile
        /// are kept, and presenter-only entries need PresenterMode. For example, a mobile
        /// non-presenter gets two buttons: the POI list and the main menu. Labels are refreshed
        /// from localization on every rebuild, and selection is applied after each button is
        /// registered.
        /// </summary>
        private void RebuildMenu()
        {
            UltimateRadialMenu.ClearMenu(CSGRADIALMENUNAME, 0);
            foreach (RENDABEXRadialMenuLocalization but in ButtonDict.Values)
            {
                if (!RENDABEXPlatformHelper.IsMobilePlatform || but.isVisibleOnMobile)
                {
                    if (this.PresenterMode || !but.OnlyForPresenter)
                    {
                        but.Button.name = but.getLocalizationText();
                        if (but.Button.key.ToLower() == "laser")
                        {
                            // Only the two tool buttons take their state from currentMode; the
                            // other entries keep whatever isOn callback last left them.
                            but.isOn = currentMode == RENDABEXRadialElementFunktion.laserPointer;
                        }
                        else if (but.Button.key.ToLower() == "select_local")
                        {
                            but.isOn = currentMode == RENDABEXRadialElementFunktion.information;
                        }

                        UltimateRadialMenu.RegisterButton(CSGRADIALMENUNAME, callback, but.Button);

                        if (but.isOn)
                        {
                            but.Button.SelectButton(false);
                        }
                        else
                        {
                            but.Button.DeselectButton();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the menu is marked shown, so repeated disable events call HideRadialMenu
        /// once.
        /// </summary>
        private void RENDABEXRadialMenuManager_OnRadialMenuDisabled()
        {
            if (this.isShown)
            {
                this.isShown = false;
                if (RENDABEXCursorManager.Instance != null)
                {
                    RENDABEXCursorManager.Instance.HideRadialMenu();
                }
            }
        }

        private void RENDABEXRadialMenuManager_OnRadialMenuEnabled()
        {
            this.isShown = true;
            // On WebGL the cursor manager is not told that the menu opened, but isShown is still
            // set, so HideRadialMenu is still called when the menu closes.
            if (Application.platform != RuntimePlatform.WebGLPlayer && RENDABEXCursorManager.Instance != null)
            {
                RENDABEXCursorManager.Instance.ShowRadialMenu();
            }
        }

        /// <summary>
        /// Rebuilds at once rather than at the end of the frame, so the presenter-only buttons
        /// appear or disappear immediately.
        /// </summary>
        public void ChangePresenter(bool value)
        {
            this.PresenterMode = value;
            this.RebuildMenu();
        }

        /// <summary>
        /// Looks the component up by name on every access; RadialMenuIsActiv, DisableMenu and
        /// EnableMenu all go through it.
        /// </summary>
        public UltimateRadialMenu RadialMenu
        {
            get
            {
                return UltimateRadialMenu.ReturnComponent(CSGRADIALMENUNAME);
            }
        }

        public bool RadialMenuIsActiv
        {
            get
            {
                return this.RadialMenu.IsEnabled;
            }
        }

        public bool RadialMenuIsShown
        {
            get
            {
                return this.isShown;
            }
        }

        /// <summary>
        /// An unknown key returns before DisableMenu, so the menu stays open. A non-toggle button
        /// only fires OnActiv and leaves the toggles as they were. Exceptions from the handlers are
        /// logged, and the menu is still closed afterwards.
        /// </summary>
        private void callback(String key)
        {
            if (!ButtonDict.ContainsKey(key))
                return;

            try
            {
                if (ButtonDict[key].isToggle)
                {
                    // Uses the button's Selected state from the menu, not isOn, to decide whether
                    // pressing the button turns it off.
                    if (ButtonDict[key].Button.Selected)
                    {
                        ButtonDict[key].OnInactiv?.Invoke(ButtonDict[key].Button);
                        
                        ButtonDict[key].Button.DeselectButton();
                        ButtonDict[key].isOn = false;
                    }
                    else
                    {
                        // Example: with laser on, choosing select calls the laser's OnInactiv,
                        // deselects every button and clears every isOn, then selects select and
                        // calls its OnActiv. The inner try keeps the loop going if a single
                        // deselect throws.
                        foreach (RENDABEXRadialMenuLocalization but in ButtonDict.Values)
                        {
                            if (but.isOn)
                            {
                                but.OnInactiv?.Invoke(but.Button);
                            }
                            try
                            {
                                but.Button.DeselectButton();
                            } catch (Exception) { }
                            but.isOn = false;
                        }


                        ButtonDict[key].Button.SelectButton(false);
                        ButtonDict[key].isOn = true;
                        ButtonDict[key].OnActiv?.Invoke(ButtonDict[key].Button);
                    }
                }
                else
                {
                    ButtonDict[key].OnActiv?.Invoke(ButtonDict[key].Button);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error on RadialMenu button callback function : " + ex.Message);
            }

            // Runs after every known key, even after a logged error.
            this.DisableMenu();
        }

        /// <summary>
        /// These static handlers pass the pressed button's icon on to the matching tool or UI
        /// event; they stay static because the ButtonsList field initializer refers to them.
        /// </summary>
        private static void LaserpointerActivAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXToolEvents.LaserpointerActiv(ButtonInfo.icon);
        }

        private static void LaserpointerInactivAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXToolEvents.LaserpointerInactiv(ButtonInfo.icon);
        }

        private static void MenuAktion(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXUiEvents.OpenMenu();
        }

        private static void PoiListAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXUiEvents.OpenPoiOverview();
        }

        private static void CallAllPlayersAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXCharacterEvents.CallAllPlayers();
        }

        private static void SelectLocalActivAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXToolEvents.SelectToolActiv(ButtonInfo.icon);
        }

        private static void SelectLocalInactivAction(UltimateRadialButtonInfo ButtonInfo)
        {
            RENDABEXToolEvents.SelectToolInactiv(ButtonInfo.icon);
        }

        /// <summary>
        /// Both methods act on the component found by CSGRADIALMENUNAME at the moment of the call.
        /// </summary>
        public void DisableMenu()
        {
            this.RadialMenu.Disable();
        }
        public void EnableMenu()
        {
            this.RadialMenu.Enable();
        }
    }
}
