/*
 * Displays one image, or a sequence of images from a ';'-separated reference, in a RawImage that
 * is sized to fit the canvas. SetContentCoroutine waits for the client to start, parses the
 * parameters, optionally binds to a shared annotation object and calls getImage, which starts
 * loadImage downloads for its paths. Each finished download raises downloadedImages, and
 * CheckDownloadsComplete closes the progress dialog when the batch is done. In presenter mode
 * (changeImageByLocal false), annotationObj's contentID and information choose the reference and
 * the image, and the presenter's selections are sent to it; in local mode selections change the
 * view directly. contentIndex, alreadyInitiated and selfinitiated carry state from one load to the
 * next.
 */
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.Utility;
using Lean.Localization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Image : BaseComponent
    {
        [SerializeField] private string imagePath;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RawImage imageComponent;
        [SerializeField] private GameObject interactionCanvas;
        private GameObject _interactionCanvas;
        /// <summary>
        /// Defaults to true, so the interaction overlay appears when the local player enters unless
        /// a collider:false parameter turns it off.
        /// </summary>
        private bool TriggerOnColiderTrigger = true;

        /// <summary>
        /// Added to imageComponent by the first NormalizeSizeCR and reused afterwards.
        /// </summary>
        private AspectRatioFitter aspectRatioFitter;

        private Vector3 size = Vector3.zero;
        /// <summary>
        /// Shown only for multi-image content, and only when the view is local or this client is
        /// presenter. getImage, parseOptionalParameters and UserRightsUpdated each recompute this.
        /// </summary>
        [SerializeField] private GameObject mutliImagebuttons;



        /// <summary>
        /// Index in contents of the reference that is loaded. -1 means none, so the first getImage
        /// always loads; UpdatePlaceHolders sets it back to -1 to force a reload.
        /// </summary>
        int contentIndex = -1;

        /// <summary>
        /// Index in loadedImages of the texture on display, kept in range by ChangeImage.
        /// </summary>
        int imagePointer = 0;
        string[] images = new string[0];
        /// <summary>
        /// One slot per path, filled as each download finishes. A slot stays null while its
        /// download is pending or after it fails.
        /// </summary>
        Texture[] loadedImages;
        Texture tmpImage;

        /// <summary>
        /// True unless a presenter:true parameter is given. When false, the reference and the image
        /// shown follow annotationObj's contentID and information.
        /// </summary>
        private bool changeImageByLocal = true;
        private bool multiImage;
        /// <summary>
        /// Counts finished downloads, failed ones included, for CheckDownloadsComplete. getImage
        /// resets it only once alreadyInitiated is set.
        /// </summary>
        private int downloadedImages = 0;
        protected override void OnDisable()
        {
            base.OnDisable();
            RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.UserRightsUpdated -= UserRightsUpdated;
        }

        /// <summary>
        /// Rights changes are followed only while this component is enabled. OnDisable removes the
        /// same handler, so the singleton keeps no subscription after that.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.UserRightsUpdated += UserRightsUpdated;
        }

        /// <summary>
        /// The rest of the setup runs in SetContentCoroutine, because it has to wait for the client
        /// to start.
        /// </summary>
        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            CheckContentForPlaceHolders();
            StartCoroutine(SetContentCoroutine(contents, OptionalParameters));
        }

        /// <summary>
        /// When bound to an annotation object, its contentID (truncated to int) chooses the
        /// reference. getImage does nothing if that index is already loaded.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            if (annotationObj == null)
            {
                getImage(contents);
            }
            else
            {
                getImage(contents, (int)annotationObj.contentID);
            }
            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }
        }
        /// <summary>
        /// False until the first batch of downloads completes. Until then loads run without the
        /// progress dialog; afterwards getImage opens the dialog and loadImage reports progress to
        /// it.
        /// </summary>
        bool alreadyInitiated = false;
        public IEnumerator SetContentCoroutine(Content[] _contents, string[] _optionalParameters = null)
        {

            // Polls once per frame until the user-rights manager reports that the client has
            // started.
            while (!RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.isClientStarted)
            {
                yield return null;
            }
            rendabexWorldToScreenCanvas.onCanvasUpdate += OnInteractionButton;
            // Parsed before the mode check below, because a presenter parameter decides
            // changeImageByLocal.
            parseOptionalParameters(_optionalParameters);
            if (!changeImageByLocal)
            {
                GameObject tmp = null;
                // In presenter mode, waits frame by frame for an object tagged AnnotationsObj
                // whose name is "-" plus the parent's name, e.g. parent "Poster1" matches
                // "-Poster1". If several match, the last one found is used; while none exists the
                // loop keeps waiting.
                do
                {
                    yield return null;
                    GameObject[] tmpObjs = GameObject.FindGameObjectsWithTag("AnnotationsObj");
                    foreach (GameObject obj in tmpObjs)
                    {
                        if (obj.name == "-" + transform.parent.name)
                        {
                            tmp = obj;
                        }
                    }

                } while (tmp == null);
                annotationObj = tmp.GetComponent<RENDABEXAnnotationObj>();
                // These subscriptions pass changes of the shared reference and image index on to
                // getImage and ChangeImage.
                annotationObj.UpdatedContentID += UpdatedContentID;
                annotationObj.UpdatedInformation += UpdatedInformation;
            }
            if (annotationObj == null)
            {
                getImage(_contents);
            }
            else
            {
                getImage(_contents, (int)annotationObj.contentID);
            }

            // objRange must carry a RENDABEXColliderTrigger, whose events create and remove the
            // interaction overlay.
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
            objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;
            Canvas.worldCamera = Camera.main;
            if (annotMultiReference.annotRefereces.Count > 0)
            {
                StartCoroutine(DownloadImages());
            }
            // In presenter mode, the image that annotationObj.information selects is shown once
            // its slot is filled. loadImage may already have displayed it.
            if (!changeImageByLocal)
            {
                while (loadedImages[(int)annotationObj.information] == null)
                {
                    yield return null;
                }
                ChangeImage((int)annotationObj.information);
            }
            if (RENDABEXPlatformHelper.IsVR)
            {
                transform.parent.GetComponent<MeshCollider>().enabled = false;
            }

        }

        private void UpdatedInformation(float obj)
        {
            ChangeImage((int)obj);
        }

        private void UpdatedContentID(float obj)
        {
            getImage(contents, (int)obj);
        }

        /// <summary>
        /// The condition reduces to Presenter || changeImageByLocal. A local view or the presenter
        /// gets a dialog listing every reference; other clients get action only when
        /// GetColliderState reports true.
        /// </summary>
        private void OnInteractionButton(System.Action action)
        {
            if ((RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter && !changeImageByLocal) || changeImageByLocal)
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();

                Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject> RENDABEXButtonList = new Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject>();
                for (int i = 0; i < annotMultiReference.annotRefereces.Count; i++)
                {
                    RENDABEXButtonListDialogBase.RENDABEXButtonListObject newObj = new RENDABEXButtonListDialogBase.RENDABEXButtonListObject();
                    newObj.Label = annotMultiReference.annotRefereces[i].labelReference;
                    newObj.Icon = annotMultiReference.annotRefereces[i].ImgTexture;
                    // Copying i gives each callback its own index. The for-loop variable is shared
                    // by all iterations, so capturing it directly would give every button the
                    // final value.
                    int tmp = i;
                    newObj.Callback = new UnityEngine.Events.UnityAction(() =>
                    {
                        action.Invoke();
                        StartCoroutine(DeleteIfNotNeeded());
                        NormalizeSize();
                        // Presenter mode sends the choice through annotationObj. Local mode loads
                        // the choice here and resets to the first image, whose texture loadImage
                        // assigns when it arrives.
                        if (!changeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
                        {
                            annotationObj.UpdateContentID(tmp);
                        }
                        else if (changeImageByLocal)
                        {
                            getImage(contents, tmp);
                            ChangeImage(0);
                        }
                    }
                    );
                    RENDABEXButtonList.Add(i.ToString(), newObj);
                }
                // Marks the next download as started from this dialog, so CheckDownloadsComplete
                // leaves the cursor released; the dialog's close callback fixes the cursor
                // instead.
                selfinitiated = true;
                RENDABEXDialogManager.Instance.ShowButtonListDialog(LeanLocalization.GetTranslationText("INGAME/CHOOSE"), "", LeanLocalization.GetTranslationText("HELP/CLOSE"), new UnityEngine.Events.UnityAction(() =>
                {
                    RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();
                }), null, RENDABEXButtonList);
            }
            else
            {
                if (GetColliderState())
                {
                    action.Invoke();
                }
            }
        }
        /// <summary>
        /// Releases the cursor again at the end of the frame, after the rest of that frame's work
        /// has run.
        /// </summary>
        IEnumerator DeleteIfNotNeeded()
        {
            yield return new WaitForEndOfFrame();
            RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();

        }

        /// <summary>
        /// Enabling resets the scroll view to its bottom-left, the normalized position (0, 0).
        /// </summary>
        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);
            if (_enable)
            {
                resetScroll();
            }
        }

        /// <summary>
        /// Loads reference number content. A call with the index already loaded returns at once, so
        /// repeated contentID notifications do not restart downloads.
        /// </summary>
        private void getImage(Content[] _contents, int content = 0)
        {
            if (contentIndex == content)
            {
                return;
            }
            contentIndex = content;
            // After the first load a progress dialog opens. Its close button sets closedDownload,
            // which stops progress updates; its abort button sets abortingDownload, which
            // downloadProgress checks when it begins.
            if (alreadyInitiated)
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.releaseCursor();
                RENDABEXDialogManager.Instance?.ShowProgressDialog(LeanLocalization.GetToken("INGAME/DOWNLOADTITLE", "Download"),
                    LeanLocalization.GetToken("INGAME/DOWNLOADMESSAGE", "Please wait..."), LeanLocalization.GetToken("INGAME/DOWNLOADBUTTON", "Abort"), "", new UnityEngine.Events.UnityAction(() =>
                    {
                        closedDownload = true;
                        RENDABEXDialogManager.Instance?.CloseProgressDialog();
                        RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();
                    }), new UnityEngine.Events.UnityAction(() =>
                    {
                        abortingDownload = true;
                    }));
                downloadedImages = 0;
            }
            // For example, "a.png;b.png;c.png" gives three paths, a three-slot loadedImages and
            // three loads tagged 0 to 2. Internal, Local and Server sources load alike; any other
            // source starts no download.
            if (_contents[content].ItemReference.Contains(";"))
            {

                images = _contents[content].ItemReference.Split(';');
                loadedImages = new Texture[images.Length];
                multiImage = true;

                for (int i = 0; i < images.Length; i++)
                {
                    switch (_contents[content].Source)
                    {
                        case Source.Internal:
                            StartCoroutine(loadImage(images[i], i));
                            break;
                        case Source.Local:
                            StartCoroutine(loadImage(images[i], i));
                            break;
                        case Source.Server:
                            StartCoroutine(loadImage(images[i], i));
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Single-image content empties the images array, which the completion check in
                // loadImage compares against.
                images = new string[0];
                loadedImages = new Texture[1];
                multiImage = false;
                switch (_contents[content].Source)
                {
                    case Source.Internal:
                        // Index -1 marks the single-image case, and loadImage then writes slot 0.
                        StartCoroutine(loadImage(_contents[content].ItemReference, -1));
                        break;
                    case Source.Local:
                        StartCoroutine(loadImage(_contents[content].ItemReference, -1));
                        break;
                    case Source.Server:
                        StartCoroutine(loadImage(_contents[content].ItemReference, -1));
                        break;
                    default:
                        break;
                }
            }
            if ((changeImageByLocal || RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter) && multiImage)
            {
                mutliImagebuttons.SetActive(true);
            }
            else
            {
                mutliImagebuttons.SetActive(false);
            }

        }

        /// <summary>
        /// Only entries that split into exactly two parts are used, so "a:b:c" or a bare key is
        /// skipped and parsing goes on. Keys and values are compared in lower case, e.g.
        /// "Presenter:True" turns on presenter mode.
        /// </summary>
        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
            {
                return;
            }
            foreach (string parameter in _parameters)
            {
                string[] parameterParts = parameter.Split(':', System.StringSplitOptions.None);
                if (parameterParts.Length == 2)
                {
                    if (parameterParts.Length > 1)
                    {
                        parameterParts[1] = parameterParts[1].ToLower();
                    }
                    switch (parameterParts[0].ToLower())
                    {
                        case "bodybackgroundcolor":
                            Color newColor;
                            ColorUtility.TryParseHtmlString(parameterParts[1], out newColor);
                            break;
                        case "alwaysfacekamera":
                        case "alwaysfacecamera":
                            {
                                if (parameterParts[1] == "true")
                                {
                                    AlwaysFaceCamera = true;
                                }
                                else
                                {
                                    AlwaysFaceCamera = false;
                                }
                                break;
                            }
                        case "collider":
                            {
                                // collider also switches the collider of
                                // rendabexWorldToScreenCanvas on or off.
                                if (parameterParts[1] == "true")
                                {
                                    TriggerOnColiderTrigger = true;
                                    rendabexWorldToScreenCanvas.SetEnableCollider(true);
                                }
                                else
                                {
                                    TriggerOnColiderTrigger = false;
                                    rendabexWorldToScreenCanvas.SetEnableCollider(false);
                                }
                                break;
                            }
                        case "presenter":
                            {
                                if (parameterParts[1] == "true")
                                {
                                    changeImageByLocal = false;
                                }
                                else
                                {
                                    changeImageByLocal = true;
                                }
                                break;
                            }
                        case "nosignal":
                            {
                                if (parameterParts[1] == "true" && rendabex_Signal != null)
                                {
                                    Destroy(rendabex_Signal);
                                }
                                break;
                            }
                    }
                    // Button visibility is recomputed after every accepted parameter, because a
                    // presenter entry can change changeImageByLocal.
                    if ((changeImageByLocal || RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter) && multiImage)
                    {
                        mutliImagebuttons.SetActive(true);
                    }
                    else
                    {
                        mutliImagebuttons.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one texture and registers this object as loading media with
        /// XR_AnnotationManager until the download ends. index is the slot for multi-image content
        /// and -1 for a single image.
        /// </summary>
        private IEnumerator loadImage(string imagePath, int index)
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(imagePath);

            var operation = www.SendWebRequest();
            RENDABEXSingleton<XR_AnnotationManager>.Instance?.AddLoadingAnnotationMedia(this.gameObject);
            // After the first load, progress is reported until the request completes or is
            // aborted.
            if (alreadyInitiated)
            {
                yield return StartCoroutine(downloadProgress(operation));
            }

            while (!operation.isDone && www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                yield return null;
            }
            // Counted before the error check, so a failed download still lets
            // CheckDownloadsComplete finish the batch.
            downloadedImages++;
            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                RENDABEXSingleton<XR_AnnotationManager>.Instance?.RemoveLoadingAnnotationMedia(this.gameObject);
                CheckDownloadsComplete();
                www.Dispose();
                yield break;
            }
            RENDABEXSingleton<XR_AnnotationManager>.Instance?.RemoveLoadingAnnotationMedia(this.gameObject);
            RawImage img = imageComponent.GetComponent<RawImage>();
            // tmpImage is shared by concurrent loads, but each load writes and reads it with no
            // yield in between, so each one uses its own texture.
            tmpImage = DownloadHandlerTexture.GetContent(www);
            if (multiImage)
            {
                // In local mode slot 0 is shown as soon as it arrives; in presenter mode the slot
                // matching annotationObj.information is shown. Other slots are only stored.
                if (changeImageByLocal)
                {
                    if (index == 0)
                    {
                        img.texture = tmpImage;

                    }
                }
                else
                {
                    if (index == annotationObj.information)
                    {
                        img.texture = tmpImage;

                    }
                }
                loadedImages[index] = tmpImage;
            }
            else
            {
                img.texture = tmpImage;
                loadedImages[0] = tmpImage;
            }
            imageComponent.SetNativeSize();
            NormalizeSize();
            CheckDownloadsComplete();
            www.Dispose();
        }

        private void CheckDownloadsComplete()
        {
            // Completion is count-based. For single-image content, images is empty.
            if (downloadedImages == images.Length || images.Length == 0)
            {
                // Once a later batch completes, e.g. when the third of three paths finishes, the
                // dialog jumps to full progress and closes. The cursor is fixed unless a dialog
                // selection set selfinitiated, which is then cleared. The very first completion
                // only sets alreadyInitiated.
                if (alreadyInitiated)
                {
                    RENDABEXDialogManager.Instance?.SetProgressDialog(1);
                    RENDABEXDialogManager.Instance?.CloseProgressDialog();
                    if (!selfinitiated)
                    {
                        RENDABEXSingleton<RENDABEXCursorManager>.Instance?.fixCursor();
                    }
                    selfinitiated = false;
                }
                else
                {
                    alreadyInitiated = true;
                }
            }
        }
        /// <summary>
        /// If an abort was requested, an unfinished request is aborted at once. Otherwise the
        /// dialog shows the request's download progress (0 to 1) every frame until the request is
        /// done, unless the dialog was closed.
        /// </summary>
        public IEnumerator downloadProgress(UnityWebRequestAsyncOperation req)
        {
            if (abortingDownload)
            {
                if (!req.isDone)
                {
                    req.webRequest.Abort();
                }
                yield break;

            }
            do
            {
                if (!closedDownload)
                {
                    RENDABEXDialogManager.Instance?.SetProgressDialog(req.webRequest.downloadProgress);
                }
                yield return new WaitForEndOfFrame();
            } while (!req.isDone);
            yield return req.isDone;

        }
        public void NormalizeSize()
        {
            StartCoroutine(NormalizeSizeCR(0f));
        }
        /// <summary>
        /// Restoring the native size first makes the fit start from the texture's own size, not the
        /// previous fit. The tighter canvas axis wins: a canvas of 800x600 and an image of 1600x900
        /// give 0.5 against 0.67, so width rules, width becomes 800 and the fitter sets height to
        /// 800 / 1.78 = 450.
        /// </summary>
        IEnumerator NormalizeSizeCR(float time)
        {
            yield return new WaitForSeconds(time);
            if (aspectRatioFitter)
            {
                aspectRatioFitter.enabled = false;
                imageComponent.SetNativeSize();
            }
            size = imageComponent.GetComponent<RectTransform>().sizeDelta;
            float aspectratio = size.x / size.y;
            if (!aspectRatioFitter)
            {
                aspectRatioFitter = imageComponent.gameObject.AddComponent<AspectRatioFitter>();
            }
            if ((CanvasRectTransform.sizeDelta.x / size.x) < (CanvasRectTransform.sizeDelta.y / size.y))
            {
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                aspectRatioFitter.aspectRatio = aspectratio;
                // Both axes get the canvas width here. The re-enabled fitter then replaces the
                // other axis using aspectRatio.
                size.x = CanvasRectTransform.sizeDelta.x;
                size.y = CanvasRectTransform.sizeDelta.x;
                imageComponent.GetComponent<RectTransform>().sizeDelta = size;

            }
            else
            {
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                aspectRatioFitter.aspectRatio = aspectratio;
                size.y = CanvasRectTransform.sizeDelta.y;
                size.x = CanvasRectTransform.sizeDelta.y;
                imageComponent.GetComponent<RectTransform>().sizeDelta = size;

            }
            aspectRatioFitter.enabled = true;

        }
        /// <summary>
        /// Set when a selection comes from the reference dialog, and read and cleared by
        /// CheckDownloadsComplete.
        /// </summary>
        public bool selfinitiated;


        /// <summary>
        /// Only the local player counts. A single overlay copy of interactionCanvas is created at
        /// sorting order 120, and its button calls CanvasSpace on objRange's
        /// RENDABEXWorldToScreenCanvas.
        /// </summary>
        private void OnRENDABEXTriggerEnter(Collider other)
        {
            if (other.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>() != null && other.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerIsLocalPlayer)
            {

                if (_interactionCanvas == null && TriggerOnColiderTrigger)
                {
                    _interactionCanvas = Instantiate(interactionCanvas);
                    _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                    _interactionCanvas.GetComponent<Canvas>().sortingOrder = 120;
                    _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace);
                }
            }
        }

        private void OnRENDABEXTriggerExit(Collider other)
        {
            if (other.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>() != null && other.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>().PlayerIsLocalPlayer)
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
        /// pointer is a step such as -1 or +1. As presenter, the step is zeroed at either end
        /// (index 0 stepping back, the last index stepping forward), and the new index goes to
        /// annotationObj instead of the texture. Locally, ChangeImage clamps it. Non-presenters in
        /// presenter mode do nothing.
        /// </summary>
        public void UpdatePointer(int pointer)
        {
            if (!changeImageByLocal && RENDABEXSingleton<RENDABEXUserRightsManager>.Instance.Presenter)
            {
                Debug.Log(imagePointer);
                if (imagePointer <= 0 && pointer < 0)
                {
                    pointer = 0;
                }
                if (imagePointer >= loadedImages.Length - 1 && pointer > 0)
                {
                    pointer = 0;
                }
                imagePointer += pointer;
                annotationObj.UpdateInformation(imagePointer);
            }
            else if (changeImageByLocal)
            {
                ChangeImage(imagePointer + pointer);
            }
        }
        /// <summary>
        /// Clamps move to 0 .. loadedImages.Length - 1, e.g. 5 with three images shows index 2. A
        /// slot still downloading is shown as a null texture until loadImage fills it.
        /// </summary>
        public void ChangeImage(int move)
        {
            if (move < 0)
            {
                move = 0;
            }
            if (move >= loadedImages.Length)
            {
                move = loadedImages.Length - 1;
            }
            imagePointer = move;
            imageComponent.texture = loadedImages[imagePointer];
            NormalizeSize();
        }
        /// <summary>
        /// Loads another reference and resets to its first image directly, whatever the presenter
        /// setting.
        /// </summary>
        public void ChangeReference(int mutliRef)
        {
            getImage(contents, mutliRef);
            ChangeImage(0);
        }

        public override void DownloadFile()
        {

        }
        /// <summary>
        /// The overlay is a separate instance with no parent, so it is destroyed here together with
        /// this component.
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
        /// Recomputes the multi-image buttons when this client's presenter right changes. Errors
        /// are logged, not thrown.
        /// </summary>
        public void UserRightsUpdated(bool Presenter, bool Admin)
        {
            try
            {
                if ((Presenter || changeImageByLocal) && multiImage)
                {
                    mutliImagebuttons.SetActive(true);
                }
                else
                {
                    mutliImagebuttons.SetActive(false);
                }
            }
            catch (System.Exception error)
            {
                Debug.LogError("Error at change presenter on Image : " + error.Message);
            }
        }

        /// <summary>
        /// Resetting contentIndex stops getImage from returning early, and clearing
        /// alreadyInitiated makes the reload run without the progress dialog.
        /// </summary>
        public override void UpdatePlaceHolders()
        {
            if (CheckContentForPlaceHolders())
            {
                contentIndex = -1;
                alreadyInitiated = false;
                UpdateContent(contents, OptionalParameters);
            }
        }

    }
}
