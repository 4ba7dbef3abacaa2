using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Player.Common;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.I4.UI.Dialogs;
using Lean.Localization;
using Mirror;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Voice
{
    #region Class:RENDABEXPlayerVoiceHandle
    /// <summary>
    ///     class to handle the 
    ///     voices
    /// </summary>
    public class RENDABEXPlayerVoiceHandle: NetworkBehaviour
    {
        #region Fields for: Prefabs
        [SerializeField]
        private GameObject VoicePrefab;

        private GameObject VoiceManagerGop;

        private RENDABEXVoiceManager VoiceManager;

        [SerializeField]
        private GameObject VoiceRefImage;
        #endregion

        #region Fields: UI Toggle

        [SerializeField]
        private Toggle ToggleCanTalk;

        [SerializeField]
        private Toggle ToggleCanNotTalk;

        [SerializeField]
        private Toggle ToggleIsTalking;

        private bool MumbleError = false;
        #endregion

        private bool loadingModelsDone;

        #region Methods:Mirror
        /// <summary>
        /// set the UI reference GameObject States ( <seealso cref="voiceEnum"/> )
        /// set the player reference
        /// </summary>
        private void Start()
        {   
            // set default voice state
            // (mute)
            RENDABEXDiagnostic.SetIsVoiceActive(false);

            //Hide the Reference if is the Remote Players
            if (!this.isLocalPlayer)
            {
                // Hidden for remote players at start; setToggle shows it again for any state other
                // than disabled.
                VoiceRefImage.SetActive(false);

            }

            // get the player reference for checks
            player = this.GetComponent<IPlayer>();
        }

        /// <summary>
        /// Null until Start has run; the can-talk handler checks for this.
        /// </summary>
        private RENDABEX.i4MEETING.Interface.IPlayer player;
     
        /// <summary>
        /// Register for Events:
        /// <see cref="RENDABEX.i4MEETING.PlayerEvents.RENDABEXCharacterEvents.OnLoadModelsDone"/>
        /// <seealso cref="RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnPlayerCanTalkChanged"/>
        /// <seealso cref="RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnMeetingVoiceModeChanged"/>
        /// </summary>
        private void OnEnable()
        {
            // A new Action is created here and in OnDisable; removal still works because delegates
            // with the same target and method compare equal.
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXCharacterEvents.OnLoadModelsDone += new Action(CharEvents_onLoadModelsDone);
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnPlayerCanTalkChanged += RENDABEXVoiceEvents_OnPlayerCanTalkChanged;
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnMeetingVoiceModeChanged += RENDABEXVoiceEvents_OnMeetingVoiceModeChanged;
        }

        /// <summary>
        /// Unregister registered Events ( <see cref="OnEnable"/> ) 
        /// </summary>
        private void OnDisable()
        {
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXCharacterEvents.OnLoadModelsDone -= new Action(CharEvents_onLoadModelsDone);
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnPlayerCanTalkChanged -= RENDABEXVoiceEvents_OnPlayerCanTalkChanged;
            RENDABEX.i4MEETING.PlayerEvents.RENDABEXVoiceEvents.OnMeetingVoiceModeChanged -= RENDABEXVoiceEvents_OnMeetingVoiceModeChanged;
        }

        /// <summary>
        /// update voice UI
        /// </summary>
        /// <param name="Value"></param>
        private void RENDABEXVoiceEvents_OnMeetingVoiceModeChanged(int Value)
        {
            updateVoiceStuff();
        }

        /// <summary>
        /// update voice UI and state
        /// </summary>
        private void CharEvents_onLoadModelsDone()
        {
            // The flag must be set before the update, which returns early while it is false;
            // CreateVoiceManager checks it as well.
            loadingModelsDone = true;
            updateVoiceStuff();
        }


        #region Method: updateVoiceStuff
        /// <summary>
        /// update voice UI and state
        /// <para>( only local player )</para>;
        ///  doches init the voice manager (<seealso cref="RENDABEXVoiceManager.StartCommunicatorThread"/>)
        /// </summary>
        private void updateVoiceStuff()
        {
            //be sure that the char is building - don't update this
            if (loadingModelsDone == false)
                return;

            // On WebGL the local player sends no voice state from here.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                return;

            //only for local players
            if (!this.isLocalPlayer)
            {
                //set UI states for non local players ( <seealso cref="voiceEnum"/> )
                this.setToggle((voiceEnum)SyncVoiceMode);
                // Remote players only mirror the synced value; they never query the server or
                // create a voice manager.
                return;
            }

            // Stays false when no network voice manager exists for this meeting, so the player
            // ends up muted.
            bool canTalk = false;

            //get current player state ( from server )
            if (ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkVoiceManager voiceManager))
                canTalk = voiceManager.GetPlayerCanTalk(this.player.PlayerConnectionID);

            ChangeVoiceMode(canTalk);
        }

        #endregion

        #region Method:RENDABEXVoiceEvents_OnPlayerCanTalkChanged
        /// <summary>
        /// updateVoice if the events confortm connectionID is this.local player event ( senders)
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <param name="CanTalk"></param>
        private void RENDABEXVoiceEvents_OnPlayerCanTalkChanged(int ConnectionID, bool CanTalk)
        {
            //only for local players
            if (!this.isLocalPlayer)
                return;

            if (this.player == null)
                return;

            if (this.player.PlayerConnectionID == ConnectionID)
            {
                ChangeVoiceMode(CanTalk);
            }
        }

        #endregion


        /// <summary>
        /// sync state
        /// </summary>
        public override void OnStartClient()
        {
            base.OnStartClient();

            //for non local player we need the voice state - might be already initialised
            if (!this.isLocalPlayer)
            {
                // Applies the value received with the spawn, so players who join late show the
                // current state.
                this.setToggle((voiceEnum)this.SyncVoiceMode);
            }
        }

        #endregion

        #region Methods:Public

        #region Properties

        [SyncVar]
        private int SyncVoiceMode = (int)voiceEnum.disabled;

        /// <summary>
        /// network property for the voice mode
        /// </summary>
        public int NetworkSyncVoiceMode
        {
            get
            {
                return this.SyncVoiceMode;
            }
            set
            {
                // Writes go through Mirror's SyncVar setter, which marks the field dirty (mask 1)
                // so the server sends it to clients; assigning the field directly would skip that.
                base.GeneratedSyncVarSetter(value, ref SyncVoiceMode, 1, null);

            }
          
        }
        #endregion

        #endregion

        #region Method: private Init
        /// <summary>
        /// init the Voice manager - only if:
        /// -> isLocalPlayer
        /// -> platform isn't WebGL  
        /// </summary>
        private void CreateVoiceManager()
        {
            if (!this.isLocalPlayer)
                return;

            //webGL dosn't support voice
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                return;

            if(loadingModelsDone == false)
                return;

            try
            {
                //if needed instantiate the new instance from prefab
                if (this.VoiceManagerGop == null)
                {
                    // Instantiated only once; later calls reuse the existing instance.
                    VoiceManagerGop = GameObject.Instantiate(VoicePrefab);
                }

                //link the prefab reference
                if (this.VoiceManagerGop != null && VoiceManagerGop.GetComponent<RENDABEXVoiceManager>() != null)
                {
                    VoiceManager = VoiceManagerGop.GetComponent<RENDABEXVoiceManager>();
                    VoiceManager.TalkChanged += VoiceManager_TalkChanged;
                    VoiceManager.OnMumbleConnectionError += VoiceManager_MumbleConnectionError;


                    // The debug text is shown only when the network manager reports a development
                    // version.
                    if (RENDABEXNetworkManager.RENDABEXSingelton != null && RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion )
                    {
                        VoiceManager.showDebugTextElement();
                    }
                }

                RENDABEXDiagnostic.SetIsVoiceActive(true);
            }
            catch(Exception ex)
            {
                // Errors are only logged; a partly created instance is kept.
                Debug.LogError("Error at create Voice Manager : " + ex.Message);
            }
        }

        private void VoiceManager_MumbleConnectionError()
        {
            MumbleError = true;
        }

        private void showMessageDialog(string Text)
        {
            // This temporary object is the handle for the cursor manager's dialog state; both
            // callbacks hide and destroy it.
            GameObject dialogObject = new GameObject("DialogObject_LoadModels");
            RENDABEXCursorManager.Instance?.ShowNewDialog(dialogObject);

            RENDABEXDialogManager.Instance.ShowOkDialog(
                "ERROR", 
                Text,
                "OK", 
                () =>
                {
                    // Hide before destroy, because HideDialog receives this object as its key.
                    RENDABEXCursorManager.Instance?.HideDialog(dialogObject);

                    UnityEngine.Object.Destroy(dialogObject);

                    RENDABEXCursorManager.Instance?.RaycastUI();
                },
                () =>
                {
                    RENDABEXCursorManager.Instance?.HideDialog(dialogObject);
                    UnityEngine.Object.Destroy(dialogObject);
                    RENDABEXCursorManager.Instance?.RaycastUI();
                }                
            );
          }

        void Update()
        {
            // The error event only sets a flag, so the voice manager is destroyed here in Update
            // and not from inside its own event.
            if (MumbleError)
            {
                // Order: destroy the instance first, then publish disabled locally and to the
                // server, so no talk event from the old manager can re-enable the state.
                DestroyVoiceManager();
                this.NetworkSyncVoiceMode = (int)voiceEnum.disabled;
                this.CmdCall(voiceEnum.disabled);
                // Cleared so the dialog is shown once per reported error.
                MumbleError = false;


                string translated = LeanLocalization.GetTranslationText(

                    // PhraseName
                    "FEEDBACK/ERROR/MUMBLE/CONNECTIONERROR" // EN: Cannot connect to mumble server"
                    , // defaultValue
                    "Cannot connect to voice server, voice chat not available.\nPlease open port 64738 (TCP) and try again.",
                    true
                );

                showMessageDialog(translated);
            }

        }

        /// <summary>
        /// On Talking/Not Talking inform the state send/synced state by network to all clients 
        /// </summary>
        /// <param name="value"></param>
        private void VoiceManager_TalkChanged(bool value)
        {
            // Only the event and the command are issued here; the local SyncVoiceMode changes only
            // when the server's RPC or SyncVar arrives.
            if (value)
            {
                //inform all listener to the current event - client and server
                RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.talking);

                //sync this state to server and after all other connections
                CmdCall(voiceEnum.talking);
            }
            else
            {
                RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.canTalk);
                CmdCall(voiceEnum.canTalk);
            }

        }


        /// <summary>
        /// destroy the voiceManager
        /// </summary>
        private void DestroyVoiceManager()
        {
            //if not in use: No destroy needed
            if(this.VoiceManagerGop == null)
            {
                // With no instance, nothing is reset and no disabled event is raised.
                return;
            }

            //destroy the instance
            if (this.VoiceManagerGop != null)
            {
                // Destroy takes effect at the end of the frame, so the component can still be
                // detached below.
                GameObject.Destroy(this.VoiceManagerGop);
                this.VoiceManagerGop = null;

                //reset the reference
                if (this.VoiceManager != null)
                {
                    // Cleared before unsubscribing so the instance stops accepting talk input
                    // while it is being destroyed.
                    this.VoiceManager.CanTalk = false;
                    this.VoiceManager.TalkChanged -= VoiceManager_TalkChanged;
                    this.VoiceManager.OnMumbleConnectionError -= VoiceManager_MumbleConnectionError;

                }
                this.VoiceManager = null;
            }

            RENDABEXDiagnostic.SetIsVoiceActive(false);
            RENDABEXVoiceEvents.ChangeVoiceMode((int)voiceEnum.disabled);

        }
        #endregion

        #region Methods: Private
        /// <summary>
        /// Change the Voice mode by:
        /// <para>
        /// - meeting setting: Disabled
        /// - meeting setting: Talking for selected user
        /// - meeting setting: Mute for selected User
        /// </para>
        /// </summary>
        /// <param name="CanTalk"></param>
        private void ChangeVoiceMode(bool CanTalk)
        {
            // Without a network voice manager for the meeting, the mode falls back to TalkForAll,
            // so a voice manager is still created.
            VoiceMode MeetingVoiceMode = VoiceMode.TalkForAll;

            if (ManagerService<RENDABEXNetworkVoiceManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXNetworkVoiceManager voiceManager))
                MeetingVoiceMode = voiceManager.MeetingVoiceMode;

            switch (MeetingVoiceMode)
            {
                case VoiceMode.SelectSpeakersOnly:
                    {
                        this.CreateVoiceManager();

                        if (CanTalk)
                        {
                            this.NetworkSyncVoiceMode = (int)voiceEnum.canTalk;
                            this.CmdCall(voiceEnum.canTalk);
                        }
                        else
                        {
                            this.NetworkSyncVoiceMode = (int)voiceEnum.mute;
                            this.CmdCall(voiceEnum.mute);
                        }
                        break;
                    }
                case VoiceMode.TalkForAll:
                    {
                        this.CreateVoiceManager();
                        if (CanTalk)
                        {
                            this.NetworkSyncVoiceMode = (int)voiceEnum.canTalk;
                            this.CmdCall(voiceEnum.canTalk);
                        }
                        else
                        {
                            this.NetworkSyncVoiceMode = (int)voiceEnum.mute;
                            this.CmdCall(voiceEnum.mute);
                        }
                        break;
                    }
                case VoiceMode.Disabled:
                    {
                        this.DestroyVoiceManager();
                        // Keeps the CanTalk value consistent with the disabled state; the voice
                        // manager is already gone at this point.
                        CanTalk = false;
                        this.NetworkSyncVoiceMode = (int)voiceEnum.disabled;
                        this.CmdCall(voiceEnum.disabled);
                        break;
                    }
            }

            // Null when creation was skipped (remote, WebGL, models not loaded) or the manager was
            // destroyed.
            if (this.VoiceManager != null)
            {
                this.VoiceManager.CanTalk = CanTalk;
            }

            // On WebGL and iPhone, the local value and the event below report disabled whatever
            // the meeting mode is.
            if (RENDABEXPlatformHelper.IsWebGL || Application.platform == RuntimePlatform.IPhonePlayer)
                this.NetworkSyncVoiceMode = (int)voiceEnum.disabled;

            // Listeners get the local synced value, which may differ from the mode passed to
            // CmdCall above.
            RENDABEXVoiceEvents.ChangeVoiceMode(this.SyncVoiceMode);
        }

        /// <summary>
        /// update the UI State on UI available.
        /// <para>If the voice:</para>
        /// <para>
        /// - has changed
        /// - a connected (RENDABEXNetwork.Manager is available
        /// </para>
        /// sync the current state with the server
        /// </summary>
        /// <param name="value"></param>
        private void setToggle(voiceEnum value)
        {
            // WebGL always ends up disabled, so the reference image is hidden there.
            if(Application.platform == RuntimePlatform.WebGLPlayer)
            {
                value = voiceEnum.disabled;
            }
            
            // This comparison must run before the assignment below overwrites SyncVoiceMode,
            // otherwise the value would always look unchanged and the connect message would never
            // be sent.
            if(this.isLocalPlayer && this.SyncVoiceMode != (int)value && RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                RENDABEXNetworkManager.RENDABEXSingelton.sendClientConnectMessage(
                    false,
                    value == voiceEnum.canTalk || value == voiceEnum.talking,
                    value == voiceEnum.talking
                );
            }

            this.NetworkSyncVoiceMode = (int)value;

            switch (value)
            {
                case voiceEnum.mute:
                    {
                        VoiceRefImage.SetActive(true);
                        this.ToggleCanNotTalk.isOn = true;
                        break;
                    }
                case voiceEnum.canTalk:
                    {
                        VoiceRefImage.SetActive(true);
                        this.ToggleCanTalk.isOn = true;
                        break;
                    }
                case voiceEnum.talking:
                    {
                        VoiceRefImage.SetActive(true);
                        this.ToggleIsTalking.isOn = true;
                        break;
                    }

                // Disabled only hides the image; the toggles keep their last state.
                case voiceEnum.disabled:
                    {
                        VoiceRefImage.SetActive(false);
                        break;
                    }
                    
            }
        }

        #endregion

        #region Networking Methods:

        /// <summary>
        /// Remote call: Server to client
        /// </summary>
        /// <param name="value"></param>
        [ClientRpc]
        private void RpcCall(voiceEnum value)
        {
            // Runs on every client, including the owner, so the owner's setToggle also compares
            // against its current SyncVoiceMode.
            setToggle(value);

        }
        /// <summary>
        /// Remote Call: local client to server
        /// </summary>
        /// <param name="value"></param>
        [Command]
        private void CmdCall(voiceEnum value)
        {
            //sync to all connections
            RpcCall(value);

            //SyncVar update ( network sync ) ( only in server available)
            this.NetworkSyncVoiceMode = (int)value;
        }

        #endregion
    }
    #endregion
}
