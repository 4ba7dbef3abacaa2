using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.XR;
using Rewired;
using System;
using RENDABEX.I4.UI.Dialogs;
using Mumble;
using System.Collections;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;

/// <summary>
/// Verwaltet den Mumble Communciation - Wechsel , Eingabe, Ausgabe,....
/// </summary>
public class RENDABEXVoiceManager : MonoBehaviour
{
    [SerializeField]
    [Range(0f, 1f)]
    private float _playerVolume = 1f;

    [SerializeField]
    [Range(0f, 1f)]
    private float _micVolume = 1f;

    [SerializeField]
    /// <summary>
    /// UI Element für Voice Background off
    /// </summary>
    private Image VoiceOff;

    [SerializeField]
    /// <summary>
    /// UI Element für Voice Is Talking
    /// </summary>
    private Image VoiceIsTalking;

    [SerializeField]
    /// <summary>
    /// Image um Micpegel anzuzeigen.
    /// </summary>
    private Image VoiceLevel;

    [SerializeField]
    /// <summary>
    /// Voice UI parent
    /// </summary>
    private GameObject VoiceParent;

    [SerializeField]
    /// <summary>
    /// zeigt Mumble Debug?
    /// </summary>
    private GameObject DebugTextObject;

    private MumbleUser mumbleUser;

    /// <summary>
    /// Wird bei Connection Error aufgerufen.
    /// </summary>
    public System.Action OnMumbleConnectionError;

    /// <summary>
    /// Rewire Player Controllerbutton für Eingabe.
    /// </summary>
    private Player player;

    private bool isLoadingModels;

    public string[] inputDevices
    {
        get
        {
            // Index order matters: the inputDevice setter matches MicNumberToUse against this
            // array.
            return Microphone.devices;
        }
    }

    public string inputDevice
    {
        get
        {
            if (mumbleUser != null && mumbleUser.MyMumbleMic != null)
            {
                if (mumbleUser.MyMumbleMic.HasMic())
                {
                    return mumbleUser.MyMumbleMic.GetCurrentMicName();
                }
            }
            // Empty when there is no Mumble user or no microphone.
            return "";
        }
        set
        {
            if (mumbleUser != null && mumbleUser.MyMumbleMic != null)
            {
                // When a name is listed twice the last match wins. An unknown name is only logged
                // and leaves the mic unchanged.
                string[] devices = Microphone.devices;
                int newMicNumber = 0;
                int tempNumber = 0;
                bool deviceFound = false;
                foreach (string device in devices)
                {
                    if (device == value)
                    {
                        newMicNumber = tempNumber;
                        deviceFound = true;
                    }
                    tempNumber++;
                }
                if (!deviceFound)
                {
                    Debug.Log("Can not found selected input device: " + value);
                    return;
                }
                else
                {
                    if (mumbleUser.MyMumbleMic.MicNumberToUse != newMicNumber)
                    {
                        // A new microphone component is added rather than changing the existing
                        // one's number; addNewMic takes over from there.
                        MumbleMicrophone newMic = mumbleUser.gameObject.AddComponent<MumbleMicrophone>();
                        newMic.MicNumberToUse = newMicNumber;
                        mumbleUser.addNewMic(newMic);
                    }
                }
            }
        }
    }

    public string versionInformations
    {
        get
        {
            if (mumbleUser != null)
            {
                return mumbleUser.getVersionInformations();
            }
            return "";
        }
    }
    public int micSamplerate
    {
        get
        {
            if (mumbleUser != null)
            {
                return mumbleUser.getMicSamplerate();
            }
            return 0;
        }
    }
    public long lostPackages
    {
        get
        {
            if (mumbleUser != null)
            {
                return mumbleUser.getLostPackages();
            }
            return 0;
        }
    }
    public float otherPlayerVolume
    {
        get
        {
            return _playerVolume;
        }
        set
        {
            // Stored even before Mumble exists; Start copies it into mumbleUser.
            _playerVolume = value;
            if (mumbleUser != null)
            {
                mumbleUser.playerVolume = _playerVolume;
                mumbleUser.setUsersVolume(_playerVolume);
            }
        }
    }
    public float micVolume
    {
        get
        {
            return _micVolume;
        }
        set
        {
            _micVolume = value;
            if (mumbleUser != null)
            {
                mumbleUser.micVolume = _micVolume;
            }
        }
    }

    public delegate void onTalkChanged(bool value);

    /// <summary>
    /// Wird bei Talkchaneg ausgelöst.
    /// </summary>
    public event onTalkChanged TalkChanged;

    /// <summary>
    /// Aktueller Voicemode - wird in VPC Service einmalig gesetzt.
    /// </summary>
    public VoiceMode VoiceMode { get; set; }

    /// <summary>
    /// Whether the local user may talk (the player's voice handle sets it from the meeting's voice
    /// mode and the user's right); held in <see cref="VoiceMode"/>: defaultOn may talk, defaultOff
    /// is muted.
    /// </summary>
    public bool CanTalk
    {
        get { return VoiceMode == VoiceMode.defaultOn; }
        set { VoiceMode = value ? VoiceMode.defaultOn : VoiceMode.defaultOff; }
    }

    /// <summary>
    /// Talking switched on by the VR controller's voice button.
    /// </summary>
    private bool isTalkingInVR;

    /// <summary>
    /// The frame of the last VR voice button press (the controller reports one press through both
    /// its click and its value event).
    /// </summary>
    private int lastPushToTalkInVRFrame = -1;

    void Start()
    {
        mumbleUser = GetComponentInChildren<MumbleUser>();

        // Only playerVolume is copied here; micVolume is pushed only when its setter runs.
        mumbleUser.playerVolume = otherPlayerVolume;

        //Eventhandler für ConnetcionError
        mumbleUser.onConnectionError += connectionError;

        // Deferred to end of frame, so that MumbleUser and its microphone have had their Start.
        StartCoroutine(setAudioInputDelied());


        // In XR no Rewired player is assigned, so player stays null and Update skips push-to-talk.
        if (XRSettings.enabled)
        {
            return;
        }

        //initalisiert den Rewire Controller Manager für PC als Eingabecontroller.
        player = ReInput.players.GetPlayer(0);
    }

    private System.Collections.IEnumerator setAudioInputDelied() {
        yield return new WaitForEndOfFrame();

        // The default "null" is not empty, so the setter always runs; it just finds no device of
        // that name.
        string lastUsedDevice = PlayerPrefs.GetString("RENDABEXAudioInputDevice", "null");
        if (!string.IsNullOrEmpty(lastUsedDevice))
        {
            inputDevice = lastUsedDevice;
        }
    }

    /// <summary>
    /// Führt bei einem Error eine weitere Methode auf. 
    /// </summary>
    private void connectionError()
    {
        if (OnMumbleConnectionError != null)
        {
            OnMumbleConnectionError.Invoke();
        }
    }

    /// <summary>
    /// Ruft beim Start die Eventhandler Methoden auf.
    /// </summary>
    private void OnEnable()
    {
        RENDABEXVoiceEvents.OnPlayerPushToTalkInVR += PlayerPushToTalkInVR;

        // Subscribes only if the dialog exists when this object is enabled. If a load is already
        // running, other users are muted straight away.
        if (RENDABEXProgressDialog.Instance != null)
        {
            RENDABEXProgressDialog.shown += Instance_ProgressDialogShown;
            RENDABEXProgressDialog.hidden += Instance_ProgressDialogHidden;

            if (RENDABEXProgressDialog.Instance.isRunning)
            {
                Instance_ProgressDialogShown();
            }
        }
    }

    /// <summary>
    /// handles the progress dialog message
    /// </summary>
    private void OnDisable()
    {
        RENDABEXVoiceEvents.OnPlayerPushToTalkInVR -= PlayerPushToTalkInVR;

        if (RENDABEXProgressDialog.Instance != null)
        {
            RENDABEXProgressDialog.shown -= Instance_ProgressDialogShown;
            RENDABEXProgressDialog.hidden -= Instance_ProgressDialogHidden;
        }
    }

    /// <summary>
    /// Lautstärke wiederherstellen.
    /// </summary>
    private void Instance_ProgressDialogHidden()
    {
        if (mumbleUser != null)
        {
            // Restores the user-set volume instead of full volume.
            mumbleUser.setUsersVolume(otherPlayerVolume);
        }

        isLoadingModels = false;
    }

    /// <summary>
    /// Lautstärke anderer User vermindern.
    /// </summary>
    private void Instance_ProgressDialogShown()
    {
        if (mumbleUser != null)
        {
            mumbleUser.setUsersVolume(0);
        }

        // While this is true new push-to-talk presses are ignored, but releases are still handled.
        isLoadingModels = true;
    }

    /// <summary>
    /// Debug-Anzeige von Anfang an ausblenden.
    /// </summary>
    private void Awake()
    {
        if (DebugTextObject != null)
        {
            DebugTextObject.SetActive(false);
        }
    }

    public void showDebugTextElement()
    {
        if (DebugTextObject != null)
        {
            DebugTextObject.SetActive(true);
        }
    }

    /// <summary>
    /// Aktualisiert jeden Frame die UI und prüft auf Tastendruck. -- könnte man auf Eventsystem umsteigen.
    /// </summary>
    void Update()
    {
        //Un- /Anzeigen off UI
        if (this.VoiceOff != null)
        {
            this.VoiceOff.enabled = (this.VoiceMode == VoiceMode.defaultOff);
        }

        if (this.VoiceLevel != null && this.mumbleUser != null && this.mumbleUser.MyMumbleMic != null)
        {
            this.VoiceLevel.fillAmount = this.mumbleUser.MyMumbleMic.MicLevel;
        }

        // the HUD's level bar
        if (this.mumbleUser != null && this.mumbleUser.MyMumbleMic != null)
        {
            RENDABEXVoiceEvents.VoiceLevelChange(this.mumbleUser.MyMumbleMic.MicLevel);
        }

        if (player == null)
        {
            return;
        }

        // Release is checked before the loading guard, so a talk started before loading can still
        // end.
        if (player.GetButtonUp("PUSH2TALK"))
        {
            // Throws if nobody has subscribed to TalkChanged. A muted user never started talking,
            // so only a user who may talk reports the end.
            if (VoiceMode == VoiceMode.defaultOn)
            {
                this.TalkChanged(false);
            }
            this.VoiceIsTalking.enabled = false;

            if (this.mumbleUser != null)
            {
                if (this.mumbleUser.MyMumbleMic != null)
                {
                    this.mumbleUser.MyMumbleMic.StopSendingAudio();
                }
            }
        }

        if (isLoadingModels)
        {
            return;
        }

        if (player.GetButtonDown("PUSH2TALK"))
        {
            if (VoiceMode == VoiceMode.defaultOn)
            {
                this.TalkChanged(true);
                this.VoiceIsTalking.enabled = true;

                if (this.mumbleUser != null)
                {
                    if (this.mumbleUser.MyMumbleMic != null)
                    {
                        this.mumbleUser.MyMumbleMic.StartSendingAudio();
                    }
                }
            }
        }

        // zweimaliges Drücken von select sorgt dafür, das man eingeschaltet bleibt, solange er nicht nochmals gedrückt wird
        if (player.GetButtonDoublePressUp("PUSH2TALK"))
        {
            if (VoiceMode == VoiceMode.defaultOn)
            {
                this.TalkChanged(true);
                this.VoiceIsTalking.enabled = true;

                if (this.mumbleUser != null)
                {
                    if (this.mumbleUser.MyMumbleMic != null)
                    {
                        this.mumbleUser.MyMumbleMic.StartSendingAudio();
                    }
                }
            }
        }

    }

    /// <summary>
    /// VR controller voice button: the controller reports only the press, so each press switches
    /// talking on or off.
    /// </summary>
    private void PlayerPushToTalkInVR()
    {
        if (lastPushToTalkInVRFrame == Time.frameCount)
        {
            return;
        }
        lastPushToTalkInVRFrame = Time.frameCount;

        if (isTalkingInVR)
        {
            isTalkingInVR = false;
            if (CanTalk)
            {
                this.TalkChanged(false);
            }
            this.VoiceIsTalking.enabled = false;

            if (this.mumbleUser != null && this.mumbleUser.MyMumbleMic != null)
            {
                this.mumbleUser.MyMumbleMic.StopSendingAudio();
            }
        }
        else if (!isLoadingModels && CanTalk)
        {
            isTalkingInVR = true;
            this.TalkChanged(true);
            this.VoiceIsTalking.enabled = true;

            if (this.mumbleUser != null && this.mumbleUser.MyMumbleMic != null)
            {
                this.mumbleUser.MyMumbleMic.StartSendingAudio();
            }
        }
    }

    private void OnDestroy()
    {
        if (mumbleUser != null)
        {
            //Trennt Mumble beim Zerstören.
            mumbleUser.StopMumbleClient();
            // The Mumble client is stopped before the handler is detached.
            mumbleUser.onConnectionError -= connectionError;
        }
    }
}
