/*
 * Several Unity components share these sources: a proximity trigger that hands a download action
 * to a canvas callback, a table whose header buttons hide and show columns, a Mirror manager that
 * spawns named annotation objects on the server, and video controls. The video controls either
 * drive a VideoPlayer directly or, for the presenter, publish a signed time through an annotation
 * object. A negative value means paused at that many seconds and a positive value means playing
 * from there. OnPlayPauseMessage applies such a value and holds it back until the clip has been
 * prepared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Rewired;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.Trilib.Helper;
using beldenia.XR_MediaAnnotations;
using beldenia.XR_MediaAnnotations.UI;

using beldenia.XR_MediaAnnotations.Core;
using RENDABEX.i4MEETING.Player.Manager;
using Mirror;

public class RENDABEXOpenDocument : MonoBehaviour{

    /// <summary>
    /// Only the trigger callbacks set this, and only for the local player's collider; Update
    /// ignores input while it is false.
    /// </summary>
    private bool insideCollider = false;

    [SerializeField] private GameObject root;
    [SerializeField] private RENDABEXColliderTrigger colliderTrigger;

    /// <summary>
    /// A subscriber must be assigned before the first INTERACT press inside the collider, because
    /// CanvasUpdate invokes it directly.
    /// </summary>
    public Action<Action> onCanvasUpdate;
    public void CanvasUpdate(Action action)
    {
        onCanvasUpdate(action);
    }

    private Rewired.Player player;

    private void Start()
    {
        insideCollider = false;

        // colliderTrigger must be assigned in the inspector, since the subscriptions are made
        // here.
        colliderTrigger.onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
        colliderTrigger.onRENDABEXTriggerExit += OnRENDABEXTriggerExit;

        // In VR no input player is fetched, so player stays null and Update returns before polling
        // INTERACT.
        if (!RENDABEXPlatformHelper.IsVR)
        {
            this.player = ReInput.players.GetPlayer(0);
        }
    }

    private void Update()
    {
        if (insideCollider == false)
        {
            return;
        }

        if (this.player == null)
        {
            return;
        }

        if (this.player.GetButtonDown("INTERACT"))
        {
             // Passes DownloadFile as a delegate without calling it, so the subscriber decides
             // when or whether the download runs; root must carry a BaseComponent.
             CanvasUpdate(this.root.GetComponent<BaseComponent>().DownloadFile);
        }
    }

    private void OnRENDABEXTriggerEnter(Collider other)
    {
        // Remote players entering the trigger are ignored; only a collider whose IPlayer is the
        // local player sets the flag.
        if (other.GetComponent<IPlayer>() != null)
        {
            if (other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                this.insideCollider = true;
            }
        }
    }

    private void OnRENDABEXTriggerExit(Collider other)
    {
        if (other.GetComponent<IPlayer>() != null)
        {
            // Uses the same local-player check as enter, so a remote player leaving cannot clear
            // the local player's state.
            if (other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                this.insideCollider = false;
            }
        }
    }
}

/// <summary>
/// Writes the given text to the Unity console, for example from a UI event.
/// </summary>
public class RENDABEXTextButton : MonoBehaviour
{
    public void DebugMe(string text)
    {
        Debug.Log(text);
    }
}

public class RENDABEXVideoSlider : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

/// <summary>
/// Registers itself per meeting with ManagerService on client start and unregisters on client stop,
/// so lookups by meeting ID find it only while the client runs.
/// </summary>
public class RENDABEXAnnotationsSyncManager : MeetingManager
{
    private string LogTag => this.LoggingTag + "Annotation Sync Manager ";
    public SyncList<string> syncAnnotation = new SyncList<string>();
    /// <summary>
    /// Server-side record of the instances this manager has spawned; entries are only ever added.
    /// </summary>
    private List<GameObject> SpawnedObjects = new List<GameObject>();

    [SerializeField]
    private GameObject annotationDummie;


    public override void OnStartClient()
    {
        base.OnStartClient();
        // Registration is keyed by the meeting ID current at start; OnStopClient unregisters with
        // the ID current at stop, so both must match for the entry to be removed.
        ManagerService<RENDABEXAnnotationsSyncManager>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
        Debug.Log(this.LogTag + "Start");
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        ManagerService<RENDABEXAnnotationsSyncManager>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
        Debug.Log(this.LogTag + "Stop");
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        Debug.Log(this.LogTag + "Start");
    }

    public override void OnStopServer()
    {
        base.OnStopServer();
        Debug.Log(this.LogTag + "Stop");
    }

    public void SpawnAnnotation(string name, GameObject game)
    {
        // Sends the command with the caller's current meeting ID; Mirror runs the body on the
        // server.
        this.Cmd_SpawnAnnotation(name, RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, game);
    }

    /// <summary>
    /// Yields one frame at a time until the client reports a connection, then issues the same
    /// command as SpawnAnnotation.
    /// </summary>
    private IEnumerator WaitForSyncVarToLoad(string name, GameObject game)
    {
        while (!NetworkClient.isConnected)
        {
            yield return null;
        }

        this.Cmd_SpawnAnnotation(name, RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, game);
    }

    
    /// <summary>
    /// requiresAuthority = false lets any client call this, not only the object's owner; gameobj is
    /// sent as a network reference.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void Cmd_SpawnAnnotation(string name, string MeetingID, GameObject gameobj, NetworkConnectionToClient sender = null)
    {
        try
        {
            // A target that did not arrive as an object ends the command without spawning.
            if (gameobj == null)
            {
                return;
            }

            // Name-based duplicate guard: when the object list already holds this name, nothing is
            // spawned and only "still here" is logged. A missing IObjectList throws here and is
            // caught by the outer handler.
            bool check = gameobj.GetComponent<IObjectList>().ContainsObject(name);

            if (!check)
            {
                try
                {
                    // Spawned at the origin and parented under this manager, then added to the
                    // target's object list before it gets its name.
                    var annotationDummieInstance = GameObject.Instantiate(annotationDummie, Vector3.zero, Quaternion.identity, transform);
                    gameobj.GetComponent<IObjectList>().AddObject(annotationDummieInstance);
                    annotationDummieInstance.name = name;
                    // Network spawning makes the instance exist on clients; the team ID and
                    // annotation fields below are set after the spawn.
                    NetworkServer.Spawn(annotationDummieInstance);
                    this.SpawnedObjects.Add(annotationDummieInstance);

                    if (annotationDummieInstance.TryGetComponent<NetworkTeam>(out NetworkTeam team))
                    {
                        team.setTeamID = MeetingID;
                    }

                    var annotationObj = annotationDummieInstance.GetComponent<RENDABEXAnnotationObj>();
                    // All values start at zero; information 0 is the case VideoControls.Play
                    // replaces with 0.1 before publishing.
                    annotationObj.NetworkparentName = name;
                    annotationObj.Networktimestamp = 0;
                    annotationObj.Networkinformation = 0;
                    annotationObj.NetworkcontentID = 0;
                }
                catch (Exception e)
                {
                    // Failures while creating the instance are logged here, so the outer handler
                    // only sees errors from the lookup and duplicate check.
                    Debug.LogError(LogTag + "Error : " + e.Message);

                }

            }
            else
            {
                Debug.Log(LogTag + "still here");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error at Spwan Annotation: " + e.Message);
        }
    }
}
public class TableColumn : MonoBehaviour
{
    /// <summary>
    /// Background image and label of one table cell.
    /// </summary>
    public Image hintergrund;
    public TextMeshProUGUI text;
}
/// <summary>
/// Keeps one visibility flag per row; a click on a row's header button toggles that flag, recolours
/// the header and shows or hides the row's columns.
/// </summary>
public class TableBehaviour : MonoBehaviour
{
    public List<TableRow> tableRows;
    public Dictionary<TableRow, bool> tableRowVisibility;
    public Color headcolor;

    [SerializeField] private Color highlightColor = new Color(1, 1, 1);

    public delegate void Table(TableRow row);

    public event Table OnTableUpdate;

    private void Awake()
    {
        // The default head colour is read from the first row's header, so tableRows must hold at
        // least one row before Awake.
        headcolor = tableRows[0].head.hintergrund.color;
        tableRowVisibility = new Dictionary<TableRow, bool>();
    }

    /// <summary>
    /// Meant to run once: a second call throws on the duplicate dictionary key and would add a
    /// second TableUpdate subscription and click listener.
    /// </summary>
    public void StartTable()
    {
        OnTableUpdate += TableUpdate;
        foreach (var row in tableRows)
        {
            tableRowVisibility.Add(row, true);
            // The lambda captures the loop variable, which C# creates fresh on each iteration, so
            // every header button toggles its own row.
            row.head.GetComponent<Button>().onClick.AddListener(() =>
            {
                
                OnTableUpdate.Invoke(row);
            });
        }

    }

    public void TableUpdate(TableRow _row)
    {
        // Example: a visible row is clicked, its flag becomes false, its header takes
        // highlightColor and its columns are hidden; a second click restores headcolor.
        tableRowVisibility[_row] = !tableRowVisibility[_row];

        if (tableRowVisibility[_row])
        {
            _row.head.hintergrund.color = headcolor;
            _row.ToggleComulnVisibility(true);
        }
        else
        {
            _row.head.hintergrund.color = highlightColor;
            _row.ToggleComulnVisibility(false);
        }
    }

    /// <summary>
    /// In world-space mode rows whose flag is off are hidden entirely; in every other mode all rows
    /// are shown regardless of their flags. StartTable must have filled the dictionary first.
    /// </summary>
    public void UpdateCanvas(RenderMode mode)
    {
        foreach (var row in tableRows)
        {
            if (mode == RenderMode.WorldSpace)
            {
                if (tableRowVisibility[row])
                {
                    row.gameObject.SetActive(true);
                }
                else
                {
                    row.gameObject.SetActive(false);
                }
            }
            else
            {
                row.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Becomes the new default and repaints every header, including toggled-off rows, which lose
    /// their highlight until they are toggled again.
    /// </summary>
    public void SetHeadColor(Color color)
    {
        headcolor = color;
        foreach (var row in tableRows)
        {
            row.head.hintergrund.color = color;
        }
    }
}
/// <summary>
/// In local mode (ChangeImageByLocal) the buttons act on the player directly. For the presenter
/// they only publish a signed time and unix timestamp through annotationObj. OnPlayPauseMessage
/// applies a received value.
/// </summary>
public class VideoControls : MonoBehaviour
{

    [SerializeField]
    [Header("Root")]
    Canvas mainCanvas;
    [SerializeField]
    RENDABEX_Video RENDABEX_Video;


    [SerializeField]
    [Header("ScreenBased")]
    private GameObject ScreenBasedControls;

    [Header("Audio")]
    [SerializeField]
    private Slider audioControls;

    [Header("Video")]
    [SerializeField]
    private Slider videoTimeSlider;
    [SerializeField]
    private UnityEngine.Video.VideoPlayer videoSource;
    [SerializeField]
    private Image ScreenPlayButton;
    [SerializeField]
    private Image ScreenPauseButton;

    [SerializeField] 
    [Header("WorldBased")]
    private GameObject WorldBasedControls;

    [Header("Video")]
    [SerializeField]
    private Image WorldPlayButton;
    [SerializeField]
    private Image WorldPauseButton;

    /// <summary>
    /// Used when playback starts to fade audio towards targetVolume over FadeTimer, both in local
    /// Play and in OnPlayPauseMessage, so it must be set.
    /// </summary>
    public RENDABEXAudioFader audioFader = null;
    [HideInInspector]
    public float FadeTimer = 0;
    [HideInInspector]
    public float targetVolume = 1.0f;

    public Slider GetVideoTimeSlider()
    {
        return this.videoTimeSlider;
    }

    /// <summary>
    /// True while the time slider is dragged, so Update stops writing the playback time into it;
    /// cleared on release or when a seek completes.
    /// </summary>
    bool movingVideoControls = false;
    bool audioSliderMoving = false;
    /// <summary>
    /// Clip length in seconds, filled by SetStats once the clip is prepared.
    /// </summary>
    float videoFullLength = 0.0f;

    /// <summary>
    /// Last target time in seconds set by seeks and skips; playback itself does not advance it.
    /// </summary>
    public float videoLength = 0;

    public bool videoStillLoading = true;

    /// <summary>
    /// Holds a message that arrived before preparation finished. 0 means none is pending, so a
    /// deferred value of exactly 0 is never replayed.
    /// </summary>
    float timeSetAfterIsLoaded = 0.0f;
    /// <summary>
    /// True from OnPlayPauseMessage until seekCompleted or prepareCompleted; meanwhile PlayPause
    /// and both skip methods do nothing.
    /// </summary>
    bool buffer = false;

    public delegate void VideoState();

    public event VideoState OnVideoStarted;
    public event VideoState OnVideoStopped;

    /// <summary>
    /// Skip step in seconds for SecondsBack and SecondsTo.
    /// </summary>
    int timeOffset = 5;

    /// <summary>
    /// 1 when the video was playing at drag start, else 0; after release it decides whether to
    /// resume and which sign to publish.
    /// </summary>
    private byte wasPlaying;

    public void Start()
    {
        if (this.audioControls != null)
        {
            this.audioControls.value = RENDABEX_Video.GetLautstärke();
        }

        // A finished seek ends buffering, hides the loading panel and releases the slider lock set
        // during a drag.
        videoSource.seekCompleted += delegate (UnityEngine.Video.VideoPlayer f)
        {
            this.buffer = false;
            RENDABEX_Video.LoadingPanel.SetActive(false);
            movingVideoControls = false;
        };
        // Preparation sets the slider range and marks the clip loaded, which lets Update replay
        // any deferred message on its next frame.
        videoSource.prepareCompleted += delegate (UnityEngine.Video.VideoPlayer f)
        {
            RENDABEX_Video.LoadingPanel.SetActive(false);
            this.buffer = false;

            SetStats(videoSource);
            videoStillLoading = false;                  
        };

        this.buffer = false;
        RENDABEX_Video.LoadingPanel.SetActive(false);
    }
    public void SetStats(UnityEngine.Video.VideoPlayer source)
    {
        if (this.videoSource == source)
        {
            if (this.videoTimeSlider != null)
            {
                videoTimeSlider.maxValue = (float)source.length;

                videoFullLength = (float)videoSource.length;
            }
        }
    }
    private void Update()
    {
        if (!videoStillLoading)
        {
            // Replays the message deferred by OnPlayPauseMessage once, then clears it.
            if (timeSetAfterIsLoaded != 0)
            {
                OnPlayPauseMessage(timeSetAfterIsLoaded);
                timeSetAfterIsLoaded = 0;
            }
            if (videoSource.isPlaying && movingVideoControls == false && videoTimeSlider != null)
            {
                UpdateVideoSlider((float)videoSource.time);

                // Because videoLength moves only with seeks, this fires after a seek reached the
                // end. Example: 60 s clip, SecondsTo at 57 s clamps to 60, and a looping clip then
                // resets the slider and videoLength to 0.
                if (videoLength >= videoFullLength)
                {
                    if (videoSource.isLooping == true)
                    {
                        videoLength = 0;
                        UpdateVideoSlider(0.0f);
                    }
                }
            }
        }
        // While the audio slider is dragged its value is applied each frame until the left click
        // is released on input player 0.
        if (audioSliderMoving)
        {
            RENDABEX_Video.VideoLautstärke(audioControls.value);
            if (ReInput.players.GetPlayer(0).GetButtonUp("LEFT CLICK"))
            {
                audioSliderMoving = false;
            }
        }
    }
    public void AudioVolumeChanged(float value)
    {
        RENDABEX_Video.VideoLautstärke(value);
    }
    public void UpdateVideoSlider(float value)
    {
        videoTimeSlider.value = value;       
    }
    public void UpdateAudioSliderInteraction(bool value)
    {
        audioSliderMoving = value;

    }
    public void UpdateSliderInteraction(bool value)
    {
        if (value)
        {
            if (videoSource.isPlaying == true)
            {
                wasPlaying = 1;
            }
            else
            {
                wasPlaying = 0;
            }

            // Presenter: publishes the slider time as negative (paused there) with a timestamp and
            // pauses locally. Otherwise the player seeks to the slider and pauses.
            if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
            {
                if (RENDABEXSingleton<XR_AnnotationManager>.Instance != null && RENDABEXSingleton<XR_AnnotationManager>.Instance.OnRENDABEXImageTrigger != null)
                {
                    RENDABEXSingleton<XR_AnnotationManager>.Instance.OnRENDABEXImageTrigger(PrefabTypes.RENDABEX_Video, RENDABEX_Video.gameObject, -videoTimeSlider.value);
                }
                RENDABEX_Video.annotationObj.UpdateInformation(-videoTimeSlider.value);
                // Whole seconds since the Unix epoch.
                int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
                RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime);
                videoSource.Pause();
            }
            else
            {
                videoLength = videoTimeSlider.value;
                videoSource.time = videoLength;
                videoSource.Pause();
            }
            movingVideoControls = true;
        }
        else
        {
            if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
            {
                if (RENDABEXSingleton<XR_AnnotationManager>.Instance != null && RENDABEXSingleton<XR_AnnotationManager>.Instance.OnRENDABEXImageTrigger != null)
                {
                    // On release the presenter publishes the slider time as positive if the video
                    // was playing, negative if paused. Example: drag to 42 s while playing gives
                    // 42, while paused gives -42.
                    RENDABEXSingleton<XR_AnnotationManager>.Instance.OnRENDABEXImageTrigger(PrefabTypes.RENDABEX_Video, RENDABEX_Video.gameObject, wasPlaying == 0 ? -videoTimeSlider.value : videoTimeSlider.value);
                }
                RENDABEX_Video.annotationObj.UpdateInformation(wasPlaying == 0 ? -videoTimeSlider.value : videoTimeSlider.value);
                int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
                RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime);
            }
            else
            {
                // Local release seeks to the slider and then resumes or stays paused according to
                // wasPlaying.
                videoLength = videoTimeSlider.value;
                videoSource.time = videoLength;
                
                if (wasPlaying == 0)
                {
                   videoSource.Pause();
                }
                else
                {
                    videoSource.Play();
                }
            }
            movingVideoControls = false;
        }
    }


    public void PlayPause()
    {
        if (this.buffer)
        {
            return;
        }
        if (videoSource.isPlaying)
        {
            Pause();
        }
        else
        {
            Play();
        }

    }
    /// <summary>
    /// Presenter: publishes the current time as negative without pausing locally. Local mode pauses
    /// and raises OnVideoStopped. Otherwise only the buttons change; they are updated in every
    /// case.
    /// </summary>
    public void Pause()
    {
        if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
        {
            RENDABEX_Video.annotationObj.UpdateInformation(-((float)videoSource.time));
            int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
            RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime);
        }
        else if (RENDABEX_Video.ChangeImageByLocal)
        {
            videoSource.Pause();
            OnVideoStopped?.Invoke();
        }
        ScreenPauseButton.enabled = false;
        ScreenPlayButton.enabled = true;
        WorldPauseButton.enabled = false;
        WorldPlayButton.enabled = true;
    }
    public void Play()
    {
        if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
        {
            // When the published information is still exactly 0, 0.1 is sent instead; otherwise
            // the current time is published as a positive value.
            if (RENDABEX_Video.annotationObj.information==0.0f)
            {
                RENDABEX_Video.annotationObj.UpdateInformation(0.1f);
            }else 
            {
            RENDABEX_Video.annotationObj.UpdateInformation((float)videoSource.time);
            }
            int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
            RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime);
        }
        else if (RENDABEX_Video.ChangeImageByLocal)
        {
            // Local start fades the first audio track in before playing and raises OnVideoStarted.
            audioFader.StartOrContinuePlayerVideo(videoSource.GetTargetAudioSource(0), this.FadeTimer, this.targetVolume);
            videoSource.Play();
            this.OnVideoStarted?.Invoke();
        }
        this.ScreenPauseButton.enabled = true;
        this.ScreenPlayButton.enabled = false;
        this.WorldPauseButton.enabled = true;
        this.WorldPlayButton.enabled = false;
    }
    public void OnPlayPauseMessage(float i)
    {
        // Before preparation finishes the value is only stored; Update replays it after
        // prepareCompleted.
        if (videoStillLoading == true)
        {
            timeSetAfterIsLoaded = i;
            return;
        }

        // Non-negative: seek to i and play, showing the pause buttons. Example: 12.5 plays from
        // 12.5 s.
        if (i >= 0)
        {
            videoSource.Pause();
            videoLength = i;
            buffer = true;
            if (videoTimeSlider != null)
            {
                videoTimeSlider.value = videoLength;
            }
            WorldPauseButton.enabled = true;
            WorldPlayButton.enabled = false;

            ScreenPauseButton.enabled = true;
            ScreenPlayButton.enabled = false;

            videoSource.time = videoLength;
            videoSource.Play();
            this.audioFader.StartOrContinuePlayerVideo(videoSource.GetTargetAudioSource(0), this.FadeTimer, this.targetVolume);
            this.OnVideoStarted?.Invoke();
        }
        // Negative: seek to -i and stay paused, showing the play buttons. Example: -12.5 pauses at
        // 12.5 s.
        if (i < 0)
        {
            videoSource.Pause();
            videoLength = -i;
            buffer = true;
            videoSource.time = videoLength;
            if (videoTimeSlider != null)
            {
                videoTimeSlider.value = videoLength;
            }
            WorldPauseButton.enabled = false;
            WorldPlayButton.enabled = true;

            ScreenPauseButton.enabled = false;
            ScreenPlayButton.enabled = true;
            this.OnVideoStopped?.Invoke();
        }
        // Both branches set buffer, so the loading panel stays up until seekCompleted hides it.
        RENDABEX_Video.LoadingPanel.SetActive(buffer);
    }


    public void SecondsBack()
    {
        if (this.buffer)
        {
            return;
        }
        // Clamped at 0. Example: time 3 s gives -2, then 0.
        videoLength = (float)videoSource.time - timeOffset;
        if (videoLength < 0)
        {
            videoLength = 0;
        }

        if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
        {
            // The sign follows the current pause state; the timestamp is shifted forward by the
            // skip step.
            RENDABEX_Video.annotationObj.UpdateInformation((videoSource.isPaused == true ? -videoLength : videoLength));
            int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
            RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime + timeOffset);
        }
        else
        {
            // Local mode seeks directly and moves the slider to match.
            videoSource.time = videoLength;

            UpdateVideoSlider(videoLength);
        }
    }
    public void SecondsTo()
    {
        if (this.buffer)
        {
            return;
        }

        videoLength = (float)videoSource.time + timeOffset;
        // Targets beyond the clip length are clamped to the slider maximum, which SetStats set to
        // the same length.
        if (videoLength > videoFullLength)
        {
            videoLength = videoTimeSlider.maxValue;
        }

        if (!RENDABEX_Video.ChangeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
        {
            RENDABEX_Video.annotationObj.UpdateInformation((videoSource.isPaused == true ? -videoLength : videoLength));
            int linuxTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
            // Same publishing as SecondsBack, but the timestamp is shifted back by the skip step.
            RENDABEX_Video.annotationObj.UpdateTimeStamp(linuxTime - timeOffset);
        }
        else
        {
            videoSource.time = videoLength;

            UpdateVideoSlider(videoLength);
        }
    }
}
