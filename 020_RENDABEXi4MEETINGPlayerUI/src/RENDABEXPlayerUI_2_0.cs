/*
 * Drives the in-meeting player HUD. It copies voice, tool, zoom, minimap, chat and presenter state
 * from static event hubs onto Unity UI widgets, and turns clicks on those widgets back into events
 * or tool window dialogs. Start wires the UI listeners first, applies the startup tool and the
 * saved minimap state, and then subscribes to the global events; OnDestroy removes them. The tool
 * window toggles share one ToggleGroup and the ToolWindow property, which must be assigned before
 * any of them turns on. Indicator images flag news for windows that are closed.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Globals;

namespace RENDABEX.i4MEETING.PlayerUI
{
    public class RENDABEXPlayerUI_2_0 : MonoBehaviour
    {
        [Header("Meeting Information")]
        [SerializeField]
        private TMP_Text MeetingIDText;

        [SerializeField]
        private GameObject PresenterFlag;

        [Header("Voice Information")]
        [SerializeField]
        private Image VoiceOn;

        [SerializeField]
        private Image VoiceOff;

        [SerializeField]
        private Image VoiceIndicator;

        [SerializeField]
        private Image VoiceLevel;

        [SerializeField]
        private Image MegaphoneLevel;

        [SerializeField]
        private Image Megaphone;

        [SerializeField]
        private GameObject VoiceObject;

        [SerializeField]
        private GameObject VoiceSeparator;

        [Header("Tools")]
        [SerializeField]
        private Toggle LaserTool;

        [SerializeField]
        private Toggle InfoTool;

        [Header("Zoom")]
        [SerializeField]
        private ZoomLevelPiktogram ZoomLevelPiktogram;

        [SerializeField]
        private Button ZoomButton;

        /// <summary>
        /// The POI, Info, User and Chat window toggles belong to this group. Each window's off
        /// handler asks the group whether any toggle is still on before closing the shared window.
        /// </summary>
        [Header("Tool Windows")]
        [SerializeField]
        private ToggleGroup ToolWindowToggleGroup;

        [Header("POI Tool Window")]
        [SerializeField]
        private Toggle PoiToolWindowToggle;

        [SerializeField]
        private Image PoiToolIndicator;

        [Header("Info Tool Window")]
        [SerializeField]
        private Toggle InfoToolWindowToggle;

        [SerializeField]
        private Image InfoToolIndicator;

        [Header("User Tool Window")]
        [SerializeField]
        private Toggle UserToolWindowToggle;

        [SerializeField]
        private Image UserToolIndicator;

        [Header("Chat Tool Window")]
        [SerializeField]
        private Toggle ChatToolWindowToggle;

        [SerializeField]
        private Image ChatToolIndicator;

        [Header("MiniMap")]
        [SerializeField]
        private Toggle MiniMapToggle;

        [SerializeField]
        private Animator MiniMapAnimator;

        /// <summary>
        /// Set by the megaphone start and stop events and read when the voice icons are redrawn.
        /// Listen and Talk then show megaphone graphics instead of the normal voice icons.
        /// </summary>
        private bool MegaphoneIsOn;

        /// <summary>
        /// Last voice mode received, kept so a megaphone start or stop can redraw the icons without
        /// a new mode event. It is forced to Offline on WebGL.
        /// </summary>
        private int VoiceMode;

        /// <summary>
        /// Window host that opens the POI, info, users and chat dialogs and closes them. It is not
        /// assigned here, so it must be set before a tool window toggle turns on or a dialog call
        /// will throw.
        /// </summary>
        public RENDABEXToolWindow ToolWindow { get; set; }

        private void Start()
        {
            if (RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                MeetingIDText.text = "ID: " + RENDABEXNetworkManager.RENDABEXSingelton.MeetingID;
            }
            // All four news indicators start hidden. They are lit only later, by events that
            // arrive while their window is closed.
            PoiToolIndicator.enabled = false;
            InfoToolIndicator.enabled = false;
            UserToolIndicator.enabled = false;
            ChatToolIndicator.enabled = false;
            // These listeners are attached before SelectToolOnStartUp and initStateMiniMap, so the
            // isOn changes made there already run the handlers and raise the tool and minimap
            // events.
            PoiToolWindowToggle.onValueChanged.AddListener(PoiToolWindowChangeValue);
            InfoToolWindowToggle.onValueChanged.AddListener(InfoToolWindowChangeValue);
            UserToolWindowToggle.onValueChanged.AddListener(UserToolWindowChangeValue);
            ChatToolWindowToggle.onValueChanged.AddListener(ChatToolWindowchangeValue);
            MiniMapToggle.onValueChanged.AddListener(MiniMapToggleChangeValue);
            LaserTool.onValueChanged.AddListener(LaserToolChangeValue);
            InfoTool.onValueChanged.AddListener(InfoToolChangeValue);

            // Removing the script-added click listeners first leaves ZoomButtonOnClick as the only
            // one.
            ZoomButton.onClick.RemoveAllListeners();
            ZoomButton.onClick.AddListener(ZoomButtonOnClick);

            if (RENDABEXUserRightsManager.Instance != null)
            {
                RENDABEXUserRightsManager.Instance.UserRightsUpdated += userRightsUpdate;
                // Applies the current presenter right once, so the flag is correct before the
                // first UserRightsUpdated event. The admin argument is passed as false and
                // userRightsUpdate ignores it anyway.
                userRightsUpdate(RENDABEXUserRightsManager.Instance.Presenter, false);
            }

            RENDABEXWorldEvents.onSetMiniMapState += updateMiniMapToggle;

            // Runs before this HUD subscribes to the tool events. Turning a toggle on here
            // therefore raises SelectToolActiv or LaserpointerActiv without coming back into
            // Instance_onActivSelectTool or Instance_onActivLaserpointer.
            SelectToolOnStartUp();
            initStateMiniMap();

            // This lookup reads MeetingID from the network singleton and is skipped when that
            // singleton does not exist yet.
            if (RENDABEXNetworkManager.RENDABEXSingelton != null && ManagerService<RENDABEXNetworkChat>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkChat chatManager))
            {
                // A chat manager that exists but is disabled hides the chat button. When no
                // manager is found, the button keeps its scene state until OnChatStatusChanged
                // arrives.
                if (!chatManager.IsChatEnabled)
                {
                    ChatToolWindowToggle.gameObject.SetActive(false);
                }
            }

            RENDABEXToolEvents.OnActivSelectTool += Instance_onActivSelectTool;
            RENDABEXToolEvents.OnInactivSelectTool += Instance_onInactivSelectTool;
            RENDABEXToolEvents.OnActivLaserpointer += Instance_onActivLaserpointer;
            RENDABEXToolEvents.OnInactivLaserpointer += Instance_onInactivLaserpointer;
            RENDABEXUiEvents.OnCloseToolWindow += Instance_onCloseToolWindow;
            RENDABEXUiEvents.OnOpenToolWindow += Instance_onOpenToolWindow;
            RENDABEXUiEvents.OnOpenPoiOverview += Instance_onOpenPoiOverview;
            RENDABEXUiEvents.OnClosePoiOverview += Instance_onClosePoiOverview;
            RENDABEXUiEvents.OnOpenUsersOverview += Instance_onOpenUserOverview;
            RENDABEXCharacterEvents.OnNewUserJoined += Instance_onNewUserJoint;
            RENDABEXCharacterEvents.OnInfoToolHitGameObject += Instance_onInfoToolHitGameObject;
            RENDABEXCharacterEvents.OnZoomLevelChanged += Instance_OnZoomLevelChanged;
            RENDABEXVoiceEvents.OnVoiceLevelChanged += Instance_onVoiceLevelChanged;
            RENDABEXVoiceEvents.OnVoiceModeChanged += Instance_onVoiceModeChanged;
            RENDABEXVoiceEvents.OnMegaphoneStart += RENDABEXVoiceEvents_OnMegaphoneStart;
            RENDABEXVoiceEvents.OnMegaphoneStop += RENDABEXVoiceEvents_OnMegaphoneStop;
            RENDABEXChatSystemEvents.OnChatStatusChanged += Instance_OnChatStatusChanged;
            RENDABEXChatSystemEvents.OnReceivedNewTextMessge += Instance_OnReceivedNewTextMessge;
            RENDABEXVisitPointsEvents.OnVisitPointListChanged += Instance_OnVisitPointListChanged;

            // WebGL starts in Offline mode, so the voice widget and its separator are hidden from
            // the first frame.
            if (RENDABEXPlatformHelper.IsWebGL)
            {
                Instance_onVoiceModeChanged((int)voiceEnum.Offline);
            }
        }

        /// <summary>
        /// Redraws with the stored mode so the normal voice icons replace the megaphone graphics at
        /// once.
        /// </summary>
        private void RENDABEXVoiceEvents_OnMegaphoneStop()
        {
            MegaphoneIsOn = false;
            Instance_onVoiceModeChanged(VoiceMode);
        }

        private void RENDABEXVoiceEvents_OnMegaphoneStart()
        {
            MegaphoneIsOn = true;
            Instance_onVoiceModeChanged(VoiceMode);
        }

        /// <summary>
        /// The message contents are not used; any incoming message only lights the chat indicator,
        /// and only while the chat window is closed.
        /// </summary>
        private void Instance_OnReceivedNewTextMessge(string Username, string Message, long UtcTimeStamp)
        {
            ActiveIdicatorChatTool();
        }

        private void Instance_OnChatStatusChanged(bool value)
        {
            if (value)
                ChatToolWindowToggle.gameObject.SetActive(true);
            else
                ChatToolWindowToggle.gameObject.SetActive(false);
        }

        private void Instance_OnZoomLevelChanged(float value)
        {
            ZoomLevelPiktogram.setZoomLevel(value);
        }

        private void ZoomButtonOnClick()
        {
            RENDABEXCharacterEvents.ZoomLevelUp();
        }

        /// <summary>
        /// A hit object lights the info indicator unless the info window is open, and a null hit
        /// hides it again.
        /// </summary>
        private void Instance_onInfoToolHitGameObject(GameObject obj)
        {
            if (obj != null)
            {
                ActiveIdicatorInfoTool();
            }
            else
            {
                InfoToolIndicator.enabled = false;
            }
        }

        private void Instance_OnVisitPointListChanged()
        {
            ActiveIdicatorPoiTool();
        }

        /// <summary>
        /// The isOn check keeps this from firing the toggle handler when the state already matches.
        /// Turning the toggle off leads to CheckTogglesAreOff.
        /// </summary>
        private void Instance_onClosePoiOverview()
        {
            if (PoiToolWindowToggle.isOn)
                PoiToolWindowToggle.isOn = false;
        }

        private void Instance_onOpenPoiOverview()
        {
            if (!PoiToolWindowToggle.isOn)
                PoiToolWindowToggle.isOn = true;
        }

        private void Instance_onOpenUserOverview()
        {
            if (!UserToolWindowToggle.isOn)
                UserToolWindowToggle.isOn = true;
        }

        private void Instance_onNewUserJoint()
        {
            ActiveIdicatorUserTool();
        }

        /// <summary>
        /// Starts by hiding every voice and megaphone image, then enables only the set for the
        /// mode. Talk with the megaphone on shows VoiceIndicator, MegaphoneLevel and Megaphone;
        /// without it, VoiceIndicator, VoiceOn and VoiceLevel. Listen shows only Megaphone or
        /// VoiceOn. A value with no matching case leaves all icons hidden and VoiceObject as it
        /// was.
        /// </summary>
        private void Instance_onVoiceModeChanged(int value)
        {
            VoiceMode = value;
            if (RENDABEXPlatformHelper.IsWebGL)
            {
                VoiceMode = (int)voiceEnum.Offline;
            }

            MegaphoneLevel.enabled = false;
            Megaphone.enabled = false;

            VoiceOff.enabled = false;
            VoiceOn.enabled = false;
            VoiceLevel.enabled = false;
            VoiceIndicator.enabled = false;
            switch ((voiceEnum)value)
            {
                default:
                    break;
                case voiceEnum.Listen:
                    VoiceObject.SetActive(true);
                    VoiceSeparator.SetActive(true);
                    if (MegaphoneIsOn)
                    {
                        Megaphone.enabled = true;
                        break;
                    }
                    VoiceOn.enabled = true;
                    break;
                case voiceEnum.Mute:
                    VoiceOff.enabled = true;
                    VoiceObject.SetActive(true);
                    VoiceSeparator.SetActive(true);
                    break;
                case voiceEnum.Talk:
                    VoiceIndicator.enabled = true;
                    VoiceObject.SetActive(true);
                    VoiceSeparator.SetActive(true);
                    if (MegaphoneIsOn)
                    {
                        MegaphoneLevel.enabled = true;
                        Megaphone.enabled = true;
                        break;
                    }
                    VoiceOn.enabled = true;
                    VoiceLevel.enabled = true;
                    break;
                case voiceEnum.Offline:
                    VoiceObject.SetActive(false);
                    VoiceSeparator.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// The level is written to both bars, so the one that becomes visible after a megaphone
        /// switch already shows the current level.
        /// </summary>
        private void Instance_onVoiceLevelChanged(float value)
        {
            VoiceLevel.fillAmount = value;
            MegaphoneLevel.fillAmount = value;
        }

        /// <summary>
        /// This handler is subscribed and unsubscribed but does nothing; an open request changes no
        /// HUD state.
        /// </summary>
        private void Instance_onOpenToolWindow()
        {
        }

        /// <summary>
        /// Each toggle that turns off runs its own off handler. When the last one is off,
        /// CheckTogglesAreOff closes the shared ToolWindow.
        /// </summary>
        private void Instance_onCloseToolWindow()
        {
            ToolWindowToggleGroup.SetAllTogglesOff();
        }

        /// <summary>
        /// Mirrors a laser pointer activated elsewhere, for example from the radial menu. Setting
        /// isOn runs LaserToolChangeValue, which raises LaserpointerActiv again; the isOn guard
        /// stops the echo from reassigning the toggle.
        /// </summary>
        private void Instance_onActivLaserpointer()
        {
            if (!LaserTool.isOn)
            {
                LaserTool.isOn = true;
            }
        }

        private void Instance_onInactivLaserpointer()
        {
            if (LaserTool.isOn)
            {
                LaserTool.isOn = false;
            }
        }

        private void Instance_onActivSelectTool()
        {
            if (!InfoTool.isOn)
            {
                InfoTool.isOn = true;
            }
        }

        private void Instance_onInactivSelectTool()
        {
            if (InfoTool.isOn)
            {
                InfoTool.isOn = false;
            }
        }

        /// <summary>
        /// Passes the sprite of the toggle's target graphic with the event, so listeners can show
        /// the icon of the selected tool. The target graphic must carry an Image component, or the
        /// sprite lookup throws.
        /// </summary>
        private void InfoToolChangeValue(bool isOn)
        {
            if (isOn)
            {
                RENDABEXToolEvents.SelectToolActiv(InfoTool.targetGraphic.GetComponent<Image>().sprite);
            }
            else
            {
                RENDABEXToolEvents.SelectToolInactiv(InfoTool.targetGraphic.GetComponent<Image>().sprite);
            }
        }

        private void LaserToolChangeValue(bool isOn)
        {
            if (isOn)
            {
                RENDABEXToolEvents.LaserpointerActiv(LaserTool.targetGraphic.GetComponent<Image>().sprite);
            }
            else
            {
                RENDABEXToolEvents.LaserpointerInactiv(LaserTool.targetGraphic.GetComponent<Image>().sprite);
            }
        }

        /// <summary>
        /// Reads the value MiniMapStateToPlayerPrefs writes, with 0 (off) when nothing is stored.
        /// Any stored value other than 0 or 1 leaves the toggle as the scene set it.
        /// </summary>
        private void initStateMiniMap()
        {
            int savedState = PlayerPrefs.GetInt("MiniMapEnabled", 0);
            if (savedState == 1)
            {
                MiniMapToggle.isOn = true;
            }
            else if (savedState == 0)
            {
                MiniMapToggle.isOn = false;
            }
        }

        /// <summary>
        /// Does nothing without a radial menu manager. Modes other than e_Info and e_Laser leave
        /// both tool toggles as they are.
        /// </summary>
        private void SelectToolOnStartUp()
        {
            if (RENDABEXRadialMenuManager.Instance == null)
            {
                return;
            }

            switch (RENDABEXRadialMenuManager.Instance.currentMode)
            {
                case RENDABEXRadialElementFunktion.e_Info:
                    InfoTool.isOn = true;
                    break;
                case RENDABEXRadialElementFunktion.e_Laser:
                    LaserTool.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Applies a minimap state that arrives from the world event and persists it. The next
        /// session's initStateMiniMap then restores it as 1 or 0.
        /// </summary>
        private void updateMiniMapToggle(bool isOn)
        {
            MiniMapToggle.isOn = isOn;
            this.MiniMapStateToPlayerPrefs(isOn);
        }

        private void MiniMapStateToPlayerPrefs(bool state)
        {
            PlayerPrefs.SetInt("MiniMapEnabled", state ? 1 : 0);
            // Saving at once writes the preference to storage instead of waiting for the
            // application to quit.
            PlayerPrefs.Save();
        }

        private void userRightsUpdate(bool Presenter, bool Admin)
        {
            PresenterFlag.SetActive(Presenter);
        }

        /// <summary>
        /// Every subscription made in Start is dropped here, when the object is destroyed.
        /// Disabling and re-enabling the object keeps this HUD reacting to events.
        /// </summary>
        private void OnDestroy()
        {
            PoiToolWindowToggle.onValueChanged.RemoveAllListeners();
            InfoToolWindowToggle.onValueChanged.RemoveAllListeners();
            UserToolWindowToggle.onValueChanged.RemoveAllListeners();
            ChatToolWindowToggle.onValueChanged.RemoveAllListeners();
            MiniMapToggle.onValueChanged.RemoveAllListeners();
            LaserTool.onValueChanged.RemoveAllListeners();
            InfoTool.onValueChanged.RemoveAllListeners();

            if (RENDABEXUserRightsManager.Instance != null)
            {
                RENDABEXUserRightsManager.Instance.UserRightsUpdated -= userRightsUpdate;
            }

            RENDABEXWorldEvents.onSetMiniMapState -= updateMiniMapToggle;

            RENDABEXToolEvents.OnActivSelectTool -= Instance_onActivSelectTool;
            RENDABEXToolEvents.OnInactivSelectTool -= Instance_onInactivSelectTool;
            RENDABEXToolEvents.OnActivLaserpointer -= Instance_onActivLaserpointer;
            RENDABEXToolEvents.OnInactivLaserpointer -= Instance_onInactivLaserpointer;
            RENDABEXUiEvents.OnCloseToolWindow -= Instance_onCloseToolWindow;
            RENDABEXUiEvents.OnOpenToolWindow -= Instance_onOpenToolWindow;
            RENDABEXUiEvents.OnOpenPoiOverview -= Instance_onOpenPoiOverview;
            RENDABEXUiEvents.OnClosePoiOverview -= Instance_onClosePoiOverview;
            RENDABEXUiEvents.OnOpenUsersOverview -= Instance_onOpenUserOverview;
            RENDABEXCharacterEvents.OnNewUserJoined -= Instance_onNewUserJoint;
            RENDABEXCharacterEvents.OnInfoToolHitGameObject -= Instance_onInfoToolHitGameObject;
            RENDABEXCharacterEvents.OnZoomLevelChanged -= Instance_OnZoomLevelChanged;
            RENDABEXVoiceEvents.OnVoiceLevelChanged -= Instance_onVoiceLevelChanged;
            RENDABEXVoiceEvents.OnVoiceModeChanged -= Instance_onVoiceModeChanged;
            RENDABEXVoiceEvents.OnMegaphoneStart -= RENDABEXVoiceEvents_OnMegaphoneStart;
            RENDABEXVoiceEvents.OnMegaphoneStop -= RENDABEXVoiceEvents_OnMegaphoneStop;

            RENDABEXChatSystemEvents.OnChatStatusChanged -= Instance_OnChatStatusChanged;
            RENDABEXChatSystemEvents.OnReceivedNewTextMessge -= Instance_OnReceivedNewTextMessge;
            RENDABEXVisitPointsEvents.OnVisitPointListChanged -= Instance_OnVisitPointListChanged;
        }

        /// <summary>
        /// Announces the new state to the world first, then plays the matching animator trigger;
        /// the animator must define both MiniMapOn and MiniMapOff.
        /// </summary>
        private void MiniMapToggleChangeValue(bool isOn)
        {
            RENDABEXWorldEvents.SetMiniMapState(isOn);

            if (isOn)
            {
                MiniMapAnimator.SetTrigger("MiniMapOn");
            }
            else
            {
                MiniMapAnimator.SetTrigger("MiniMapOff");
            }
        }

        /// <summary>
        /// All four tool window handlers follow one pattern: turning on clears that window's
        /// indicator and opens its dialog, and turning off closes the window only if no toggle in
        /// the group remains on.
        /// </summary>
        private void PoiToolWindowChangeValue(bool isOn)
        {
            if (isOn)
            {
                PoiToolWindowActiv();
            }
            else
            {
                CheckTogglesAreOff();
            }
        }

        /// <summary>
        /// The indicator is cleared before the dialog opens, because the window that showed the
        /// news is now visible.
        /// </summary>
        private void PoiToolWindowActiv()
        {
            PoiToolIndicator.enabled = false;
            ToolWindow.RunPOIDialog();
        }

        /// <summary>
        /// Public so other code can flag news for the POI window. Nothing is lit while the window
        /// is already open.
        /// </summary>
        public void ActiveIdicatorPoiTool()
        {
            if (!PoiToolWindowToggle.isOn)
            {
                PoiToolIndicator.enabled = true;
            }
        }

        private void InfoToolWindowChangeValue(bool isOn)
        {
            if (isOn)
            {
                InfoToolWindowActiv();
            }
            else
            {
                CheckTogglesAreOff();
            }
        }

        private void InfoToolWindowActiv()
        {
            InfoToolIndicator.enabled = false;
            ToolWindow.RunInfoDialog();
        }

        public void ActiveIdicatorInfoTool()
        {
            if (!InfoToolWindowToggle.isOn)
            {
                InfoToolIndicator.enabled = true;
            }
        }

        private void UserToolWindowChangeValue(bool isOn)
        {
            if (isOn)
            {
                UserToolWindowActiv();
            }
            else
            {
                CheckTogglesAreOff();
            }
        }

        private void UserToolWindowActiv()
        {
            UserToolIndicator.enabled = false;
            ToolWindow.RunUsersDialog();
        }

        public void ActiveIdicatorUserTool()
        {
            if (!UserToolWindowToggle.isOn)
            {
                UserToolIndicator.enabled = true;
            }
        }

        private void ChatToolWindowchangeValue(bool isOn)
        {
            if (isOn)
            {
                ChatToolWindowActiv();
            }
            else
            {
                CheckTogglesAreOff();
            }
        }

        private void ChatToolWindowActiv()
        {
            ChatToolIndicator.enabled = false;
            ToolWindow.RunChatDialog();
        }

        public void ActiveIdicatorChatTool()
        {
            if (!ChatToolWindowToggle.isOn)
            {
                ChatToolIndicator.enabled = true;
            }
        }

        /// <summary>
        /// Closes the window only when the group reports no toggle on. When one window replaces
        /// another, the new toggle already counts as on, so the shared window stays open and only
        /// shows the new dialog.
        /// </summary>
        private void CheckTogglesAreOff()
        {
            if (!ToolWindowToggleGroup.AnyTogglesOn())
            {
                ToolWindow.ToolWindowClose();
            }
        }
    }
}
