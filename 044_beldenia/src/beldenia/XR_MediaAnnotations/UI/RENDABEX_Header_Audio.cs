/*
 * Plays an audio clip for an annotation and shows a title in its header. SetContent sets up the
 * AudioSource (rolloff curve, no doppler), adds a RENDABEXAudioFader if missing, applies the
 * optional parameters, then loads the clip. Server clips arrive through the GetFile coroutine,
 * which also picks the header text and may start playback once loading is done. Range-trigger
 * events track insideOfCollider, create an overlay prompt with a play button, and start or stop
 * audio according to the autostart and autostop settings. All volume changes go through audioFader
 * using FadeTimer and audioVolumeMax, and every RENDABEXAudioControlls entry is switched between
 * play and pause buttons together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Placeholder;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Header_Audio : BaseComponent
    {
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private AudioSource sourceElement;
        [SerializeField] private TMP_Text headerText;
        [SerializeField] private GameObject interactionCanvas;
        /// <summary>
        /// Index 0 is the default rolloff curve; index 1 is used for "falloff:false".
        /// </summary>
        [SerializeField] AnimationCurve[] animationcurves;
        [SerializeField] RENDABEXAudioControlls[] rendabexAudioControlls;

        /// <summary>
        /// Fade duration passed to every fader call. The "fadetimer" parameter replaces it.
        /// </summary>
        [SerializeField] float FadeTimer = 1f;

        private GameObject _interactionCanvas;

        /// <summary>
        /// True while the local player is inside the range. GetFile reads it to decide on autoplay
        /// after a late download.
        /// </summary>
        private bool insideOfCollider;
        /// <summary>
        /// Set by "autostart:start" so that playback begins as soon as the clip is ready, wherever
        /// the player is.
        /// </summary>
        private bool playonEnter;
        /// <summary>
        /// Defaults to true, so entering the range starts playback unless "autostart:off" is given.
        /// </summary>
        private bool playonCollider = true;
        /// <summary>
        /// Set by "autostop:collider" so that leaving the range fades the audio out.
        /// </summary>
        private bool stopOnCollider;

        private Transform Cameratransform;
        /// <summary>
        /// Holds the ';' split of a server URL. When there is no title part, it is reused for the
        /// '/' split. It keeps its value between GetFile calls.
        /// </summary>
        private string[] FileNameArray;
        /// <summary>
        /// Set by "falloffsize:collider". ColliderAufbauen then derives maxDistance from the
        /// collider mesh.
        /// </summary>
        private bool setCollider_OP_Fade;

        /// <summary>
        /// Rewired player 0, fetched only outside VR.
        /// </summary>
        private Player player;

        private RENDABEXAudioFader audioFader;
        /// <summary>
        /// Volume the fader raises to. It starts as the inspector volume and is replaced by the
        /// "volume" parameter.
        /// </summary>
        private float audioVolumeMax;

        /// <summary>
        /// Stop sets this to true; Play and StartPlay clear it.
        /// </summary>
        private bool isPausedbyUser = false;

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// The order of steps matters. The inspector volume and the default rolloff curve are set
        /// before parseOptionalParameters so that "volume" and "falloff" can override them. The
        /// parameters are parsed before getAudioClip so that the autoplay flags and FadeTimer are
        /// already set when GetFile finishes.
        /// </summary>
        public override void SetContent(Content[] _contents, string[] _optionalParameters)
        {
            if (!RENDABEXPlatformHelper.IsVR)
            {
                player = ReInput.players.GetPlayer(0);
            }

            audioVolumeMax = sourceElement.volume;

            if(!audioFader)
            {
                audioFader = gameObject.AddComponent<RENDABEXAudioFader>();
            }

            foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
            {
                actControlls.ShowPlayButton();
            }

            SetColliderState(false);

            contents = _contents;
            OptionalParameters = _optionalParameters;

            CheckContentForPlaceHolders();

            
            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);
            sourceElement.dopplerLevel = 0;
            SetColliderState(true);
            rendabexWorldToScreenCanvas.SetEnableCollider(true);
            parseOptionalParameters(OptionalParameters);
            getAudioClip(contents);

            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;
            // Camera.main must exist at this point; its transform is cached and the canvas uses it
            // as its world camera.
            Cameratransform = Camera.main.transform;
            Canvas.worldCamera = Camera.main;
            

            if (RENDABEXPlatformHelper.IsVR)
                transform.parent.GetComponent<MeshCollider>().enabled = false;
        }

        /// <summary>
        /// Only reloads the clip. The new optional parameters are stored but not reparsed.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            
            getAudioClip(contents);
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Local and Test items use the inspector clip and its name. Each Server item starts its
        /// own GetFile, and each of those assigns sourceElement.clip, so with several server items
        /// the last download to finish wins.
        /// </summary>
        private void getAudioClip(Content[] contents)
        {
            foreach (Content content in contents)
            {
                switch (content.Source)
                {
                    case Source.Local:
                        headerText.text = audioClip.name;
                        sourceElement.clip = audioClip;
                        break;
                    case Source.Server:
                        StartCoroutine(GetFile(content.ItemReference, content.OrginalURL));
                        continue;
                    case Source.Test:
                        headerText.text = audioClip.name;
                        sourceElement.clip = audioClip;
                        break;
                }
            }
        }

        /// <summary>
        /// Entries are split on ':' and lowercased. Only "nosignal" works without a value; every
        /// other case reads keyvalue[1].
        /// </summary>
        private void parseOptionalParameters(string[] optionalParameters)
        {
            if (optionalParameters == null || optionalParameters.Length == 0) return;
            float volume;
            float fadetime;
            
            foreach (var optionalparameter in optionalParameters)
            {
                var keyvalue = optionalparameter.Split(':');

                if (keyvalue.Length > 1)
                    keyvalue[1] = keyvalue[1].ToLower();

                switch (keyvalue[0].ToLower())
                {
                    case "alwaysfacecamera":
                    case "alwaysfacekamera":
                        if (keyvalue[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;

                    // "collider:false" also clears the interactionCanvas prefab reference.
                    case "collider":
                        if (keyvalue[1] == "true")
                        {
                            SetColliderState(true);
                            rendabexWorldToScreenCanvas.SetEnableCollider(true);
                        }
                        else
                        {
                            SetColliderState(false);
                            rendabexWorldToScreenCanvas.SetEnableCollider(false);
                            interactionCanvas = null;
                        }
                        break;

                    // "start" sets playonEnter and begins StartPlay at once. "collider" plays when
                    // the player enters the range. "off" clears both flags. Any other value
                    // changes nothing.
                    case "autostart":
                        if (keyvalue[1] == "start")
                        {
                            playonEnter = true;
                            StartCoroutine(StartPlay());
                        }
                        else if (keyvalue[1] == "collider")
                        {
                            playonCollider = true;
                        } else if (keyvalue[1] == "off")
                        {
                            playonEnter = false;
                            playonCollider = false;
                        }
                        break;

                    case "autostop":
                        if (keyvalue[1] == "collider")
                        {
                            stopOnCollider = true;
                        }
                        break;
                    case "signal":
                        if (keyvalue[1] == "true")
                            Destroy(rendabex_Signal);
                        break;
                    case "nosignal":
                        if (rendabex_Signal != null)
                            Destroy(rendabex_Signal);
                        break;

                    case "falloff":
                        if (keyvalue[1] == "false")
                        {
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[1]);
                        }
                        if (keyvalue[1] == "true")
                        {
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);
                        }
                        break;

                    // "collider" defers the distance to ColliderAufbauen. Otherwise the value must
                    // be an integer: "falloffsize:25" gives maxDistance 25, while "2.5" fails
                    // int.TryParse and is ignored.
                    case "falloffsize":
                        if(keyvalue[1] == ("collider"))
                        {
                            setCollider_OP_Fade = true;
                            
                        }
                        else
                        {
                            int maxDistance;
                            if (int.TryParse(keyvalue[1], out maxDistance))
                                sourceElement.maxDistance = maxDistance;
                        }
                        break;

                    case "invisible":
                        if (keyvalue[1] == "true")
                        {
                            Canvas.enabled = false;
                        }
                        break;

                    // Invariant culture makes "0.5" parse regardless of the device locale. A value
                    // that fails to parse comes out as 0, and "1.5" is clamped to 1. The result
                    // also becomes the fader's target volume.
                    case "volume":
                        float.TryParse(keyvalue[1], NumberStyles.Any, CultureInfo.InvariantCulture, out volume);
                        volume = Mathf.Clamp(volume, 0f, 1f);
                        sourceElement.volume = volume;
                        audioVolumeMax = volume;
                        break;

                    case "fadetimer":
                        // An unparsable value leaves fadetime at 0, so fades become instant.
                        float.TryParse(keyvalue[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fadetime);
                        FadeTimer = fadetime;
                        break;

                    // Values other than "single" and "loop" leave the loop setting unchanged.
                    case "playmode":
                        if (keyvalue[1] == "single")
                            sourceElement.loop = false;

                        if (keyvalue[1] == "loop")
                            sourceElement.loop = true;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// If the clip is not loaded yet, this waits only until the end of one frame and does not
        /// check again. It starts playback only if nothing is playing, and it does not update the
        /// control buttons.
        /// </summary>
        private IEnumerator StartPlay()
        {
            isPausedbyUser = false;

            if (!isLoaded())
            {
                yield return new WaitForEndOfFrame();
            }

            if (!sourceElement.isPlaying)
                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);

        }

        /// <summary>
        /// False when the source or its clip is missing, or while the clip is still unloaded,
        /// loading or failed.
        /// </summary>
        private bool isLoaded()
        {
            if (sourceElement == null || sourceElement.clip == null)
            {
                return false;
            }

            if (sourceElement.clip.loadState == AudioDataLoadState.Loaded)
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// A URL such as "music/track.mp3;Intro" requests "music/track.mp3" and later shows "Intro"
        /// as the title. The audio type comes from ".mp3" or ".wav" in the URL and is UNKNOWN
        /// otherwise. The coroutine polls every frame until the request is done or fails, and on
        /// failure it disposes the request and exits silently.
        /// </summary>
        private IEnumerator GetFile(string url, string orignalURL)
        {

            if (url.Contains(';'))
            {
                FileNameArray = url.Split(';');
                url = FileNameArray[0];
            }

            AudioType audiotype = AudioType.UNKNOWN;
            if(url.Contains(".mp3"))
            {
                audiotype = AudioType.MPEG;
            }
            else if(url.Contains(".wav"))
            {
                audiotype = AudioType.WAV;
            }
            

            UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, audiotype);
            www.SendWebRequest();

            while (!www.isDone && (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError))
            {
                yield return null;
            }

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                www.Dispose();
                yield break;
            }

            DownloadHandlerAudioClip dwHandler = (DownloadHandlerAudioClip)www.downloadHandler;
            dwHandler.streamAudio = true;
            sourceElement.clip = dwHandler.audioClip;

            if (FileNameArray != null && FileNameArray.Length > 1)
            {
                headerText.text = FileNameArray[FileNameArray.Length - 1];
            }
            else
            {
                // Without a title part, the header falls back to the "FileName" header of the
                // outgoing request. If that is empty or a single space, the last path segment is
                // used, so "music/track.mp3" shows "track.mp3".
                FileNameArray = url.Split('/');
                FileNameArray[0] = www.GetRequestHeader("FileName");
                if (FileNameArray[0] == "" || FileNameArray[0] == null || FileNameArray[0] == " ")
                {
                    headerText.text = FileNameArray[FileNameArray.Length - 1];
                }
                else
                {
                    headerText.text = FileNameArray[0];
                }
            }

            // A placeholder name, when one resolves from the original URL, overrides every other
            // title.
            if (RENDABEXPlaceholderHelper.TryGetPlaceholderName(orignalURL, out string name))
            {
                headerText.text = name;
            }

            
            // This also covers a player who entered the range before the download finished. The
            // loop waits frame by frame until the clip leaves the Unloaded and Loading states.
            if (playonEnter || (playonCollider && insideOfCollider))
            {
                while (sourceElement.clip.loadState == AudioDataLoadState.Unloaded || sourceElement.clip.loadState == AudioDataLoadState.Loading)
                {
                    yield return new WaitForEndOfFrame();
                }
                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
                foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
                {
                    actControlls.ShowPauseButton();
                }
            }

            // The full clip length is passed to every control whether or not playback started.
            foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
            {
                actControlls.SetFullLength(sourceElement.clip.length);
            }

            www.Dispose();
        }

        /// <summary>
        /// The prompt is created only when world-space colliders are enabled and the canvas is
        /// visible, so "invisible:true" suppresses it. Its button runs StartPlay. insideOfCollider
        /// is set last, after any autoplay on entry.
        /// </summary>
        private void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null && other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                if ((_interactionCanvas == null) && EnableColliderInWorldSpace && Canvas.enabled)
                {
                     _interactionCanvas = Instantiate(interactionCanvas);

                    _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        StartCoroutine(StartPlay());

                    });

                    _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                    _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
                }

                if (playonCollider && !sourceElement.isPlaying)
                {
                   audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
                    foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
                    {
                        actControlls.ShowPauseButton();
                    }
                }

                insideOfCollider = true;
            }
        }

        /// <summary>
        /// Here the reference is set to null explicitly after Destroy. With "autostop:collider" the
        /// audio fades out and the controls go back to showing the play button.
        /// </summary>
        private void OnRENDABEXTriggerExit(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null && other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                if (_interactionCanvas != null)
                {
                    Destroy(_interactionCanvas);
                    _interactionCanvas = null;
                }

                if(stopOnCollider)
                {
                    audioFader.StopPlayer(sourceElement, FadeTimer);
                    foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
                    {
                        actControlls.ShowPlayButton();
                    }
                }
                
                insideOfCollider = false;
            }
        }

        /// <summary>
        /// Toggles playback: it fades in from the current position when stopped or paused, and
        /// fades to a pause when playing. It updates every control's button to match.
        /// </summary>
        public void Play()
        {
            if (!sourceElement.isPlaying)
            {
                isPausedbyUser = false;

                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
                foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
                {
                    actControlls.ShowPauseButton();
                }
            }
            else
            {
                audioFader.PausePlayer(sourceElement, FadeTimer);
                foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
                {
                    actControlls.ShowPlayButton();
                }
            }
        }

        /// <summary>
        /// The fade-out starts only if audio is playing. The playhead and every time slider are
        /// reset to 0 immediately, whether or not audio was playing.
        /// </summary>
        public void Stop()
        {

            if (sourceElement.isPlaying)
            {

                isPausedbyUser = true;

                audioFader.StopPlayer(sourceElement, FadeTimer);
           }
            
            sourceElement.time = 0;
            foreach (RENDABEXAudioControlls actControlls in rendabexAudioControlls)
            {
                actControlls.ShowPlayButton();
                actControlls.UpdateTimeSlider(0);
            }
        }

        /// <summary>
        /// Does nothing, so this component offers no file download.
        /// </summary>
        public override void DownloadFile()
        {
            
        }

        /// <summary>
        /// With "falloffsize:collider" and a MeshCollider, maxDistance becomes the larger of the
        /// mesh's x and y bounds extents. Extents are half-sizes, so extents (4, 2.5, 1) give 4,
        /// which is half of the wider side.
        /// </summary>
        public override void ColliderAufbauen(BoxCollider _collider)
        {

            base.ColliderAufbauen(_collider);

            if (_collider.GetComponent<MeshCollider>())
            {
                if (setCollider_OP_Fade)
                {
                    var mesh = _collider.GetComponent<MeshCollider>().sharedMesh;
                    sourceElement.maxDistance = mesh.bounds.extents.x > mesh.bounds.extents.y ? mesh.bounds.extents.x : mesh.bounds.extents.y;
                }
            }
        }

        /// <summary>
        /// Content is reloaded only when CheckContentForPlaceHolders reports true.
        /// </summary>
        public override void UpdatePlaceHolders()
        {
            if (CheckContentForPlaceHolders())
            {
                UpdateContent(contents, OptionalParameters);
            }
        }
    }
}
