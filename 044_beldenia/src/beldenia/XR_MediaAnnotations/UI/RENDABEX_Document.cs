/*
 * Shows a preview image for a document annotation and lets the local player download the file
 * behind it. SetContent stores the contents and optional parameters, subscribes to the
 * open-document and range-trigger events, and calls getImage. getImage loads the preview through
 * loadImage, which sizes it with NormalizeSize, and records the file path in downloadfile;
 * DownloadFile later passes that path to loadFile. When the local player enters the range, an
 * overlay canvas appears whose button goes through rendabexOpenDocument. OnInteractionButton
 * either runs the given action at once or first lets the user pick one of several references.
 */
using System.Collections;
using System.Collections.Generic;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using Lean.Localization;
using Mirror;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Document : BaseComponent
    {
        /// <summary>
        /// When false, entering the range creates no interaction canvas. It starts true and is set
        /// only by the "collider" optional parameter.
        /// </summary>
        private bool TriggerOnColiderTrigger = true;
        [SerializeField] private string imagePath;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RawImage imageComponent;
        [SerializeField] private GameObject interactionCanvas;
        [SerializeField] private RENDABEXOpenDocument rendabexOpenDocument;
        /// <summary>
        /// Holds the instantiated copy of the interactionCanvas prefab while the local player is in
        /// range. The prefab field itself is never changed.
        /// </summary>
        private GameObject _interactionCanvas;

        /// <summary>
        /// Created on the first successful image load in NormalizeSize and reused for later images.
        /// </summary>
        private AspectRatioFitter aspectRatioFitter;
        private bool multiLanguage;

        private Vector3 size = Vector3.zero;

        /// <summary>
        /// Index of the content item last passed to getImage.
        /// </summary>
        private int contentIndex;
        /// <summary>
        /// Path that DownloadFile fetches. For server content it is the part of ItemReference
        /// before the first ';'. It stays null until a server item has been read.
        /// </summary>
        private string downloadfile;

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;

            CheckContentForPlaceHolders();

            rendabexOpenDocument.onCanvasUpdate += OnInteractionButton;
            // getImage defaults to index 0, so the first content item is shown first.
            getImage(contents);

            parseOptionalParameters(OptionalParameters);
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;
            
            // Reference images are requested only when annotMultiReference actually holds
            // references.
            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }

            // In VR the parent's MeshCollider is switched off.
            if(RENDABEXPlatformHelper.IsVR)
                transform.parent.GetComponent<MeshCollider>().enabled = false;
        }

        /// <summary>
        /// Unlike SetContent, this adds no event subscriptions and does not reparse the optional
        /// parameters. It only reloads the image and the reference images.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            
            
            getImage(contents);

            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }
        }

        /// <summary>
        /// Without multiple references the action runs at once. Otherwise the cursor is released
        /// and a dialog offers one button per reference, keyed "0", "1", and so on. Picking button
        /// i first calls getImage with index i, which can change downloadfile, and only then runs
        /// the action. If that action is DownloadFile, the chosen reference's file is fetched.
        /// </summary>
        private void OnInteractionButton(System.Action action)
        {
            if (!isMultiReference)
            {
                action();
                return;
            }
            
            RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();

            var _RENDABEXButtonListObject = new Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject>();
            
            for (var i = 0; i < annotMultiReference.annotRefereces.Count; i++)
            {
                var _labelReference = new RENDABEXButtonListDialogBase.RENDABEXButtonListObject();
                _labelReference.Label = annotMultiReference.annotRefereces[i].labelReference;
                _labelReference.Icon = annotMultiReference.annotRefereces[i].ImgTexture;
                // The loop variable is copied because a C# for-loop shares one i across
                // iterations. Without the copy, every callback would see the final value,
                // annotRefereces.Count.
                var index = i;
                _labelReference.Callback = () =>
                {
                    getImage(contents, index);
                    action();
                };

                _RENDABEXButtonListObject.Add(i.ToString(), _labelReference);

            }

            // The close callback calls fixCursor to undo the releaseCursor done above.
            RENDABEXDialogManager.Instance?.ShowButtonListDialog(
                LeanLocalization.GetTranslationText("INGAME/CHOOSE"),
                "",
                LeanLocalization.GetTranslationText("HELP/CLOSE"), () => { RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor(); },
                null,
                _RENDABEXButtonListObject);
        }

        /// <summary>
        /// Waits until the end of the current frame before releasing the cursor.
        /// </summary>
        private IEnumerator DeleteIfNotNeeded()
        {
            yield return new WaitForEndOfFrame();
            RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);

            // Each time the panel is enabled, the scroll view returns to its start position.
            if (_enable)
            {
                resetScroll();
            }
        }


        /// <summary>
        /// Internal and Local items use ItemReference directly as the image URL and leave
        /// downloadfile unchanged. Server items are read as "file;preview". For
        /// "docs/a.pdf;docs/a.png", downloadfile becomes "docs/a.pdf" and the preview loads from
        /// "docs/a.png". For "docs/a.pdf;" nothing loads, and a reference without ';' only sets
        /// downloadfile.
        /// </summary>
        private void getImage(Content[] _contents,int content = 0)
        {
            contentIndex = content;
            // Source values other than the three handled here do nothing.
            switch (_contents[content].Source)
            {
                case Source.Internal:
                    StartCoroutine(loadImage(_contents[content].ItemReference));
                    break;
                case Source.Local:
                    StartCoroutine(loadImage(_contents[content].ItemReference));
                    break;
                case Source.Server:
                    if (_contents[content].ItemReference.Contains(";"))
                    {
                        var split = _contents[content].ItemReference.Split(';');
                        downloadfile = _contents[content].ItemReference.Split(';')[0];
                        if (split.Length < 2)
                            return;

                        var preview = _contents[content].ItemReference.Split(';')[1];
                        if (preview != "")
                        {
                            StartCoroutine(loadImage(preview));
                        }
                    }
                    else
                        downloadfile = _contents[content].ItemReference;

                    break;
            }
        }

        /// <summary>
        /// Each entry must be "key:value". Entries that split on ':' into anything other than
        /// exactly two parts are skipped, so "a:b:c" or a value holding a colon is ignored. Keys
        /// and values are lowercased, so "Collider:TRUE" counts as true.
        /// </summary>
        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0) return;
            
            
            foreach (var optionalparameter in _parameters)
            {
                var keyvalue = optionalparameter.Split(':');

                if (keyvalue.Length != 2)
                {
                    continue;
                }
                else
                {
                    if (keyvalue.Length > 1)
                        keyvalue[1] = keyvalue[1].ToLower();
                }

                switch (keyvalue[0].ToLower())
                {
                    case "bodybackgroundcolor":

                        Color result;
                        if (!ColorUtility.TryParseHtmlString(keyvalue[1], out result)) continue;
                        break;

                    // Any value other than "true" turns face-camera off.
                    case "alwaysfacecamera":
                    case "alwaysfacekamera":
                        if (keyvalue[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;

                    case "collider":
                        if (keyvalue[1] == "true")
                        {
                            TriggerOnColiderTrigger = true;
                            break;
                        }

                        TriggerOnColiderTrigger = false;
                        break;

                    // The signal object is destroyed only for "true", and only if it still exists.
                    case "nosignal":
                        if (keyvalue[1] == "true")
                            if (rendabex_Signal != null)
                                Destroy(rendabex_Signal);

                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Downloads whatever downloadfile holds at the moment of the call, which is the item
        /// chosen most recently through getImage.
        /// </summary>
        public override void DownloadFile()
        {
            StartCoroutine(loadFile(downloadfile));
        }


        /// <summary>
        /// The file is saved under the temporary cache path with the last URL segment as its name.
        /// For example, "files/report.pdf" becomes temporaryCachePath + "/report.pdf". Either
        /// progress-dialog callback sets abortingDownload, which stops the file from opening
        /// afterwards.
        /// </summary>
        private IEnumerator loadFile(string imagePath)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(imagePath))
            {
                var splitpath = imagePath.Split('/');
                string nameDerFile = "/" + splitpath[splitpath.Length - 1];

                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();

                RENDABEXDialogManager.Instance?.ShowProgressDialog(
                    LeanLocalization.GetToken("INGAME/DOWNLOADTITLE", "Download"),
                    LeanLocalization.GetToken("INGAME/DOWNLOADMESSAGE", "Please wait..."),
                    LeanLocalization.GetToken("INGAME/DOWNLOADBUTTON", "Abort"),
                    "",
                    delegate
                    {
                        abortingDownload = true;
                    },
                    delegate
                    {
                        abortingDownload = true;
                    }
                );

                webRequest.downloadHandler = new DownloadHandlerFile(Application.temporaryCachePath + nameDerFile);
                try
                {
                    webRequest.SendWebRequest();
                }
                catch (System.Exception err)
                {
                    Debug.LogError("Error at download file : " + err.Message);
                    abortingDownload = true;
                }


                // Waits until the downloadProgress coroutine finishes before checking the result.
                yield return StartCoroutine(downloadProgress(webRequest));

                yield return webRequest.isDone;

                // On a connection or protocol error, both flags are reset, the dialog is closed
                // and the cursor restored, and no file is opened.
                if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    abortingDownload = false;
                    closedDownload = false;
                    RENDABEXDialogManager.Instance?.CloseProgressDialog();
                    RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();
                    yield break;
                }

                RENDABEXDialogManager.Instance?.SetProgressDialog(1.0f);
                RENDABEXDialogManager.Instance?.CloseProgressDialog();
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();

                closedDownload = false;
                if (!abortingDownload)
                {
                    RENDABEXContentTools.OpenContent(Application.temporaryCachePath + nameDerFile);
                }
                // The abort flag is cleared so that the next download starts fresh.
                abortingDownload = false;
            }
        }


        /// <summary>
        /// On failure the error is only logged and the previous texture stays. On success
        /// SetNativeSize sets the rect to the texture's pixel size, and NormalizeSize then reads
        /// that size.
        /// </summary>
        private IEnumerator loadImage(string imagePath)
        {
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(imagePath))
            {
                yield return uwr.SendWebRequest();

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    RawImage componentImage = imageComponent.GetComponent<RawImage>();
                    componentImage.texture = DownloadHandlerTexture.GetContent(uwr);

                    componentImage.SetNativeSize();

                    NormalizeSize();
                }
            }
        }

        /// <summary>
        /// The per-axis scale from image to canvas decides which side constrains. For a 800x600
        /// canvas and a 1600x900 image, 800/1600=0.5 is less than 600/900≈0.67, so width controls
        /// height. Both rect sides are set to 800, and the fitter, with ratio 1.78, recomputes the
        /// height as 450.
        /// </summary>
        public void NormalizeSize()
        {
            size = imageComponent.GetComponent<RectTransform>().sizeDelta;

            // Width-to-height ratio of the image at native size, taken before the rect is changed.
            float imageRatio = size.x / size.y;

            if (!aspectRatioFitter)
            {
                aspectRatioFitter = imageComponent.gameObject.AddComponent<AspectRatioFitter>();
            }


            // set the constraints on sizeDelta if required
            if (CanvasRectTransform.sizeDelta.x / size.x < CanvasRectTransform.sizeDelta.y / size.y)
            {
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                aspectRatioFitter.aspectRatio = imageRatio;

                size.x = CanvasRectTransform.sizeDelta.x;
                size.y = CanvasRectTransform.sizeDelta.x;

                imageComponent.GetComponent<RectTransform>().sizeDelta = size;
            }
            else
            {
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                aspectRatioFitter.aspectRatio = imageRatio;

                size.y = CanvasRectTransform.sizeDelta.y;
                size.x = CanvasRectTransform.sizeDelta.y;

                imageComponent.GetComponent<RectTransform>().sizeDelta = size;
            }
        }

        /// <summary>
        /// Only the local player's own IPlayer reacts here, so remote players never create canvases
        /// on this client. Sorting order 100 draws the overlay above canvases that have a lower
        /// order.
        /// </summary>
        private void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null && other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                if ((_interactionCanvas == null) && TriggerOnColiderTrigger)
                {
                    _interactionCanvas = Instantiate(interactionCanvas);
                    _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                    _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;

                    _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        // The button does not download directly; it hands DownloadFile to
                        // rendabexOpenDocument.CanvasUpdate.
                        rendabexOpenDocument.CanvasUpdate(DownloadFile);
                    });
                }
            }
        }
        
        /// <summary>
        /// _interactionCanvas is not set to null here. Unity's overloaded == makes a destroyed
        /// object compare equal to null, so the next entry still creates a new canvas.
        /// </summary>
        private void OnRENDABEXTriggerExit(Collider other)
        {
            if (other.GetComponent<IPlayer>() != null && other.GetComponent<IPlayer>().PlayerIsLocalPlayer)
            {
                if (_interactionCanvas != null)
                {
                    Destroy(_interactionCanvas);
                }
            }
        }

        private void resetScroll()
        {
            scrollRect.normalizedPosition = Vector2.zero;
        }

        /// <summary>
        /// The interaction canvas was instantiated without a parent, so it would outlive this
        /// component unless it is destroyed here.
        /// </summary>
        public override void OnDestroy()
        {
            if (_interactionCanvas != null)
            {
                Destroy(_interactionCanvas);
            }

            base.OnDestroy();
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
