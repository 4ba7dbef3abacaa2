/*
 * Plays a video annotation chosen from a list of content entries, either locally per client or in
 * a shared presenter mode. SetContent stores the data and starts SetContentCoroutine. That
 * coroutine parses the options, waits for the client to start and, in presenter mode, finds the
 * matching annotation object and subscribes to its content and play-state changes. It then wires
 * the controls, audio fader and range triggers. getVideo picks a content entry, loadVideo hands
 * its URL to the VideoPlayer, and startVideo builds the render texture once the video is prepared.
 * In presenter mode, startVideo also seeks to the position the annotation object's timestamp and
 * information imply. The changedReference, pausedByPlayer and autostart flags are shared between
 * the chooser dialog, the triggers and startVideo.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using Lean.Localization;
using Mirror;
using Newtonsoft.Json;
using RENDABEX.i4MEETING.Network.Placeholder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

namespace beldenia.XR_MediaAnnotations.UI
{

    public class RENDABEX_Video : BaseComponent
    {
        [SerializeField] private float FadeTimer = 1; // Time to wait before pausing and playing
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private AudioSource sourceElement;
        [SerializeField] private string imagePath;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RawImage imageComponent;
        [SerializeField] private VideoClip videoClip;
        [SerializeField] private VideoPlayer videoSource;
        [SerializeField] private VideoControls videoControl;
        [SerializeField] private RenderTexture texture;
        [SerializeField] GameObject interactionCanvas;
        [SerializeField] private GameObject loadingPanel;
        [SerializeField] private AudioMixer audiomixer;
        /// <summary>
        /// Index 0 is the default rolloff curve and index 1 is the one selected by falloff:false.
        /// </summary>
        [SerializeField] private AnimationCurve[] animationcurves;


        private GameObject _interactionCanvas;
        private float distance = 1;
        private float distanceMutliplier = 1;
        /// <summary>
        /// True means each client picks and plays videos on its own. An option presenter:true makes
        /// it false, and the choice and play state are then read from the shared annotation object.
        /// </summary>
        private bool changeImageByLocal = true;
        private bool playonEnter = false;
        private bool playonCollider = false;
        /// <summary>
        /// Set when the controls report a stop, so entering the range does not restart a video the
        /// player stopped.
        /// </summary>
        private bool pausedByPlayer = false;
        private Transform Cameratransform = null;

        public float sliderValueAsPercent = 1.0f;
        private float maxAudioDistance = 20.0f;

        public AudioSource audioSource;
        /// <summary>
        /// Set when a video is picked from the chooser, so startVideo resets the slider, time and
        /// controls for the new clip.
        /// </summary>
        private bool changedReference = false;

        /// <summary>
        /// Set by falloffsize:collider; the audio range is then derived from the collider in
        /// ColliderAufbauen.
        /// </summary>
        private bool setCollider_OP_Fade = false;

        public float maxDistance;

        private RENDABEXAudioFader audioFader;
        /// <summary>
        /// Volume that fades and autostart ramp up to. It takes the source volume at setup or the
        /// volume option.
        /// </summary>
        private float audioVolumeMax;


        public VideoPlayer getVideoSource()
        {
            return videoSource;
        }
        public VideoControls VideoControls
        {
            get
            {
                return videoControl;
            }
        }
        public GameObject LoadingPanel
        {
            get
            {
                return loadingPanel;
            }
        }
        public bool ChangeImageByLocal
        {
            get { return changeImageByLocal; }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // Paired with the subscription in OnEnable, so a disabled component stops reacting to
            // presenter changes.
            RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.UserRightsUpdated -= UserRightsUpdated;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.UserRightsUpdated += UserRightsUpdated;
        }

        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {

            contents = _contents;
            OptionalParameters = _optionalParameters;
            CheckContentForPlaceHolders();
            StartCoroutine(SetContentCoroutine(contents, OptionalParameters));
        }


        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            // Without an annotation object the default index 0 is used; otherwise the shared
            // content id picks the entry.
            if (annotationObj == null)
            {
                getVideo(contents);
            }
            else
            {
                getVideo(contents, (int)annotationObj.contentID);
            }
        }
        public IEnumerator SetContentCoroutine(Content[] _contents, string[] _optionalParameters = null)
        {
            // The default falloff curve is set first, so a "falloff" option given at setup
            // overrides it. Parameters are parsed before the waits below, so presenter mode,
            // falloff and volume are known then.
            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);
            parseOptionalParameters(_optionalParameters);



            while (!RENDABEXUserRightsManager.Instance.isClientStarted) yield return null;

            if (!changeImageByLocal)
            {

                GameObject tmp = null; ;
                do
                {
                    yield return null;
                    // Polls every frame for a tagged object named "-" followed by the parent's
                    // name; the last match wins. The loop keeps waiting as long as no such object
                    // exists.
                    foreach (var _annotationObj in GameObject.FindGameObjectsWithTag("AnnotationsObj"))
                    {
                        if (_annotationObj.name == "-" + transform.parent.name)
                        {
                            tmp = _annotationObj;
                        }
                    }
                }
                while (tmp == null);
                annotationObj = tmp.GetComponent<RENDABEXAnnotationObj>();
                annotationObj.UpdatedContentID += UpdatedContentID;
                annotationObj.UpdatedInformation += UpdatedInformation;
            }
            contents = _contents;
            // Read after parsing, so a volume option has already set the source volume captured
            // here.
            audioVolumeMax = sourceElement.volume;

            audioSource.dopplerLevel = 0;


            // The fader is added only once and shared with the controls, so later setups reuse it.
            if (!audioFader)
            {
                audioFader = gameObject.AddComponent<RENDABEXAudioFader>();
                videoControl.audioFader = audioFader;
            }

            videoControl.FadeTimer = FadeTimer;
            videoControl.targetVolume = audioVolumeMax;

            rendabexWorldToScreenCanvas.onCanvasUpdate += OnInteractionButton;

            videoControl.OnVideoStopped += Stopped;
            videoControl.OnVideoStarted += Started;

            if (annotationObj == null)
            {
                getVideo(_contents, 0);
            }
            else
            {
                getVideo(_contents, (int)annotationObj.contentID);
            }




            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;


            Cameratransform = Camera.main.transform;
            Canvas.worldCamera = Camera.main;
            // Chooser images are downloaded only when several references exist.
            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }
      
            // CHeck if Player already inside Collider
            if (RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.playerTransform != null)
            {
                if (objRange.GetComponent<Collider>().bounds.Contains(RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.playerTransform.position))
                {
                    // A player who is already inside the range gets no enter event, so the range
                    // trigger's collision-enter event is raised by hand with the player's
                    // CharacterController.
                    objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXCollisionEnter?.Invoke(RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.playerTransform.GetComponent<CharacterController>());
                }
            }
            if (RENDABEX.i4MEETING.PlatformHelper.RENDABEXPlatformHelper.IsVR)
            {
                // In VR the parent's mesh collider is turned off.
                transform.parent.GetComponent<MeshCollider>().enabled = false;
            }
        }
        private void UpdatedInformation(float newValue)
        {
            // The shared information value encodes play state and position; see startVideo for how
            // it is read.
            videoControl.OnPlayPauseMessage(newValue);
        }

        private void UpdatedContentID(float newValue)
        {
            UpdateMulitReference((int)newValue);
        }

        private void OnInteractionButton(System.Action action)
        {

            // This reduces to "presenter or local mode". Other users in presenter mode get no
            // chooser and only pass the action through when the collider is active.
            if ((RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter && !changeImageByLocal) || changeImageByLocal)
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();
                var buttonListObject = new Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject>();

                for (int i = 0; i < annotMultiReference.annotRefereces.Count; i++)
                {
                    RENDABEXButtonListDialogBase.RENDABEXButtonListObject obj = new RENDABEXButtonListDialogBase.RENDABEXButtonListObject();
                    obj.Label = annotMultiReference.annotRefereces[i].labelReference;
                    obj.Icon = annotMultiReference.annotRefereces[i].ImgTexture;
                    // A per-iteration copy, so each button's callback keeps its own index rather
                    // than the loop's final value.
                    int tmp = i;
                    obj.Callback = delegate
                    {
                        videoControl.videoStillLoading = true;
                        changedReference = true;

                        // The presenter publishes the choice instead of loading it directly:
                        // content id, information -1 (paused at one second) and the current Unix
                        // time in seconds. Subscribed clients then reload through
                        // UpdatedContentID.
                        if ((!changeImageByLocal) && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
                        {
                            annotationObj.UpdateContentID(tmp);
                            annotationObj.UpdateInformation(-1);
                            annotationObj.UpdateTimeStamp((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
                        }
                        else
                        {
                            getVideo(contents, tmp);
                        }
                        action.Invoke();
                        // Releases the cursor again at the end of the frame, after the action has
                        // run.
                        StartCoroutine(DeleteIfNotNeeded());
                    };
                    buttonListObject.Add(i.ToString(), obj);
                }

                RENDABEXDialogManager.Instance.ShowButtonListDialog(LeanLocalization.GetTranslationText("INGAME/CHOOSE")
                                                                                            , "", LeanLocalization.GetTranslationText("HELP/CLOSE"),
                                                                                                     delegate
                                                                                                     {
                                                                                                         // Closing the dialog without a choice fixes the
                                                                                                         // cursor again.
                                                                                                         RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();
                                                                                                     }, null, buttonListObject, RENDABEXDialogType.CHOOSE_ROOM);

            }
            else
            {
                if (GetColliderState())
                {
                    action.Invoke();
                }
            }
        }

        IEnumerator DeleteIfNotNeeded()
        {
            yield return new WaitForEndOfFrame();
            RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();
        }

        private void Stopped()
        {
            pausedByPlayer = true;
        }

        private void Started()
        {
            pausedByPlayer = false;
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);
            if (_enable)
                resetScroll();

        }

        public void UpdateMulitReference(int multiRef)
        {
            getVideo(contents, multiRef);
        }

        /// <summary>
        /// IF VIDEO______________________________________________________
        /// </summary>
        /// <param name="_contents"></param>
        /// <param name="content"></param>
        private void getVideo(Content[] _contents, int content = 0)
        {
            try
            {
                // In presenter mode the shared content id overrides the requested index; asking
                // for 2 while the shared id is 0 loads entry 0. An index outside the array, or a
                // missing annotation object here, throws and is logged by the catch.
                if (!changeImageByLocal && annotationObj.contentID != content)
                {
                    content = (int)annotationObj.contentID;
                }
                switch (_contents[content].Source)
                {
                    case Source.Internal:
                        // Internal and server entries both go through loadVideo; local entries
                        // only log a warning, and other sources load nothing.
                        StartCoroutine(loadVideo(_contents[content].ItemReference));
                        break;
                    case Source.Local:

                        Debug.LogWarning("Not implemented yet!");
                        break;
                    case Source.Server:
                        StartCoroutine(loadVideo(_contents[content].ItemReference));
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at GetVideo Content : " + e.Message);
            }
        }

        private void parseOptionalParameters(string[] _parameters)
        {
            // Options use the same "key:value" format as the signal panel, with key and value
            // lower-cased.
            if (_parameters == null || _parameters.Length == 0)
                return;
            foreach (var _option in _parameters)
            {
                string[] splitedString = _option.Split(':');
                if (splitedString.Length > 1)
                    splitedString[1] = splitedString[1].ToLower();
                switch (splitedString[0].ToLower())
                {
                    case "bodybackgroundcolor":
                        Color color;
                        ColorUtility.TryParseHtmlString(splitedString[1], out color);
                        break;
                    case "alwaysfacecamera":
                    case "alwaysfacekamera":
                        if (splitedString[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;
                    case "collider":
                        if (splitedString[1] == "true")
                        {
                            SetColliderState(true);
                            rendabexWorldToScreenCanvas.SetEnableCollider(true);
                        }
                        else {
                            SetColliderState(false);
                            rendabexWorldToScreenCanvas.SetEnableCollider(false);
                        }
                        break;
                    case "autostart":
                        // Values other than start, collider and off change nothing, and "off"
                        // clears only the start flag, not the collider flag.
                        if (splitedString[1] == "start")
                            playonEnter = true;
                        else if (splitedString[1] == "collider")
                            playonCollider = true;
                        else if (splitedString[1] == "off")
                            playonEnter = false;

                        break;
                    case "playmode":
                        if (splitedString[1] == "single")
                            videoSource.isLooping = false;
                        else if (splitedString[1] == "loop")
                            videoSource.isLooping = true;
                        break;
                    case "presenter":
                        if (splitedString[1] == "true")
                            changeImageByLocal = false;
                        else
                            changeImageByLocal = true;
                        break;
                    case "nosignal":
                        if (splitedString[1] == "true" && rendabex_Signal != null)
                        {
                            // Removes the attached signal panel when the option asks for it.
                            Destroy(rendabex_Signal);
                        }
                        break;
                    case "falloff":
                        if (splitedString[1] == "false")
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[1]);

                        if (splitedString[1] == "true")
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);

                        break;
                    case "falloffsize":
                        if (splitedString[1] == "collider")
                        {
                            setCollider_OP_Fade = true;
                            // This break leaves the switch, so the numeric branch below is
                            // skipped.
                            break;
                        }
                        int _Volume = 0;
                        // Only a whole number sets the audio range; "12.5" fails to parse and
                        // leaves it unchanged.
                        if (int.TryParse(splitedString[1], out _Volume))
                        {
                            sourceElement.maxDistance = _Volume;

                        }
                        break;
                    case "volume":

                        float _VolumeAsFloat = 0.0f;
                        // A failed parse leaves 0, so an unreadable volume mutes the video. The
                        // clamp turns "1.5" into 1.
                        float.TryParse(splitedString[1], NumberStyles.Any, CultureInfo.InvariantCulture, out _VolumeAsFloat);
                        _VolumeAsFloat = Mathf.Clamp(_VolumeAsFloat, 0.0f, 1.0f);
                        sourceElement.volume = _VolumeAsFloat;
                        audioVolumeMax = _VolumeAsFloat;
                        break;
                    case "fadetimer":
                        float fadeTimer;
                        // As with volume, an unreadable value yields a fade time of 0.
                        float.TryParse(splitedString[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fadeTimer);
                        FadeTimer = fadeTimer;
                        break;
                }


                // Runs after every option once presenter mode is on, so the controls are hidden or
                // shown for the current user.
                if (!changeImageByLocal)
                {
                    UserRightsUpdated(RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter, RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Admin);
                }
            }
        }

        IEnumerator loadVideo(string imagePath)
        {
            RENDABEXSingleton<XR_AnnotationManager>.Instance?.AddLoadingAnnotationMedia(gameObject);
            string[] linkToName = imagePath.Split('/');
            if (linkToName[0] == "file:" || linkToName[0] == "http:" || linkToName[0] == "https:")
            {
                videoSource.url = imagePath;
                videoSource.Prepare();
                StartCoroutine(startVideo());
            }
            // The loading entry is removed right after Prepare is issued, without waiting for
            // preparation; startVideo does that waiting.
            RENDABEXSingleton<XR_AnnotationManager>.Instance?.RemoveLoadingAnnotationMedia(gameObject);
            yield return null;
        }

        private void SetVideoFromBytes(string[] linkToName, byte[] rawvideo)
        {
            videoSource.source = VideoSource.Url;
            videoSource.playOnAwake = false;
            audioSource = videoSource.GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
            // The file is stored under the temp cache path joined directly to the last URL segment
            // and written only when absent, so a later clip with the same name reuses the cached
            // file.
            if (!File.Exists(Application.temporaryCachePath + linkToName[linkToName.Length - 1]))
            {
                File.WriteAllBytes(Application.temporaryCachePath + linkToName[linkToName.Length - 1], rawvideo);
            }
            videoSource.url = Application.temporaryCachePath + linkToName[linkToName.Length - 1];
            distance = Vector3.Distance(transform.position, Camera.main.transform.position);
            // Lerp clamps its factor to 0..1, so only distances below 1 give sound. A distance of
            // 0.25 gives volume 0.75, and 3 or anything from 5 up gives 0.
            videoSource.SetDirectAudioVolume(0, Mathf.Lerp(1, 0, distance < 5.0f ? distance : 1.0f));
            RenderTexture tempTex = new RenderTexture(texture);
            tempTex.Create();
            videoSource.targetTexture = tempTex;
            imageComponent.texture = tempTex;
            imageComponent.gameObject.GetComponent<AspectRatioFitter>().aspectRatio = (float)videoSource.targetTexture.width / videoSource.targetTexture.height;
            videoSource.Prepare();
            StartCoroutine(startVideo());

        }

        IEnumerator startVideo()
        {
            while (!videoSource.isPrepared)
            {
                yield return null;
            }
            // A copy of the template texture resized to the video's own size, so a 1920x1080 clip
            // gets aspect ratio 1920/1080 ≈ 1.78.
            RenderTexture tempTex = new RenderTexture(texture);
            tempTex.width = (int)videoSource.width;
            tempTex.height = (int)videoSource.height;
            tempTex.Create();
            videoSource.targetTexture = tempTex;
            imageComponent.texture = tempTex;
            imageComponent.gameObject.GetComponent<AspectRatioFitter>().aspectRatio = (float)videoSource.targetTexture.width / videoSource.targetTexture.height;
            // A clip picked from the chooser starts from zero with freshly initialised controls.
            if (changedReference)
            {

                videoControl.videoLength = 0;
                VideoControls.GetVideoTimeSlider().value = 0;
                videoSource.time = 0;
                videoControl.Start();
                videoControl.SetStats(videoSource);
                videoControl.Play();
                changedReference = false;

            }
            if (!ChangeImageByLocal)
            {
                while (annotationObj == null) // Waiting for AnnotationObj to check timestamp
                {
                    yield return null;
                }
                // The video is paused and confirmed paused before seeking, so the shared position
                // is applied from a stopped state.
                videoSource.Pause();
                while (!videoSource.isPaused)
                {
                    yield return null;
                }
                if (annotationObj.information > 0)
                {
                    // A positive information value means playing, with information as the position
                    // at the timestamp. For example, information 10 with a timestamp 100 seconds
                    // ago on a 60-second clip gives (100 + 10) % 60 = 50.
                    var currentTime = ((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds - annotationObj.timestamp + (annotationObj.information)) % videoSource.length;
                    videoSource.time = currentTime;
                }
                else
                    videoSource.time = -(annotationObj.information);
                if (annotationObj.information > 0)
                {
                    videoSource.Play();
                }
                else
                {
                    videoSource.Pause();
                }
            }
            if (playonEnter)
            {
                if (!videoSource.isPlaying)
                {
                    videoControl.Play();
                    // The audio fades in over FadeTimer seconds up to audioVolumeMax.
                    audioFader.StartOrContinuePlayer(audioSource, FadeTimer, audioVolumeMax);
                }
            }
        }

 

        public void VideoLautstärke(float strength)
        {
            // The value is kept so GetLautstärke returns it; it starts at 1 until this is called.
            distanceMutliplier = strength;
            sourceElement.volume = strength;
        }

        public float GetLautstärke()
        {
            return distanceMutliplier;
        }


        private void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null)
            {
                // Only the local player's entry triggers autostart and the interaction button.
                if (other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
                {
                    if (playonCollider && !videoSource.isPlaying && !pausedByPlayer)
                    {
                        videoControl.PlayPause();
                    }
                    // The overlay button is created once per stay in the range; its click switches
                    // the range's canvas through CanvasSpace.
                    if (GetColliderState() && _interactionCanvas == null && EnableColliderInWorldSpace)
                    {
                        _interactionCanvas = GameObject.Instantiate(interactionCanvas);
                        _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                        _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
                        _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace);
                    }
                }
            }
        }

        private void OnRENDABEXTriggerExit(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null)
            {
                if (GetColliderState())
                {
                    if (other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
                    {
                        if (_interactionCanvas != null)
                        {
                            // Unity treats a destroyed object as equal to null, so the next entry
                            // creates a new overlay.
                            Destroy(_interactionCanvas);
                        }
                    }
                }
            }
        }

        private void resetScroll()
        {
            scrollRect.normalizedPosition = Vector2.zero;
        }


        public override void DownloadFile()
        {
        }

        public void UserRightsUpdated(bool Presenter, bool Admin)
        {
            try
            {


                // Presenters, and everyone in local mode, see the controls at full size. Others
                // get a Y scale of 0, which flattens the controls out of view.
                if (Presenter || ChangeImageByLocal)
                {
                    videoControl.transform.localScale = new Vector3(1, 1, 1);

                }
                else
                {
                    videoControl.transform.localScale = new Vector3(1, 0, 1);

                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at change Presenter mode for Video : " + e.Message);
            }
        }

        public override void ColliderAufbauen(BoxCollider _collider)
        {
        
            base.ColliderAufbauen(_collider);
            if (_collider.transform.GetComponent<MeshCollider>())
            {
                // For a mesh collider, the audio range is the larger of the mesh's half-extents on
                // X and Y.
                if (setCollider_OP_Fade)
                {
                    var _mesh = _collider.transform.GetComponent<MeshCollider>().sharedMesh;
                    sourceElement.maxDistance = _mesh.bounds.extents.x > _mesh.bounds.extents.y ? _mesh.bounds.extents.x : _mesh.bounds.extents.y;
                }
            }
            else if (setCollider_OP_Fade)
            {
                // For a box range, it is half of the larger side: a 4 by 2 box gives 2.
                sourceElement.maxDistance = objRange.size.x > objRange.size.y ? objRange.size.x / 2 : objRange.size.y / 2;
            }
            // The audio source is moved to the parent's position, so distance falloff is measured
            // from the annotation's anchor.
            sourceElement.transform.position = transform.parent.position;
        }



        protected override void Update()
        {
            base.Update();
        }

        public override void UpdatePlaceHolders()
        {
            if (CheckContentForPlaceHolders())
            {
                // Reloads the video through UpdateContent when the placeholder check reports a
                // change.
                UpdateContent(contents, OptionalParameters);
            }
        }
    }
}
