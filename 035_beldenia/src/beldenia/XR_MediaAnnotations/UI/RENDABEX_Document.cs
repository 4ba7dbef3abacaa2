/*
 * Shows a document annotation as an image in a scroll view and lets the local player open or
 * download the underlying file. SetContent loads the preview of the first content entry, applies
 * the optional "key:value" parameters, and hooks the trigger events of objRange. When the local
 * player enters the range, an overlay canvas is spawned whose button passes DownloadFile through
 * rendabexOpenDocument, and OnInteractionButton receives that action. If there are several
 * references, a button list dialog first lets the user choose one, which reloads that entry's
 * preview and download target before the action runs. loadFile saves the file to the temporary
 * cache behind a progress dialog and opens it unless the user aborted.
 */
using beldenia.XR_MediaAnnotations.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI {
    public class RENDABEX_Document : BaseComponent {
        // Params
        private bool TriggerOnColiderTrigger = true;

        // UI
        [SerializeField] private string imagePath;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RawImage imageComponent;
        [SerializeField] private GameObject interactionCanvas;
        [SerializeField] private RENDABEXOpenDocument rendabexOpenDocument;
        /// <summary>
        /// Instance of the overlay canvas. Null means none is shown, which lets trigger enter avoid
        /// spawning duplicates.
        /// </summary>
        GameObject _interactionCanvas;
        /// <summary>
        /// Added lazily by NormalizeSize the first time it runs, then reused.
        /// </summary>
        AspectRatioFitter aspectRatioFitter;

        Vector3 size = Vector3.zero;

        bool multiLanguage;

        /// <summary>
        /// Index of the content entry last passed to getImage.
        /// </summary>
        int contentIndex;
        /// <summary>
        /// URL fetched by DownloadFile; only Server content sets it.
        /// </summary>
        string downloadfile;

        /// <summary>
        /// Order matters: the image of entry 0 is requested first, and the parameters are parsed
        /// before the range triggers are hooked, so a "collider:false" parameter is already in
        /// effect when the first trigger arrives. objRange must carry a RENDABEXColliderTrigger.
        /// </summary>
        public override void SetContent (Content[] _contents, string[] _optionalParameters = null) {
            rendabexOpenDocument.onCanvasUpdate += OnInteractionButton;
            getImage(_contents);
            parseOptionalParameters(_optionalParameters);

            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;

            // Reference images are downloaded only when there is at least one multi-reference
            // entry.
            if (annotMultiReference.annotRefereces.Count>0)
            {
                StartCoroutine(DownloadImages());

            }
        }

        /// <summary>
        /// Reloads entry 0 and the reference images. It neither resubscribes events nor reparses
        /// parameters, so repeated calls don't stack handlers.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null) {
            getImage(_contents);
            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }


        }

        /// <summary>
        /// With a single reference the received action runs at once.
        /// </summary>
        private void OnInteractionButton(Action action)
        {
            if (!isMultiReference)
            {
                action();
                 return;
            }

            // Es gibt mehrere Referenzen also Klassischer OpenDoc über das Image
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
            RENDABEX.I4.UI.Dialogs.RENDABEXButtonListDialogBase.RENDABEXButtonListObject rendaBexButtonListObject;
            System.Collections.Generic.Dictionary<string, RENDABEX.I4.UI.Dialogs.RENDABEXButtonListDialogBase.RENDABEXButtonListObject> rendaBexButtonListObjects = new System.Collections.Generic.Dictionary<string, RENDABEX.I4.UI.Dialogs.RENDABEXButtonListDialogBase.RENDABEXButtonListObject>();
            for (int i = 0; i  < annotMultiReference.annotRefereces.Count; i ++)
            {
                rendaBexButtonListObject = new RENDABEX.I4.UI.Dialogs.RENDABEXButtonListDialogBase.RENDABEXButtonListObject();
                rendaBexButtonListObject.Label = annotMultiReference.annotRefereces[i].labelReference;

                rendaBexButtonListObject.Icon = annotMultiReference.annotRefereces[i].ImgTexture;


                // The loop variable is copied so each callback keeps its own index rather than the
                // value the shared loop variable has after the loop ends.
                int x = i;
                rendaBexButtonListObject.Callback += () => {
                    // Switching to the chosen entry first updates the preview and downloadfile, so
                    // the action that follows works on the selected reference.
                    getImage(contents, x);
                    action();
                };

                // Buttons are keyed by their index as a string: "0", "1" and so on.
                rendaBexButtonListObjects.Add(i.ToString(), rendaBexButtonListObject);
            }
            RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowButtonListDialog(Lean.Localization.LeanLocalization.GetTranslationText("INGAME/CHOOSE"),
                "",
                
                Lean.Localization.LeanLocalization.GetTranslationText("HELP/CLOSE"),
                () => {
                   RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                },
                null,
                rendaBexButtonListObjects);



        }

        /// <summary>
        /// Waits until the end of the current frame before releasing the cursor.
        /// </summary>
        private IEnumerator DeleteIfNotNeeded() {
            yield return new WaitForEndOfFrame();
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
        }


        /// <summary>
        /// Enabling also resets the scroll position.
        /// </summary>
        internal override void Toggle (bool _enable, float _animationTime) {
            base.Toggle();
            if (_enable) {
                resetScroll();
            }
        }

        /// <summary>
        /// For Server content, ItemReference may be "downloadUrl;previewUrl". For example,
        /// "a/doc.pdf;a/prev.png" sets downloadfile to "a/doc.pdf" and loads "a/prev.png" as the
        /// preview. An empty preview part loads no image, and a reference without ';' becomes the
        /// download target with no preview. Internal and Local entries load their image directly
        /// and leave downloadfile unchanged.
        /// </summary>
        private void getImage(Content[] _contents, int content = 0) {

            contentIndex = content;

            switch (_contents[content].Source) {
                case Source.Internal:
                    StartCoroutine(loadImage(_contents[content].ItemReference));
                    break;
                case Source.Local:
                    StartCoroutine(loadImage(_contents[content].ItemReference));
                    break;
                case Source.Server:

                    if (_contents[content].ItemReference.Contains(";")) {
                        string[] itemReferences = _contents[content].ItemReference.Split(';');
                        downloadfile = _contents[content].ItemReference.Split(';')[0];
                        if (itemReferences.Length < 2)
                        {
                            return;
                        }
                        string lowQualityImagePath = _contents[content].ItemReference.Split(';')[1];
                        if (lowQualityImagePath != "") {
                            StartCoroutine(loadImage(lowQualityImagePath));
                        }
                    } else {
                        downloadfile = _contents[content].ItemReference;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each entry must split into exactly two parts on ':', so a value that itself contains ':'
        /// is skipped. Keys are case-insensitive and values are lowercased. For example,
        /// "Collider:FALSE" sets TriggerOnColiderTrigger to false. Any value other than "true"
        /// counts as false, and unknown keys are ignored.
        /// </summary>
        private void parseOptionalParameters (string[] _parameters) {
            if (_parameters == null || _parameters.Length == 0)
                return;

            foreach (string param in _parameters) {
                string[] data = param.Split(':');
                if (data.Length == 2) {

                    if (data.Length > 1)
                        data[1] = data[1].ToLower();

                    switch (data[0].ToLower()) {
                        case "bodybackgroundcolor":
                            Color newColor;
                            if (ColorUtility.TryParseHtmlString(data[1], out newColor)) {
                            }
                            break;
                        case "alwaysfacekamera":
                            if (data[1] == "true") {
                                AlwaysFaceCamera = true;
                            } else
                                AlwaysFaceCamera = false;
                            break;
                        case "collider":
                            if (data[1] == "true") {

                                TriggerOnColiderTrigger = true;
                            } else
                                TriggerOnColiderTrigger = false;
                            break;

                        case "nosignal":
                            // "nosignal:true" removes the signal object, if there is one.
                            if (data[1] == "true" && rendabex_Signal != null)
                            {
                                Destroy(rendabex_Signal);
                            }
                            break;
                    }
                }
            }
        }
        public override void DownloadFile()
        {
            StartCoroutine(loadFile(downloadfile));
        }
        /// <summary>
        /// The file name is the last '/' segment of the URL: "h/x/b.pdf" is saved as
        /// temporaryCachePath + "/b.pdf".
        /// </summary>
        private IEnumerator loadFile(string f)
        {
            using (var webRequest = UnityWebRequest.Get(f))
            {
                string[] paths = f.Split('/');
                var nameDerFile = "/" + paths[paths.Length - 1];

                RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();

                // Both dialog callbacks only set abortingDownload; the running request is checked
                // against that flag after it ends.
                RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.ShowProgressDialog(Lean.Localization.LeanLocalization.GetToken("INGAME/DOWNLOADTITLE", "Download")
                ,  Lean.Localization.LeanLocalization.GetToken("INGAME/DOWNLOADMESSAGE", "Please wait...")
                ,  Lean.Localization.LeanLocalization.GetToken("INGAME/DOWNLOADBUTTON", "Abort"), ""
                , () => { abortingDownload = true; }
                , () => { abortingDownload = true; }
                , RENDABEX.I4.UI.Dialogs.RENDABEXDialogType.SCREENDIALOG);


                // The handler writes the response directly to the cache file instead of keeping it
                // in memory.
                webRequest.downloadHandler = new DownloadHandlerFile(Application.temporaryCachePath + nameDerFile);

                webRequest.SendWebRequest();
               
                // Waits for the downloadProgress coroutine to finish before checking the outcome.
                yield return StartCoroutine(downloadProgress(webRequest));

                yield return webRequest.isDone;
                // On a network or HTTP error both flags are reset and the coroutine ends without
                // opening anything.
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    //aborted
                    abortingDownload = false;
                    closedDownload = false;
                    yield break;
                }


                // 100% downloaded.
                RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.SetProgressDialog(1, null, null, null);
                RENDABEX.I4.UI.Dialogs.RENDABEXDialogManager.Instance.CloseProgressDialog();
                // Open File
                RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                closedDownload = false;
                // The file opens only if the user did not abort, and the flag is then cleared so
                // the next download starts clean.
                if (!abortingDownload)
                    RENDABEXTools.OpenContent(Application.temporaryCachePath + nameDerFile);
                abortingDownload = false;

            }

        }

        /// <summary>
        /// The 1024×1024 texture is only a container: LoadImageIntoTexture resizes it to the
        /// downloaded image. Compress and Apply then compress it and upload it to the GPU.
        /// SetNativeSize makes the RectTransform match the image's pixel size, which NormalizeSize
        /// then reads.
        /// </summary>
        private IEnumerator loadImage(string imagePath) {
            WWW www = new WWW(imagePath);
            yield return www;
            Texture2D texTmp =  new Texture2D(1024, 1024, TextureFormat.ARGB32, false);

            www.LoadImageIntoTexture(texTmp);
            texTmp.Compress(false);
            texTmp.Apply();


            RawImage image = imageComponent.GetComponent<RawImage>();
            image.texture = texTmp;
            image.SetNativeSize();

            NormalizeSize();
        }

        /// <summary>
        /// Fits the image to whichever canvas side is tighter. For example, with an 800×600 canvas
        /// and a 1600×900 image, 800/1600 = 0.5 is less than 600/900 ≈ 0.67, so the width becomes
        /// 800 and the fitter, with ratio ≈ 1.78, sets the height to 450. A 400×800 image takes the
        /// other branch: the height becomes 600 and the width 300.
        /// </summary>
        public void NormalizeSize() {
            size = imageComponent.GetComponent<RectTransform>().sizeDelta;
            float imageRatio = size.x / size.y;

            if (!aspectRatioFitter) {
                aspectRatioFitter = imageComponent.gameObject.AddComponent<AspectRatioFitter>();
            }

            if (CanvasRectTransform.sizeDelta.x / size.x < CanvasRectTransform.sizeDelta.y / size.y) {
                //switch size factor to x



                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                aspectRatioFitter.aspectRatio = imageRatio;
                size.x = CanvasRectTransform.sizeDelta.x;
                size.y = CanvasRectTransform.sizeDelta.x;
                imageComponent.GetComponent<RectTransform>().sizeDelta = size;

            } else {

                //switch scale to y
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                aspectRatioFitter.aspectRatio = imageRatio;
                size.y = CanvasRectTransform.sizeDelta.y;
                size.x = CanvasRectTransform.sizeDelta.y;
                imageComponent.GetComponent<RectTransform>().sizeDelta = size;
            }
        }

        /// <summary>
        /// Only the local player's collider spawns the overlay, only when none exists yet, and only
        /// when collider triggering is enabled. The overlay renders in screen space with sorting
        /// order 100 so it draws above screen canvases with a lower order.
        /// </summary>
        void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer && _interactionCanvas == null && TriggerOnColiderTrigger)
            {
                _interactionCanvas = Instantiate(interactionCanvas);
                _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
                // The listener goes on the first Button found among the overlay's children.
                _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(() => { rendabexOpenDocument.CanvasUpdate(DownloadFile); });
            }
        }

        void OnRENDABEXTriggerExit(Collider other)
        {
            // After Destroy takes effect, Unity's null comparison treats the field as null, so a
            // later enter can spawn a new overlay.
            if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer && _interactionCanvas != null)
            {
                Destroy(_interactionCanvas);
            }
        }

        private void resetScroll () {
            scrollRect.normalizedPosition = Vector2.zero;
        }

        /// <summary>
        /// The overlay is instantiated without a parent, so it is not destroyed with this object
        /// and has to be removed here.
        /// </summary>
        public override void OnDestroy()
        {
            if (_interactionCanvas != null)
            {
                Destroy(_interactionCanvas);
            }

            base.OnDestroy();

        }
    }
}
