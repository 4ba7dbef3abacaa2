/*
 * Plays an annotation's audio, using either a serialized clip or one downloaded from a URL, and
 * shows the clip's name in a header text. SetContent must run first. It stores the starting
 * volume, adds a fader when none exists, applies the optional parameters, starts loading the clip
 * and subscribes to the range object's trigger enter and exit events. Playback can start from the
 * autostart parameter, the end of a download, entering the range, the INTERACT button outside XR,
 * the spawned interaction button, or Play. Every start and stop goes through the fader with
 * FadeTimer and audioVolumeMax.
 */
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.XR;
using UnityEngine.UI;
using Rewired;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Header_Audio : BaseComponent
    {
        #region Serializable Fields

        /// <summary>
        /// Used only for Local and Test contents, as both the playing clip and the header name.
        /// </summary>
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private AudioSource sourceElement;
        [SerializeField] private TMP_Text headerText;
        /// <summary>
        /// Fade length passed to the fader. The fadetimer parameter replaces it, and a value that
        /// fails to parse gives 0.
        /// </summary>
        [SerializeField] private float FadeTimer = 1f;
        [SerializeField] private GameObject interactionCanvas;
        /// <summary>
        /// Index 0 is the default rolloff curve and is also used for falloff:true. Index 1 is used
        /// for falloff:false, so that parameter needs at least two entries.
        /// </summary>
        [SerializeField] private AnimationCurve[] animationcurves;

        #endregion

        #region private

        private GameObject _interactionCanvas;
        /// <summary>
        /// Becomes true only when the local player enters the range. It gates the INTERACT button
        /// and playback at the end of a download.
        /// </summary>
        private bool insideOfCollider;
        /// <summary>
        /// Set by autostart:start. While it is true, leaving the range has no effect at all.
        /// </summary>
        private bool playonEnter;
        /// <summary>
        /// Starts as true, so a local player entering the range starts playback whenever the source
        /// is idle.
        /// </summary>
        private bool playonCollider = true;
        private bool stopOnCollider;
        private Transform Cameratransform;
        private string[] FileNameArray;
        /// <summary>
        /// Set by falloffsize:collider. ColliderAufbauen then takes maxDistance from the mesh
        /// bounds instead of a number.
        /// </summary>
        private bool setCollider_OP_Fade = false;
        /// <summary>
        /// Rewired player 0, fetched only when XR is off, which is the only path on which Update
        /// reads it.
        /// </summary>
        private Player player;
        private RENDABEXAudioFader audioFader;
        /// <summary>
        /// Target volume for fade-ins. It starts as the source's inspector volume and is replaced
        /// by the volume parameter.
        /// </summary>
        private float audioVolumeMax;

        #endregion


        public override void SetContent(Content[] _contents, string[] _optionalParameters)
        {
            // Button input is read only in non-XR mode, so the player is not needed otherwise.
            if (!XRSettings.enabled)
            {
                player = ReInput.players.GetPlayer(0);
            }

            // Read before the parameters are parsed so that a volume parameter can overwrite it.
            audioVolumeMax = sourceElement.volume;
            // Reuses a fader left by an earlier call instead of adding a second component.
            if (!audioFader)
            {
                audioFader = gameObject.AddComponent<RENDABEXAudioFader>();
            }

            SetColliderState(false);
            contents = _contents;
            // Sets the default rolloff before parsing so that a falloff parameter can replace it.
            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);
            sourceElement.dopplerLevel = 0;
            // Parameters are applied before the clip loads, so autostart and playmode flags are
            // already set when GetFile finishes.
            parseOptionalParameters(_optionalParameters);
            getAudioClip(_contents);
            // The range trigger drives the interaction overlay and starting or stopping playback
            // by collider.
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;
            Cameratransform = Camera.main.transform;
            Canvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// Reloads only the clip. Parameters, volume and trigger subscriptions stay as SetContent
        /// left them.
        /// </summary>
        public override void UpdateContent(Content[] _contents,
            string[] _optionalParameters = null)
        {
            contents = _contents;
            getAudioClip(_contents);
        }

        protected override void Update()
        {
            if (XRSettings.enabled)
            {
                base.Update();
                return;
            }

            // Pressing INTERACT while inside the range starts playback through StartPlay, which
            // gives an unloaded clip one frame.
            if (insideOfCollider && player.GetButtonDown("INTERACT"))
            {
                StartCoroutine(StartPlay());
            }

            base.Update();
        }


        /// <summary>
        /// Each content overwrites the source's clip, so with several contents the last assignment
        /// to complete remains. Sources other than Local, Test and Server are ignored.
        /// </summary>
        private void getAudioClip(Content[] contents)
        {
            foreach (var _content in contents)
            {
                switch (_content.Source)
                {
                    case Source.Local:
                    case Source.Test:
                        headerText.text = audioClip.name;
                        sourceElement.clip = audioClip;
                        break;
                    case Source.Server:
                        StartCoroutine(GetFile(_content.ItemReference));
                        break;
                }
            }
        }

        /// <summary>
        /// Each parameter is key:value. Both parts are lowercased and unknown keys are ignored. For
        /// example, "Volume:2" becomes volume with value "2", which is clamped to 1.
        /// </summary>
        private void parseOptionalParameters(string[] optionalParameters)
        {
            if (optionalParameters == null || optionalParameters.Length == 0)
            {
                return;
            }

            foreach (string _parameter in optionalParameters)
            {
                var param = _parameter.Split(':');
                if (param.Length > 1)
                {
                    param[1] = param[1].ToLower();
                }

                switch (param[0].ToLower())
                {
                    case "alwaysfacekamera":
                        if (param[1] == "true")
                        {
                            AlwaysFaceCamera = true;
                        }
                        else
                        {
                            AlwaysFaceCamera = false;
                        }

                        break;

                    case "collider":
                        if (param[1] == "true")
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

                    case "autostart":
                        // start plays at once and also makes range exits ignored. collider sets
                        // the flag that is already true by default. off clears playonEnter.
                        if (param[1] == "start")
                        {
                            playonEnter = true;
                            // Runs before the clip is assigned; StartPlay treats a missing clip
                            // as not loaded and waits a frame for it.
                            StartCoroutine(StartPlay());
                        }
                        else if (param[1] == "collider")
                        {
                            playonCollider = true;
                        }
                        else if (param[1] == "off")
                        {
                            playonEnter = false;
                        }

                        break;

                    case "autostop":
                        if (param[1] == "collider")
                        {
                            stopOnCollider = true;
                        }

                        break;

                    // signal:true and nosignal both destroy the signal object. nosignal ignores
                    // its value.
                    case "signal":
                        if (param[1] == "true")
                        {
                            Destroy(rendabex_Signal);
                        }

                        break;
                    case "nosignal":
                        if (rendabex_Signal != null)
                        {
                            Destroy(rendabex_Signal);
                        }

                        break;
                    // Any value other than true or false keeps the curve currently in place.
                    case "falloff":
                        if (param[1] == "false")
                        {
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[1]);
                        }

                        if (param[1] == "true")
                        {
                            sourceElement.SetCustomCurve(AudioSourceCurveType.CustomRolloff, animationcurves[0]);
                        }

                        break;
                    // An integer such as "20" sets maxDistance to 20. A decimal such as "12.5"
                    // fails int.TryParse and is ignored.
                    case "falloffsize":
                        if (param[1] == "collider")
                        {
                            setCollider_OP_Fade = true;
                        }
                        else
                        {
                            if (int.TryParse(param[1], out var result))
                            {
                                sourceElement.maxDistance = result;
                            }
                        }

                        break;

                    case "invisible":
                        if (param[1] == "true")
                        {
                            Canvas.enabled = false;
                        }

                        break;
                    case "volume":
                        // An unparsable value leaves volume at 0, which mutes the source and sets
                        // the fade target to 0.
                        float.TryParse(param[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var volume);
                        volume = Mathf.Clamp(volume, 0, 1f);
                        sourceElement.volume = volume;
                        audioVolumeMax = volume;
                        break;
                    case "fadetimer":
                        float.TryParse(param[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var value);
                        FadeTimer = value;
                        break;
                    // Values other than single or loop leave the loop setting unchanged.
                    case "playmode":
                        if (param[1] == "single")
                        {
                            sourceElement.loop = false;
                        }

                        if (param[1] == "loop")
                        {
                            sourceElement.loop = true;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Waits at most one end of frame for loading and then continues whatever the load state.
        /// Starting only when idle means repeated presses never restart the clip.
        /// </summary>
        private IEnumerator StartPlay()
        {
            if (!isLoaded())
            {
                yield return new WaitForEndOfFrame();
            }

            if (!sourceElement.isPlaying)
            {
                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
            }
        }

        /// <summary>
        /// False when no clip is assigned or its load state is anything other than Loaded.
        /// </summary>
        private bool isLoaded()
        {
            if (sourceElement.clip != null && sourceElement.clip.loadState == AudioDataLoadState.Loaded)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Polls the request each frame until it completes or reports an error. On error the
        /// request is disposed and the current clip and header stay as they were.
        /// </summary>
        private IEnumerator GetFile(string url)
        {
            UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN);
            www.SendWebRequest();

            while (!www.isDone && !www.isNetworkError && !www.isHttpError)
            {
                yield return null;
            }

            if (www.isNetworkError || www.isHttpError)
            {
                www.Dispose();
                yield break;
            }

            var SoundStream = (DownloadHandlerAudioClip)www.downloadHandler;
            SoundStream.streamAudio = true;
            sourceElement.clip = SoundStream.audioClip;

            // With ';' the header is the text after the last ';', so "files/track;Intro" shows
            // "Intro".
            if (url.Contains(";"))
            {
                FileNameArray = url.Split(';');
                headerText.text = FileNameArray[^1];
            }
            else
            {
                // Slot 0 is replaced by the request's FileName header. When that is empty, null or
                // a single space, the last path segment is shown, so ".../audio/clip.mp3" shows
                // "clip.mp3".
                FileNameArray = url.Split('/');
                FileNameArray[0] = www.GetRequestHeader("FileName");
                if (FileNameArray[0] == "" || FileNameArray[0] == null || FileNameArray[0] == " ")
                {
                    headerText.text = FileNameArray[^1];
                }
                else
                {
                    headerText.text = FileNameArray[0];
                }
            }

            // Autoplays after download for autostart:start, or when the local player is already in
            // range. The wait ends on Loaded and also on Failed.
            if (playonEnter || (playonCollider && insideOfCollider))
            {
                while (sourceElement.clip.loadState == AudioDataLoadState.Unloaded ||
                       sourceElement.clip.loadState == AudioDataLoadState.Loading)
                {
                    yield return new WaitForEndOfFrame();
                }
                
                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
            }

            www.Dispose();
            yield break;
        }

        /// <summary>
        /// Only a collider whose RENDABEXPlayerController is the local player counts.
        /// </summary>
        private void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer)
            {
                // At most one overlay exists at a time. Its button runs StartPlay, and it is drawn
                // on top as a screen overlay.
                if (_interactionCanvas == null && EnableColliderInWorldSpace == true)
                {
                    _interactionCanvas = Instantiate(interactionCanvas);
                    _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(delegate { StartCoroutine(StartPlay()); });
                    _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                    _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
                }

                if (playonCollider && !sourceElement.isPlaying)
                {
                    audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
                }

                insideOfCollider = true;
            }
        }

        /// <summary>
        /// With autostart:start this returns at once, so insideOfCollider stays true and any
        /// overlay remains.
        /// </summary>
        private void OnRENDABEXTriggerExit(Collider other)
        {
            if (playonEnter)
            {
                return;
            }

            if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer)
            {
                if (_interactionCanvas != null)
                {
                    Destroy(_interactionCanvas);
                    _interactionCanvas = null;
                }

                if (stopOnCollider)
                {
                    audioFader.StopPlayer(sourceElement, FadeTimer);
                }

                insideOfCollider = false;
            }
        }

        /// <summary>
        /// Toggles playback: it fades in when idle and fades out when playing.
        /// </summary>
        public void Play()
        {
            if (!sourceElement.isPlaying)
            {
                audioFader.StartOrContinuePlayer(sourceElement, FadeTimer, audioVolumeMax);
            }
            else
            {
                audioFader.StopPlayer(sourceElement, FadeTimer);
            }
        }

        /// <summary>
        /// Intentionally empty. Clip loading is handled by getAudioClip and GetFile.
        /// </summary>
        public override void DownloadFile()
        {
            
        }

        /// <summary>
        /// After the base builds the collider, falloffsize:collider sets maxDistance to the larger
        /// of the mesh's half-extents on x and y. For example, extents (3, 5, 1) give 5.
        /// </summary>
        public override void ColliderAufbauen(BoxCollider _collider)
        {
            base.ColliderAufbauen(_collider);
            
            if (_collider.GetComponent<MeshCollider>())
            {
                if (setCollider_OP_Fade)
                {
                    var mesh = _collider.GetComponent<MeshCollider>().sharedMesh;
                    sourceElement.maxDistance = (mesh.bounds.extents.x > mesh.bounds.extents.y) ? mesh.bounds.extents.x : mesh.bounds.extents.y;
                }
            }
        }
    }
}
