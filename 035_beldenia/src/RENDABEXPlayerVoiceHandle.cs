using UnityEngine;
using Lean.Localization;
using Mirror;
using UnityEngine.UI;
using RENDABEX.I4.UI.Dialogs;

/// <summary>
/// Verwaltet den Voicemanager für die VC-Voice Lösung.
/// </summary>
public class RENDABEXPlayerVoiceHandle : NetworkBehaviour
{
    [SerializeField]
    /// <summary>
    /// Voicemanager
    /// </summary>
    private GameObject VoicePrefab;

    /// <summary>
    /// Voicemanager Gameobejct
    /// </summary>
    private GameObject VoiceManagerGop;

    /// <summary>
    /// Voice Manager Component.
    /// </summary>
    private RENDABEXVoiceManager VoiceManager;

    [SerializeField]
    /// <summary>
    /// Icon für den lokalen User, um den aktuelen Voice Mode anzuzeigen.
    /// </summary>
    private GameObject VoiceRefImage;

    [SerializeField]
    /// <summary>
    /// Can Talk Toggle zum Wechseln
    /// </summary>
    private Toggle ToggleCanTalk;

    [SerializeField]
    /// <summary>
    /// Can not talk Toggle zum Wechseln
    /// </summary>
    private Toggle ToggleCanNotTalk;

    [SerializeField]
    /// <summary>
    /// Is Talking Toggle zum Wechseln
    /// </summary>
    private Toggle ToggleIsTalking;

    /// <summary>
    /// Stored as an int holding a voiceEnum value; clients that are not local read it in
    /// OnStartClient to show the initial talk state.
    /// </summary>
    [SyncVar]
    /// <summary>
    /// Value, das auf allen Clients synchronisier wird.
    /// </summary>
    private int SyncVoiceMode = (int)voiceEnum.VoiceOff;

    /// <summary>
    /// Merkt sich einen Mumble Error.
    /// </summary>
    private bool MumbleError = false;

    private void Start()
    {
        // Voice counts as inactive until a voice manager really exists; CreateVoiceManager sets it
        // true.
        RENDABEXDiagnostic.SetIsVoiceActive(false);

        if (!base.isLocalPlayer)
        {
            // Only the local player sees their own voice mode icon.
            VoiceRefImage.SetActive(false);
        }        
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        if (!base.isLocalPlayer)
        {
            // Remote players apply the synced state once at start; later changes come in through
            // RpcCall.
            setToggle((voiceEnum)this.SyncVoiceMode);
        }
    }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        // Server voice messages are only handled for the local player; OnDestroy unregisters the
        // handler again.
        NetworkClient.RegisterHandler<RENDABEXVoiceMessage>(onVoiceMessage, false);
    }

    /// <summary>
    /// Only the local player gets a voice manager, and never in WebGL. Calling it again reuses the
    /// existing instance, but subscribes the events a second time.
    /// </summary>
    private void CreateVoiceManager()
    {
        if (!base.isLocalPlayer) { return; }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            return;
        }

        try
        {
            if (this.VoiceManagerGop == null)
            {
                this.VoiceManagerGop = Instantiate(this.VoicePrefab);
            }

            if (this.VoiceManagerGop != null)
            {
                if (this.VoiceManagerGop.GetComponent<RENDABEXVoiceManager>() != null)
                {
                    this.VoiceManager = this.VoiceManagerGop.GetComponent<RENDABEXVoiceManager>();

                    this.VoiceManager.TalkChanged += VoiceManager_TalkChanged;
                    VoiceManager.OnMumbleConnectionError += VoiceManager_MumbleConnectionError;

                    // The debug text is shown only in development builds.
                    if (RENDABEXNetworkManager.RENDABEXSingelton != null && RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion)
                    {
                        VoiceManager.showDebugTextElement();
                    }


                }
            }

            // Reached even if the prefab has no RENDABEXVoiceManager, so the diagnostic can show
            // active while VoiceManager is null.
            RENDABEXDiagnostic.SetIsVoiceActive(true);
        }
        catch (System.Exception ex)
        {
            Debug.Log("Error at create Voice Manager : " + ex.Message);
        }
    }

    /// <summary>
    /// Just sets a flag; Update handles it on the main thread, because the error may be raised
    /// outside Unity's update loop.
    /// </summary>
    private void VoiceManager_MumbleConnectionError()
    {
        MumbleError = true;
    }

    /// <summary>
    /// Erzeugt einen einfachen OK - Dialog.
    /// </summary>
    /// <param name="Text"></param>
    private void showMessageDialog(string Text)
    {
        // Empty object that tells the cursor manager a dialog is open; both dialog callbacks
        // destroy it.
        GameObject DialogObject = new GameObject("DialogObject_LoadModels");
        //Cursor einblenden
        RENDABEXSingleton<RENDABEXCursorManager>.Instance.ShowNewDialog(DialogObject);

        RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", Text, "OK",
        //Abbruch und Dialog wieder ausblenden
        () =>
        {
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(DialogObject);
            Destroy(DialogObject);
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.RaycastUI();
        },
         () =>
         {
             RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(DialogObject);
             Destroy(DialogObject);
             RENDABEXSingleton<RENDABEXCursorManager>.Instance.RaycastUI();
         });
    }

    private void Update()
    {
        // Wenn der lokalke User mumble abschaltet, muss er es auf jedem Fall sehen.
        // Wenn der lokalke User ein Errorfeedback bekommt.
        if (MumbleError)
        {
            // Turning voice off first destroys the manager and sends VoiceOff to everyone, so the
            // user cannot stay in a broken voice state.
            this.ChangeVoiceMode(VoiceMode.off);
            // Reset before the dialog so the error is shown only once.
            MumbleError = false;

            string Text = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/MUMBLE/CONNECTIONERROR",
                "Cannot connect to voice server, voice chat not available.\n" +
                "Please open port 64738 (TCP) and try again.");

            showMessageDialog(Text);
        }
    }

    /// <summary>
    /// Callback wenn der local user anfgert zu sprechen, oder keien Sprachübertragung mehr nutzt. (Nicht das Talking).
    /// </summary>
    /// <param name="value"></param>
    private void VoiceManager_TalkChanged(bool value)
    {
        // true means push-to-talk is held and false means released; both map onto synced states
        // that others see.
        if (value)
        {
            CmdCall(voiceEnum.IsTalking);
        }
        else
        {
            CmdCall(voiceEnum.canTalk);
        }
    }

    /// <summary>
    /// Zerstört den VC-Voice Manager. Nutzer kann nin nicht mehr wechseln. 
    /// </summary>
    private void DestroyVoiceManager()
    {
        // Unsubscribes after Destroy; this works because Destroy is deferred to the end of the
        // frame.
        if (this.VoiceManagerGop != null)
        {
            Destroy(this.VoiceManagerGop);
            this.VoiceManagerGop = null;
            if (this.VoiceManager != null)
            {
                this.VoiceManager.TalkChanged -= this.VoiceManager_TalkChanged;
                this.VoiceManager.OnMumbleConnectionError -= VoiceManager_MumbleConnectionError;
            }
            this.VoiceManager = null;
        }

        RENDABEXDiagnostic.SetIsVoiceActive(false);
    }

    private void onVoiceMessage(RENDABEXVoiceMessage message)
    {
        // WebGL has no voice client, so server voice instructions are ignored.
        if(Application.platform == RuntimePlatform.WebGLPlayer)
        {
            return;
        }
        ChangeVoiceMode((VoiceMode)message.voiceMode);
    }

    /// <summary>
    /// Only defaultOff, defaultOn and off are handled; any other mode changes only the manager's
    /// VoiceMode.
    /// </summary>
    private void ChangeVoiceMode(VoiceMode mode)
    {
        switch (mode)
        {
            case VoiceMode.defaultOff:
                this.CreateVoiceManager();
                // Set locally at once so the UI can react before the server round trip comes back.
                setToggle(voiceEnum.CanNotTalk);
                CmdCall(voiceEnum.CanNotTalk);
                break;

            case VoiceMode.defaultOn:
                this.CreateVoiceManager();
                setToggle(voiceEnum.canTalk);
                CmdCall(voiceEnum.canTalk);
                break;

            case VoiceMode.off:
                this.DestroyVoiceManager();
                setToggle(voiceEnum.VoiceOff);
                CmdCall(voiceEnum.VoiceOff);
                break;

        }

        // Applied after the switch because CreateVoiceManager may have just created the manager.
        if(this.VoiceManager != null)
        {
            this.VoiceManager.VoiceMode = mode;
        }
    }

    /// <summary>
    /// Wechselt die Voicemode
    /// </summary>
    /// <param name="value"></param>
    private void setToggle(voiceEnum value)
    {
        // WebGL always shows voice as off, whatever was requested.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            value = voiceEnum.VoiceOff;
        }

        // The connect message is only sent on a real change. The second argument is true for state
        // 0 or IsTalking; the third is true only while talking.
        if (this.SyncVoiceMode != (int)value && RENDABEXNetworkManager.RENDABEXSingelton !=null)
        {
            RENDABEXNetworkManager.RENDABEXSingelton.sendClientConnectMessage(false, (int)value == 0 || value == voiceEnum.IsTalking,value == voiceEnum.IsTalking);
        }

        // Written on clients as well, although the server copy overwrites it when it next syncs.
        this.SyncVoiceMode = (int)value;

        switch (value)
        {
            case voiceEnum.canTalk:
                this.VoiceRefImage.SetActive(true);
                ToggleCanTalk.isOn = true;
                break;
            case voiceEnum.CanNotTalk:
                this.VoiceRefImage.SetActive(true);
                ToggleCanNotTalk.isOn = true;
                break;
            case voiceEnum.IsTalking:
                this.VoiceRefImage.SetActive(true);
                ToggleIsTalking.isOn = true;
                break;
            case voiceEnum.VoiceOff:
                this.VoiceRefImage.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Ruft die Funktion auf alle Clients grob auf.
    /// </summary>
    /// <param name="value"></param>
    [ClientRpc]
    private void RpcCall(voiceEnum value)
    {
        // Runs on every client, the sender included, so each copy updates its toggles.
        setToggle(value);
    }


    /// <summary>
    /// Client calls Server -> Server calls all Clients with new Datas for update
    /// </summary>
    /// <param name="value"></param>
    [Command]
    private void CmdCall(voiceEnum value)
    {
        RpcCall(value);
        // The server value is what late joiners read in OnStartClient.
        this.SyncVoiceMode = (int)value;
    }
    
    [ClientRpc]
    private void RpcCallVoiceMode(VoiceMode mode)
    {
        this.ChangeVoiceMode(mode);
    }

    /// <summary>
    /// Called from VPC Service Client, when the request voice modus was hanlded
    /// </summary>
    /// <param name="Mode"></param>
    public void initCallFromVPCServiceClient(VoiceMode Mode)
    {
        // Must be called on the server, because it sends a ClientRpc to all copies of this player.
        this.RpcCallVoiceMode(Mode);
    }


    private void OnDestroy()
    {
        if (base.isLocalPlayer)
        {
            // clean up events
            NetworkClient.UnregisterHandler<RENDABEXVoiceMessage>();
        }

    }

}
