using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.Trilib.Helper;
using Lean.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.PlayerUI
{
    /// <summary>
    /// This class serves as the manager for various dialog windows that can be opened in the PlayerUI scene
    /// </summary>
    public class RENDABEXToolWindow : MonoBehaviour
    {
        // Enum defining the types of dialog windows that can be open
        private enum toolWindowMode { None = 0, POI = 1, Info = 2, Users = 3, Chat = 4 }

        // OBJECT REFERENCES
        private toolWindowMode CurrentMode = toolWindowMode.None;
        /// <summary>
        /// Tracks whether the panel is slid in; every event handler checks it so hidden views are
        /// never rebuilt.
        /// </summary>
        private bool isShow = false;

        #region Inspector Objects
        /// <summary>
        /// The game object to fill with different content
        /// </summary>
        [SerializeField]
        private GameObject RootObjectToFill;

        /// <summary>
        /// The title objects, that displayes the name of the current tool
        /// </summary>
        [SerializeField]
        private TMP_Text title;

        /// <summary>
        /// The icon of the current displayed dialog
        /// </summary>
        [SerializeField]
        private Image DialogIcon;

        #region Sprites
        /// <summary>
        /// The icon for the visit point dialog
        /// </summary>
        [Header("Sprites")]
        [SerializeField]
        private Sprite POIIcon;

        /// <summary>
        /// the icon for the information dialog
        /// </summary>
        [SerializeField]
        private Sprite InfoIcon;

        /// <summary>
        /// The icon for the users dialog
        /// </summary>
        [SerializeField]
        private Sprite UsersIcon;

        /// <summary>
        /// The icon for the chat dialog
        /// </summary>
        [SerializeField]
        private Sprite ChatIcon;

        /// <summary>
        /// The icon for the normal user in the user dialog
        /// </summary>
        [SerializeField]
        private Sprite UserIcon;
        /// <summary>
        /// Replaces the user icon sprite in the users view for players whose IsPresenter is true;
        /// the skin color tint is still applied.
        /// </summary>
        [SerializeField]
        private Sprite PresenterIcon;
        #endregion

        #region Prefabs
        /// <summary>
        /// Prefab for the Scrollview
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        private GameObject ScrollViewPrefab;

        /// <summary>
        /// Users dialog prefab
        /// </summary>
        [SerializeField]
        private GameObject UsersPrefab;

        /// <summary>
        /// POI prefab
        /// </summary>
        [SerializeField]
        private GameObject PoiPrefab;

        /// <summary>
        /// Information title prefab
        /// </summary>
        [SerializeField]
        private GameObject InformationTitlePrefab;

        /// <summary>
        /// Information prefab
        /// </summary>
        [SerializeField]
        private GameObject InformationPrefab;

        /// <summary>
        /// Preview image prefab for the information dialog
        /// </summary>
        [SerializeField]
        private GameObject PreviewPrefab;

        /// <summary>
        /// prefab for a single chat message
        /// </summary>
        [SerializeField]
        private GameObject ChatPrefab;

        /// <summary>
        /// Prefab for the user input object
        /// </summary>
        [SerializeField]
        private GameObject ChatButtomPrefab;
        #endregion

        #region Animation
        /// <summary>
        /// Stores an offset from the border of the root object
        /// </summary>
        [SerializeField]
        private float DialogXOffset = 30;

        /// <summary>
        /// The default animation duration
        /// </summary>
        [Range(0.1f, 5f)]
        [SerializeField]
        private float AnimationDuration = 1;

        /// <summary>
        /// The transform component if the parent object
        /// </summary>
        [Header("Animation")]
        [SerializeField]
        private RectTransform DialogTransform;
        #endregion

        #endregion

        #region Dialog Content
        /// <summary>
        /// Stores a reference to the last hit gameobject
        /// </summary>
        private GameObject lastInfoGameObject;

        /// <summary>
        /// Variable to check if the Preview game object should be displayed.
        /// </summary>
        private bool ShowPreview = false;

        /// <summary>
        /// Instantiated preview game object
        /// </summary>
        private GameObject PreviewGameObject;

        /// <summary>
        /// The content of the scrollview
        /// </summary>
        private RectTransform Content;
        #endregion

        /// <summary>
        /// Keys listed in the object's INF_SELECT metadata, split on ';', that decide which info
        /// rows are shown and in what order.
        /// </summary>
        private string[] displayFollowingKeys;

        #region Events
        /// <summary>
        /// Every subscription here has a matching unsubscribe in OnDisable; add or remove handlers
        /// in pairs so a disabled panel never receives events.
        /// </summary>
        private void OnEnable()
        {
            //User events
            RENDABEXCharacterEvents.OnNewUserJoined += Instance_onUserEvent;
            // Join and leave both just rebuild the users list, so one handler serves both.
            RENDABEXCharacterEvents.OnUserLeave += Instance_onUserEvent;
            RENDABEXCharacterEvents.OnOtherUserChangedName += Instance_onOtherUserChangedName;
            RENDABEXCharacterEvents.OnChangeCharColor += Instance_onChangeCharColor;
            RENDABEXCharacterEvents.OnOtherUserChangedColor += Instance_onOtherUserChangeCharColor;

            //Info events
            RENDABEXCharacterEvents.OnInfoToolHitGameObject += Instance_onInfoToolHitGameObject;

            //Chat events
            RENDABEXChatSystemEvents.OnReceivedNewTextMessge += Instance_OnReceivedNewTextMessge;
            RENDABEXChatSystemEvents.OnClearTextChat += Instance_OnClearTextChat;
            // Lets the chat view close itself when chat is turned off.
            RENDABEXChatSystemEvents.OnChatStatusChanged += Instance_OnChatStatusChanged;

            //Poi events
            RENDABEXVisitPointsEvents.OnVisitPointListChanged += Instance_OnVisitPointListChanged;


            // Any change in a user's teleport state rebuilds the users list so the status marker
            // on each row stays current.
            RENDABEXTeleportEvents.OnUserAcceptForTeleport += RENDABEXTeleportEvents_OnUserAcceptForTeleport;
            RENDABEXTeleportEvents.OnUserRejectForTeleport += RENDABEXTeleportEvents_OnUserRejectForTeleport;
            RENDABEXTeleportEvents.OnUserWaitForTeleport += RENDABEXTeleportEvents_OnUserWaitForTeleport;
            RENDABEXTeleportEvents.OnNothingStateForTeleport += RENDABEXTeleportEvents_OnNothingStateForTeleport;

        }

        /// <summary>
        /// Mirrors OnEnable exactly; a missing unsubscribe would keep this object alive through
        /// static events after it is disabled.
        /// </summary>
        private void OnDisable()
        {
            //User events
            RENDABEXCharacterEvents.OnNewUserJoined -= Instance_onUserEvent;
            RENDABEXCharacterEvents.OnUserLeave -= Instance_onUserEvent;
            RENDABEXCharacterEvents.OnOtherUserChangedName -= Instance_onOtherUserChangedName;
            RENDABEXCharacterEvents.OnChangeCharColor -= Instance_onChangeCharColor;
            RENDABEXCharacterEvents.OnOtherUserChangedColor -= Instance_onOtherUserChangeCharColor;

            //Info events
            RENDABEXCharacterEvents.OnInfoToolHitGameObject -= Instance_onInfoToolHitGameObject;

            //Chat events
            RENDABEXChatSystemEvents.OnReceivedNewTextMessge -= Instance_OnReceivedNewTextMessge;
            RENDABEXChatSystemEvents.OnClearTextChat -= Instance_OnClearTextChat;
            RENDABEXChatSystemEvents.OnChatStatusChanged -= Instance_OnChatStatusChanged;

            //Poi events
            RENDABEXVisitPointsEvents.OnVisitPointListChanged -= Instance_OnVisitPointListChanged;

            RENDABEXTeleportEvents.OnUserAcceptForTeleport -= RENDABEXTeleportEvents_OnUserAcceptForTeleport;
            RENDABEXTeleportEvents.OnUserRejectForTeleport -= RENDABEXTeleportEvents_OnUserRejectForTeleport;
            RENDABEXTeleportEvents.OnUserWaitForTeleport -= RENDABEXTeleportEvents_OnUserWaitForTeleport;
            RENDABEXTeleportEvents.OnNothingStateForTeleport -= RENDABEXTeleportEvents_OnNothingStateForTeleport;
        }

        /// <summary>
        /// Parks the panel off-screen at startup without animating, using the same formula as
        /// RENDABEXToolWindowHide so the first show slides in from the same place.
        /// </summary>
        void Start()
        {
            Vector3 pos = DialogTransform.position;

            // Get the width of the left unsafe area in pixels
            float NotSafeWidth = Screen.currentResolution.width - Screen.safeArea.width;

            // Since the dialog has been moved by a factor of the canvas scaleFactor in the "animation", check for this again and calculate NotSafeWidth respectively
            pos.x = (-DialogTransform.rect.width - NotSafeWidth) * DialogTransform.lossyScale.x;

            // Apply position to the dialog
            DialogTransform.position = pos;
        }

        /// <summary>
        /// The request id is ignored; the whole list is rebuilt whatever the new state.
        /// </summary>
        private void RENDABEXTeleportEvents_OnNothingStateForTeleport(int obj)
        {
            Instance_onUserEvent();
        }

        private void RENDABEXTeleportEvents_OnUserWaitForTeleport(int obj)
        {
            Instance_onUserEvent();
        }

        private void RENDABEXTeleportEvents_OnUserRejectForTeleport(int obj)
        {
            Instance_onUserEvent();
        }

        private void RENDABEXTeleportEvents_OnUserAcceptForTeleport(int obj)
        {
            Instance_onUserEvent();
        }

        private void Instance_OnChatStatusChanged(bool value)
        {
            // Chat was disabled (false) while the chat view is open, so the panel is closed.
            if (!value && isShow && this.CurrentMode == toolWindowMode.Chat)
                ToolWindowClose();
        }

        private void Instance_OnReceivedNewTextMessge(string Username, string Message, long UtcDateTime)
        {
            Debug.Log("Instance_OnReceivedNewTextMessge");
            // New messages are only appended when the chat view is visible; otherwise the full
            // history is read again when the chat view is next opened.
            if (isShow && this.CurrentMode == toolWindowMode.Chat)
                CreateChatMessage(Content.transform, Username, DateTime.FromBinary(UtcDateTime).ToLocalTime(), Message);
        }

        /// <summary>
        /// Rebuilding the chat view drops messages that the chat manager no longer returns.
        /// </summary>
        private void Instance_OnClearTextChat()
        {
            if (isShow && this.CurrentMode == toolWindowMode.Chat)
                RunChatDialog();
        }

        /// <summary>
        /// This function is called whenever the character pointer is hovering above a gameobject.
        /// It will display a information in the tool window if the hitted gameobject changed
        /// </summary>
        /// <param name="obj">the currently hitted gameobject of the character pointer</param>
        private void Instance_onInfoToolHitGameObject(GameObject obj)
        {
            // Only reacts to a change of target; hovering the same object each frame would
            // otherwise rebuild the view every frame.
            if (lastInfoGameObject != obj)
            {
                // Remembered even while the panel is hidden, so opening the info view later shows
                // the last object hit.
                lastInfoGameObject = obj;
                if (isShow && this.CurrentMode == toolWindowMode.Info)
                    RunInfoDialog();
            }
        }

        /// <summary>
        /// The color values are unused; the list is rebuilt and each row reads the color from its
        /// player.
        /// </summary>
        private void Instance_onChangeCharColor(float r, float g, float b)
        {
            Instance_onUserEvent();
        }

        private void Instance_onOtherUserChangeCharColor()
        {
            Instance_onUserEvent();
        }

        private void Instance_onOtherUserChangedName()
        {
            Instance_onUserEvent();
        }

        private void Instance_OnVisitPointListChanged()
        {
            if (isShow && this.CurrentMode == toolWindowMode.POI)
                RunPOIDialog();
        }

        /// <summary>
        /// Central refresh for every user-related event; it does nothing unless the users view is
        /// open.
        /// </summary>
        private void Instance_onUserEvent()
        {
            if (isShow && this.CurrentMode == toolWindowMode.Users)
                RunUsersDialog();
        }
        #endregion


        #region Tool Window Control

        /// <summary>
        /// This function is called to close the dialog window. It will clear the rootObject and will provide
        /// respective feedback to the rest of the system
        /// </summary>
        public void ToolWindowClose()
        {
            // Guard makes closing idempotent, so repeated calls do not replay the animation or the
            // close event.
            if (isShow)
            {
                RENDABEXToolWindowHide();
                isShow = false;
                // Cursor raycasting is handed back only when the radial menu is not open.
                if (!RENDABEX.i4MEETING.RadialMenu.RENDABEXRadialMenuManager.Instance.RadialMenuIsActiv)
                {
                    RENDABEXCursorManager.Instance?.RaycastUI();
                }

                //Broadcast event which closes UI
                RENDABEXUiEvents.CloseToolWindow();

                // Reset modus
                CurrentMode = toolWindowMode.None;

                //Reset Contents
                ResetRootObjectToFill();
            }
        }

        /// <summary>
        /// This function serves as the counterpart of the ToolWindowClose function
        /// </summary>
        public void ToolWindowShow()
        {
            // Guard keeps the slide-in and the open event from firing again when switching between
            // views that are already visible.
            if (!isShow)
            {
                RENDABEXToolWindowShow();
                isShow = true;

                RENDABEXUiEvents.OpenToolWindow();
                // Frees the cursor so the panel can be clicked.
                RENDABEXCursorManager.Instance?.releaseCursor();
            }
        }
        #endregion


        #region Dialog Management

        #region UsersDialog
        /// <summary>
        /// This function is called to generate the users dialog
        /// </summary>
        public void RunUsersDialog()
        {
            // Any exception while building rows is only logged, so the list can end up partly
            // built.
            try
            {
                //Change title to the current dialog
                title.text = LeanLocalization.GetTranslationText("INGAME/TOOLS/USERSTITLE", "Users");
                CurrentMode = toolWindowMode.Users;

                DialogIcon.sprite = UsersIcon;

                ToolWindowShow();

                // Discards the previous view and returns a fresh, empty list to fill.
                Content = CreateScrollViewContent();

                // Players are found by the "Player" tag, and objects without an IPlayer component
                // are skipped.
                var players = GameObject.FindGameObjectsWithTag("Player");

                for (int i = 0; i < players.Length; i++)
                {
                    GameObject player = players[i];
                    RENDABEX.i4MEETING.Interface.IPlayer IPlayer = player.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>();
                    if (IPlayer != null)
                    {
                        //Create a user item for each user and use information to set the different fields
                        var userItem = Instantiate(UsersPrefab, Content.transform).GetComponent<UserItem>();
                        if (userItem != null)
                        {
                            //set username to the text field
                            userItem.UserNameTMP.text = IPlayer.PlayerName;

                            // When there is no teleport manager for the meeting, no status marker
                            // is set on the row.
                            if (ManagerService<RENDABEXNetworkTeleportManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkTeleportManager teleportManager))
                                switch (teleportManager.getStatusByConnectionID(IPlayer.PlayerConnectionID))
                                {
                                    case TeleportRequest.Nothing:
                                        userItem.Nothing();
                                        break;
                                    case TeleportRequest.Waiting:
                                        userItem.Waiting();
                                        break;
                                    case TeleportRequest.Accept:
                                        userItem.Accept();
                                        break;
                                    case TeleportRequest.Reject:
                                        userItem.Reject();
                                        break;
                                }

                            //set users color
                            userItem.UserIcon.color = IPlayer.PlayerSkinColor;

                            // Presenter rows swap the icon sprite.
                            if (IPlayer.IsPresenter)
                                userItem.UserIcon.sprite = this.PresenterIcon;

                            //clear old listener from button component
                            userItem.button.onClick.RemoveAllListeners();

                            //add input function to teleport the player to the cloned users position
                            if (!IPlayer.PlayerIsLocalPlayer)
                                userItem.button.onClick.AddListener(() =>
                                {
                                    // Reads the player's position at click time, not when the list
                                    // was built.
                                    RENDABEXCharacterEvents.TeleportToPosition(player.transform.position, player.transform.rotation);

                                    // Clearing selection stops the button from staying highlighted
                                    // and keeping keyboard focus.
                                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                                });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Error at run Users Dialog: " + ex.Message);
            }
        }
        #endregion


        #region POIDialog
        public void RunPOIDialog()
        {
            //Change title to the current dialog
            title.text = LeanLocalization.GetTranslationText("INGAME/TOOLS/POITITLE", "Points of Intrest");
            CurrentMode = toolWindowMode.POI;

            DialogIcon.sprite = POIIcon;

            ToolWindowShow();

            Content = CreateScrollViewContent();

            // Without a spawn position manager for this meeting the list is left empty.
            if (ManagerService<RENDABEXSpawnPositionManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var positionManager))
            {
                RENDABEXSpawnTransform[] transforms = positionManager.GetVisitPoints();

                for (int i = 0; i < transforms.Length; i++)
                {
                    // Copied into a local so each click handler captures its own point, not the
                    // shared loop variable.
                    RENDABEXSpawnTransform spawnPoint = transforms[i];
                    //Create a poi item for each poi and use information to set the different fields
                    var poiItem = Instantiate(PoiPrefab, Content.transform).GetComponent<PoiItem>();
                    if (poiItem.POINameTMP != null)
                    {
                        poiItem.POINameTMP.text = spawnPoint.Name;
                    }

                    if (poiItem.button != null)
                    {
                        //clear old listeners
                        poiItem.button.onClick.RemoveAllListeners();
                        //add new visit point function
                        poiItem.button.onClick.AddListener(() =>
                        {
                            //Visit transform spawnpoint
                            positionManager.VisitSpawnPoint(spawnPoint.Position, spawnPoint.Rotation);

                            //close poi overview
                            RENDABEXUiEvents.ClosePoiOverview();
                        });
                    }
                }
            }
        }
        #endregion


        #region ChatDialog
        public void RunChatDialog()
        {
            //Change title to the current dialog
            title.text = LeanLocalization.GetTranslationText("INGAME/TOOLS/CHATTITLE", "Chat");
            CurrentMode = toolWindowMode.Chat;

            DialogIcon.sprite = ChatIcon;

            ToolWindowShow();

            // The input bar is added after this under RootObjectToFill, so it sits outside the
            // scrolling message list.
            Content = CreateScrollViewContent();

            //Add User input object
            GameObject InputParent = Instantiate(ChatButtomPrefab, RootObjectToFill.transform);
            Button SendButton = InputParent.GetComponentInChildren<Button>();
            TMP_InputField messageInputField = InputParent.GetComponentInChildren<TMP_InputField>();

            if (SendButton != null && messageInputField != null)
            {
                //remove old listener
                SendButton.onClick.RemoveAllListeners();
                //Add new listener
                SendButton.onClick.AddListener(() =>
                {
                    // Blank or whitespace-only text is not sent, and the field is kept as it is.
                    if (!string.IsNullOrWhiteSpace(messageInputField.text))
                    {
                        //Send message to the chat system
                        RENDABEXChatSystemEvents.SendNewTextMessage(getLocalPlayerName(), messageInputField.text, DateTime.UtcNow.ToBinary());
                        //clear the message
                        messageInputField.text = "";
                        //select cursor manager ruleset
                        RENDABEXCursorManager.Instance?.ActivateGameRuleset();
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    }
                });

                messageInputField.onSubmit.RemoveAllListeners();
                // Enter key path; mirrors the send button so both behave the same.
                messageInputField.onSubmit.AddListener(message =>
                {
                    if(!string.IsNullOrWhiteSpace(message))
                    {
                        RENDABEXChatSystemEvents.SendNewTextMessage(getLocalPlayerName(), message, DateTime.UtcNow.ToBinary());
                        //clear the message
                        messageInputField.text = "";
                        //select cursor manager ruleset
                        RENDABEXCursorManager.Instance?.ActivateGameRuleset();
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    }
                });

                //Event for disable movement while interact with the Input field
                messageInputField.onValueChanged.RemoveAllListeners();
                // Any typing or focus switches the cursor to the UI ruleset so keystrokes do not
                // move the character.
                messageInputField.onValueChanged.AddListener(message =>
                {
                    RENDABEXCursorManager.Instance?.ActivateUIRuleset();
                });

                messageInputField.onSelect.RemoveAllListeners();
                messageInputField.onSelect.AddListener(message =>
                {
                    RENDABEXCursorManager.Instance?.ActivateUIRuleset();
                });
            }

            try
            {
                //change chat u alignment
                Content.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.LowerLeft;
                Content.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
                Content.anchorMin = new Vector2(0, 0);
                Content.anchorMax = new Vector2(1, 0);
                Content.pivot = new Vector2(0, 0);
            }
            catch (Exception ex)
            {
                Debug.Log("Error at set Content alignment on Chat Dialog: " + ex.Message);
            }


            //recive chat messages from network controller and set it to UI
            //network method
            if (ManagerService<RENDABEXNetworkChat>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkChat chat))
            {
                // Replays the stored history on every open, since live messages are only appended
                // while the chat view is shown.
                foreach (var message in chat.ChatMessages())
                {
                    CreateChatMessage(Content.transform, message.Name, DateTime.FromBinary(message.UtcTimeStamp).ToLocalTime(), message.Message);
                }
            }
        }

        private void CreateChatMessage(Transform Parent, string username, DateTime sendTime, string chatMessage)
        {
            // Instantiate a chat message
            ChatItem chatMessageObject = Instantiate(ChatPrefab, Parent).GetComponent<ChatItem>();

            // Assign username
            if (chatMessageObject.UsernameTMP != null)
            {
                chatMessageObject.UsernameTMP.text = username;
            }

            if (chatMessageObject.SendTimeTMP != null)
            {
                // Shows the time for messages less than a day old and the date for older ones,
                // e.g. a message sent 30 hours ago shows its date.
                string TimestampText = sendTime.ToShortTimeString();
                if ((DateTime.Now - sendTime).TotalDays >= 1)
                {
                    TimestampText = sendTime.ToShortDateString();
                }
                chatMessageObject.SendTimeTMP.text = TimestampText;
            }

            if (chatMessageObject.ChatMessageTMP != null)
            {
                chatMessageObject.ChatMessageTMP.text = chatMessage;
            }
        }
        #endregion


        #region InfoDialog
        /// <summary>
        /// This function is called to generate the Info dialog
        /// </summary>
        public void RunInfoDialog()
        {
            //Change title to the current dialog
            title.text = LeanLocalization.GetTranslationText("INGAME/TOOLS/INFOTITLE", "Info");
            CurrentMode = toolWindowMode.Info;

            DialogIcon.sprite = InfoIcon;

            ToolWindowShow();
            // Clears old content directly, because the preview may have to be created before the
            // scroll view.
            ResetRootObjectToFill();

            // With no object hit yet, the info view shows only the title and icon.
            if (lastInfoGameObject != null)
            {
                // ShowPreview persists across objects, so once it is turned on every newly hit
                // object opens with a preview.
                if (ShowPreview)
                {
                    //create Preview Prefab
                    PreviewGameObject = Instantiate(PreviewPrefab, RootObjectToFill.transform);

                    //Add the target object to the preview camera script
                    PreviewGameObject.GetComponent<PreviewCameraManager>().FocusObject = lastInfoGameObject;

                    //Place object behind every other object
                    PreviewGameObject.transform.SetAsFirstSibling();
                }

                //Create Scrollview
                //Instantiate scroll view prefab
                GameObject ScrollView = Instantiate(ScrollViewPrefab, RootObjectToFill.transform);
                // Built here, not through CreateScrollViewContent, which would destroy the preview
                // just created.
                Content = ScrollView.GetComponent<ScrollRect>().content;

                //Create the title information field
                var informationTitle = Instantiate(InformationTitlePrefab, Content.transform);
                informationTitle.GetComponentInChildren<TMP_Text>().text = lastInfoGameObject.name;

                Button titleButton = informationTitle.GetComponent<Button>();
                if (titleButton != null)
                {
                    //remove old listeners
                    titleButton.onClick.RemoveAllListeners();
                    //Set new Listener
                    titleButton.onClick.AddListener(() =>
                    {
                        // change the display of the preview mode
                        ShowPreview = !ShowPreview;

                        //Destroy the object and create a new if nessesarry
                        if (PreviewGameObject != null)
                        {
                            // Any existing preview is destroyed before a new one is made, so there
                            // is only one at a time.
                            Destroy(PreviewGameObject);
                        }

                        if (ShowPreview)
                        {
                            //create Preview Prefab
                            PreviewGameObject = Instantiate(PreviewPrefab, RootObjectToFill.transform);

                            //Add the target object to the preview camera script
                            PreviewGameObject.GetComponent<PreviewCameraManager>().FocusObject = lastInfoGameObject;

                            //Place object behind every other object
                            PreviewGameObject.transform.SetAsFirstSibling();
                        }
                    });
                }

                //Create every informationfield required
                if (lastInfoGameObject.MetaDataAsDictionaryFromGameObject().TryGetValue("INF_SELECT", out string value))
                {
                    // INF_SELECT lists the keys to show, in order; keys missing from the metadata
                    // are skipped quietly.
                    displayFollowingKeys = value.Split(';');
                    if (displayFollowingKeys.Length != 0)
                    {
                        foreach (var key in displayFollowingKeys)
                        {
                            if (lastInfoGameObject.MetaDataAsDictionaryFromGameObject().TryGetValue(key, out string valueforKey))
                            {
                                //Create a info item for each key and use information to set the different fields
                                var infoItem = Instantiate(InformationPrefab, Content.transform).GetComponent<InfoItem>();
                                if (infoItem.InfoTypeTMP != null)
                                {
                                    //set Keyvalue to the text field
                                    infoItem.InfoTypeTMP.text = key;
                                }

                                if (infoItem.InfoValueTMP != null)
                                {
                                    // set value to the text field
                                    infoItem.InfoValueTMP.text = valueforKey;
                                }
                            }
                        }
                    }
                }
                else
                    foreach (var data in lastInfoGameObject.MetaDataAsDictionaryFromGameObject())
                    {
                        //Create a info item for each key and use information to set the different fields
                        var infoItem = Instantiate(InformationPrefab, Content.transform).GetComponent<InfoItem>();
                        if (infoItem.InfoTypeTMP != null)
                        {
                            //set Keyvalue to the text field
                            infoItem.InfoTypeTMP.text = data.Key;
                        }

                        if (infoItem.InfoValueTMP != null)
                        {
                            // set value to the text field
                            infoItem.InfoValueTMP.text = data.Value;
                        }
                    }
            }
        }

        #endregion

        // provides basic dialog functions

        private void ResetRootObjectToFill()
        {
            // GetComponentsInChildren includes the root itself and every deeper child, hence the
            // check below.
            foreach (Transform child in RootObjectToFill.GetComponentsInChildren<Transform>())
            {
                //do not destroy RootObjectToFill
                if (child.gameObject != RootObjectToFill)
                {
                    // Destroy takes effect at the end of the frame, so the old children stay in
                    // the hierarchy until then.
                    Destroy(child.gameObject);
                }
            }
        }
        private RectTransform CreateScrollViewContent()
        {
            //Reset
            ResetRootObjectToFill();

            //Instantiate scroll view prefab
            return Instantiate(ScrollViewPrefab, RootObjectToFill.transform).GetComponent<ScrollRect>().content;
        }

        // This local helper will return the name of the local player
        private string getLocalPlayerName()
        {
            // Returns an empty string when no local player is tagged; if several are, the last one
            // found wins.
            string name = "";
            var players = GameObject.FindGameObjectsWithTag("Player");

            for (int i = 0; i < players.Length; i++)
            {
                GameObject user = players[i];
                RENDABEX.i4MEETING.Interface.IPlayer IPlayer = user.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>();
                if (IPlayer != null && IPlayer.PlayerIsLocalPlayer)
                {
                    name = IPlayer.PlayerName;
                }
            }

            return name;
        }
        #endregion


        #region Dialog Animation

        /// <summary>
        /// This function calculates the position of the dialog window after opening, inside the safe area
        /// </summary>
        private void RENDABEXToolWindowShow()
        {
            // Get current position of dialog (this is done to preserve other axis)
            Vector3 pos = DialogTransform.position;

            // set x position to the Safe Area X-position plus a margin
            // Multiplication with the lossycale in the case that the parent game objects of the dialog are scaled
            pos.x = Screen.safeArea.xMin + DialogXOffset * DialogTransform.lossyScale.x;

            // Start moving the dialog
            StartCoroutine(LerpPosition(pos, AnimationDuration));
        }

        /// <summary>
        /// This function calculates the position of the dialog window after closing, which is off-screen
        /// </summary>
        private void RENDABEXToolWindowHide()
        {
            // Get current position of dialog (this is done to preserve other axis)
            Vector3 pos = DialogTransform.position;

            // Get the width of the left unsafe area in pixels
            float NotSafeWidth = Screen.currentResolution.width - Screen.safeArea.width;

            // Since the dialog has been moved by a factor of the canvas scaleFactor in the "animation", check for this again and calculate NotSafeWidth respectively
            pos.x = (-DialogTransform.rect.width - NotSafeWidth) * DialogTransform.lossyScale.x;

            // Start moving the dialog
            StartCoroutine(LerpPosition(pos, AnimationDuration));
        }

        /// <summary>
        /// Linear gradient for a fixed duration
        /// </summary>
        /// <param name="targetPosition">target position to move to</param>
        /// <param name="duration">duration of the motion</param>
        /// <returns>null</returns>
        private IEnumerator LerpPosition(Vector3 targetPosition, float duration)
        {
            // timer variable
            float time = 0;

            // Store initial position
            Vector3 startPosition = DialogTransform.position;

            // while the timer has not expired
            while (time < duration)
            {
                // Linearly interpolate between the initial and target positions and apply for this time step
                DialogTransform.position = Vector3.Lerp(startPosition, targetPosition, time / duration);

                // add to the timer
                time += Time.deltaTime;

                // wait until next frame
                yield return null;
            }

            // Explicitly set the final position
            DialogTransform.position = targetPosition;
        }
        #endregion
    }
}
