/*
 * Shows the images of one annotation content item in a scrollable RawImage, downloading them with
 * UnityWebRequest and fitting them to the canvas. SetContent starts a coroutine that waits for the
 * client, reads the optional parameters, and in shared mode finds the matching annotation object.
 * Then getImage starts one loadImage coroutine per image. Finished textures land in loadedImages,
 * and CheckDownloadsComplete closes the progress dialog once every request has returned.
 * UpdatePointer and ChangeImage either switch images locally or, in shared mode, pass the index to
 * annotationObj, whose UpdatedInformation and UpdatedContentID events lead back into ChangeImage
 * and getImage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using Mirror;
using System.Collections.Generic;
using RENDABEX.I4.UI.Dialogs;
using Lean.Localization;

namespace beldenia.XR_MediaAnnotations.UI
{

  public class RENDABEX_Image : BaseComponent
  {

    /// <summary>
    /// When false, entering the trigger range does not spawn the interaction canvas; the "collider"
    /// parameter sets it.
    /// </summary>
    bool TriggerOnColiderTrigger = true;
    [SerializeField]
    string imagePath;
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    RawImage imageComponent;

    [SerializeField]
    GameObject interactionCanvas;
    /// <summary>
    /// Spawned copy of interactionCanvas; at most one exists, and it is destroyed on trigger exit
    /// or in OnDestroy.
    /// </summary>
    GameObject _interactionCanvas;
    /// <summary>
    /// Added to the image object on the first NormalizeSizeCR run.
    /// </summary>
    AspectRatioFitter aspectRatioFitter;
    [SerializeField]
    GameObject mutliImagebuttons;

    Vector3 size = Vector3.zero;
    int imagePointer = 0;
    /// <summary>
    /// Starts at -1 so the first getImage call with content 0 is not skipped as already loaded.
    /// </summary>
    int contentIndex = -1;

    /// <summary>
    /// Parts of a semicolon-separated reference; stays empty for a single image, which
    /// CheckDownloadsComplete treats as complete after any one download.
    /// </summary>
    string[] images = new string[0];
    /// <summary>
    /// Indexed by image position; each slot stays null until its download succeeds.
    /// </summary>
    Texture[] loadedImages;
    Texture tmpImage;
    /// <summary>
    /// True means each client pages through images on its own; the "presenter:true" parameter makes
    /// it false, and image and content indices are then shared through annotationObj.
    /// </summary>
    bool changeImageByLocal = true;
    bool multiImage = false;
    /// <summary>
    /// Counts finished requests, failed or successful, and is compared against images.Length.
    /// </summary>
    int downloadedImages = 0;

    /// <summary>
    /// False during the first load, so no progress dialog is shown; the first completed load set
    /// flips it, and later loads show the dialog.
    /// </summary>
    bool alreadyInitiated = false;

    /// <summary>
    /// Set when the reference chooser opens, so the next completed load leaves the cursor released;
    /// it is cleared afterwards.
    /// </summary>
    public bool selfinitiated = false;
    /// <summary>
    /// Subscribes and unsubscribes in pairs so the singleton never keeps calling a disabled
    /// component.
    /// </summary>
    private void OnEnable()
    {
      RENDABEXUserRightsManager.Instance.UserRightsUpdated += UserRightsUpdated;
    }

    private void OnDisable()
    {
      RENDABEXUserRightsManager.Instance.UserRightsUpdated -= UserRightsUpdated;
    }

    override public void SetContent(Content[] _contents, string[] _optionalParameters = null)
    {
      StartCoroutine(SetContentCoroutine(_contents, _optionalParameters));
    }

    public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
    {
      if (annotationObj == null)
        getImage(_contents);
      else
        getImage(_contents, (int) annotationObj.contentID);

      if (annotMultiReference.annotRefereces.Count > 0)
      {
        StartCoroutine(DownloadImages());
      }
    }

    /// <summary>
    /// Nothing is set up until the user rights manager reports that the client has started, checked
    /// once per frame.
    /// </summary>
    public IEnumerator SetContentCoroutine(Content[] _contents, string[] _optionalParameters = null)
    {
      while (!RENDABEXUserRightsManager.Instance.isClientStarted)
      {
        yield return null;
      }
      rendabexWorldToScreenCanvas.onCanvasUpdate += OnInteractionButton;
      parseOptionalParameters(_optionalParameters);

      // Shared mode polls each frame for a tagged object named "-" plus the parent's name, e.g.
      // parent "Board3" matches "-Board3"; the loop does not end until one exists.
      if (changeImageByLocal == false)
      {
        GameObject tmp = null;
        do
        {
          yield return null;
          GameObject[] obj = GameObject.FindGameObjectsWithTag("AnnotationsObj");
          foreach (GameObject o in obj)
          {
            if ("-" + transform.parent.name == o.name)
              tmp = o;
          }
        } while (tmp == null);
        annotationObj = tmp.GetComponent<RENDABEXAnnotationObj>();
        annotationObj.UpdatedContentID += UpdatedContentID;
        annotationObj.UpdatedInformation += UpdatedInformation;
      }

      // Without an annotation object, content 0 is loaded; otherwise the content index the
      // annotation object currently holds.
      if (annotationObj == null)
        getImage(_contents);
      else
        getImage(_contents, (int) annotationObj.contentID);
      objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
      objRange.GetComponent<RENDABEXColliderTrigger>().onRENDABEXTriggerExit += OnRENDABEXTriggerExit;

      Canvas.worldCamera = Camera.main;

      if (annotMultiReference.annotRefereces.Count > 0)
      {
        StartCoroutine(DownloadImages());
      }
      // In shared mode, waits until the image at the shared index has loaded, so a late joiner
      // opens on the same image as everyone else.
      if (changeImageByLocal == false)
      {
        while (loadedImages[(int) annotationObj.information] == null)
          yield return null;
        ChangeImage((int) annotationObj.information);
      }

    }

    private void UpdatedInformation(float obj)
    {
      ChangeImage((int) obj);
    }

    private void UpdatedContentID(float obj)
    {
      getImage(contents, (int) obj);
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the chooser opens when the local user is the
    /// presenter in shared mode, or whenever mode is local; other users in shared mode only run the
    /// action if GetColliderState allows it.
    /// </summary>
    void OnInteractionButton(Action action)
    {
      if (RENDABEXUserRightsManager.Instance.Presenter == true && changeImageByLocal == false || changeImageByLocal == true)
      {
        RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
        Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject> buttons =
          new Dictionary<string, RENDABEXButtonListDialogBase.RENDABEXButtonListObject>();

        for (int i = 0; i < annotMultiReference.annotRefereces.Count; i++)
        {
          RENDABEXButtonListDialogBase.RENDABEXButtonListObject tmp =
            new RENDABEXButtonListDialogBase.RENDABEXButtonListObject();
          tmp.Label = annotMultiReference.annotRefereces[i].labelReference;
          tmp.Icon = annotMultiReference.annotRefereces[i].ImgTexture;
          // Copies the loop variable so each button's callback keeps its own reference index.
          int j = i;
          tmp.Callback = delegate
          {
            action();
            StartCoroutine(DeleteIfNotNeeded());
            NormalizeSize();
            if (changeImageByLocal == false && RENDABEXUserRightsManager.Instance.Presenter == true)
            {
              annotationObj.UpdateContentID(j);
            }
            else if (changeImageByLocal)
            {
              getImage(contents, j);
              ChangeImage(0);
            }
          };
          buttons.Add(i.ToString(), tmp);
        }

        // Tells CheckDownloadsComplete not to fix the cursor after the download this choice
        // starts.
        selfinitiated = true;
        RENDABEXDialogManager.Instance.ShowButtonListDialog(LeanLocalization.GetTranslationText("INGAME/CHOOSE", null, true),
          "", LeanLocalization.GetTranslationText("HELP/CLOSE", null, true),
          () => { RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor(); }, null, buttons);
      }
      else if (GetColliderState())
      {
        action();
      }
    }

    /// <summary>
    /// Releases the cursor at the end of the frame, after the callback's other steps have run.
    /// </summary>
    IEnumerator DeleteIfNotNeeded()
    {
      yield return new WaitForEndOfFrame();
      RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
    }

    /// <summary>
    /// Scroll position returns to the start each time the view is enabled.
    /// </summary>
    internal override void Toggle(bool _enable, float _animationTime)
    {
      base.Toggle();
      if (_enable)
        resetScroll();
    }

    /// <summary>
    /// Returns early when the requested content is already the current one. contentIndex is updated
    /// before loading starts. After the first load, a progress dialog whose abort button sets
    /// abortingDownload is shown, and the counter is reset. A reference such as "a.png;b.png" gives
    /// two images, two texture slots and loads at indices 0 and 1. A plain reference loads with
    /// index -1 into slot 0. The three Source cases all start the same load.
    /// </summary>
    void getImage(Content[] _contents, int content = 0)
    {
      if (contentIndex == content)
        return;
      contentIndex = content;
      if (alreadyInitiated == true)
      {
        RENDABEXSingleton<RENDABEXCursorManager>.Instance.releaseCursor();
        RENDABEXDialogManager.Instance.ShowProgressDialog(
          LeanLocalization.GetToken("INGAME/DOWNLOADTITLE", "Download"),
          LeanLocalization.GetToken("INGAME/DOWNLOADMESSAGE", "Please wait..."),
          LeanLocalization.GetToken("INGAME/DOWNLOADBUTTON", "Abort"), "",
          delegate
          {
            closedDownload = true;
            RENDABEXDialogManager.Instance.CloseProgressDialog();
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
          },
          delegate { abortingDownload = true; });
        downloadedImages = 0;
      }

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
          }
        }
      }
      else
      {
        images = new string[0];
        multiImage = false;
        loadedImages = new Texture[1];
        switch (_contents[content].Source)
        {
          case Source.Internal:
            StartCoroutine(loadImage(_contents[content].ItemReference, -1));
            break;
          case Source.Local:
            StartCoroutine(loadImage(_contents[content].ItemReference, -1));
            break;
          case Source.Server:
            StartCoroutine(loadImage(_contents[content].ItemReference, -1));
            break;
        }
      }

      // Paging buttons appear only for multi-image content, and only when paging is local or the
      // user is the presenter.
      if ((changeImageByLocal == true || RENDABEXUserRightsManager.Instance.Presenter) && multiImage)
        mutliImagebuttons.SetActive(true);
      else
        mutliImagebuttons.SetActive(false);

    }

    /// <summary>
    /// Each entry is "key:value"; the key is matched without regard to case and the value is
    /// lower-cased, so "Presenter:TRUE" sets shared mode. Entries without exactly one colon are
    /// ignored.
    /// </summary>
    void parseOptionalParameters(string[] _parameters)
    {
      if (_parameters == null || _parameters.Length == 0)
        return;

      foreach (string _parameter in _parameters)
      {
        string[] parameter = _parameter.Split(':');

        if (parameter.Length != 2)
          continue;

        if (parameter.Length > 1)
          parameter[1] = parameter[1].ToLower();

        switch (parameter[0].ToLower())
        {
          case "bodybackgroundcolor":
            Color color;
            if (ColorUtility.TryParseHtmlString(parameter[1], out color))
              break;
            break;

          case "alwaysfacekamera":
            if (parameter[1] == "true")
              this.AlwaysFaceCamera = true;
            else
              this.AlwaysFaceCamera = false;
            break;
          case "collider":
            if (parameter[1] == "true")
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
          case "presenter":
            if (parameter[1] == "true")
            {
              changeImageByLocal = false;
            }
            else
            {
              changeImageByLocal = true;
            }
            break;
          case "nosignal":
            if (parameter[1] == "true")
            {
              if (rendabex_Signal != null)
                Destroy(rendabex_Signal);
            }
            break;


        }

        // Button visibility is recomputed after every entry, and the presenter role always turns
        // the buttons on.
        if (changeImageByLocal == true && multiImage == true)
        {
          mutliImagebuttons.SetActive(true);
        }
        else
          mutliImagebuttons.SetActive(false);
        if (RENDABEXUserRightsManager.Instance.Presenter == true)
        {
          mutliImagebuttons.SetActive(true);
        }


      }
    }

    /// <summary>
    /// Registers the object as loading media, then waits until the request finishes or reports an
    /// error. After the first load, progress is mirrored to the dialog. Each outcome raises
    /// downloadedImages. On error, the loading entry is removed only for code 404 or 0. On success,
    /// a multi-image set shows slot 0 in local mode, or the slot equal to annotationObj.information
    /// in shared mode.
    /// </summary>
    IEnumerator loadImage(string imagePath, int index)
    {
      UnityWebRequest www = UnityWebRequestTexture.GetTexture(imagePath);
      UnityWebRequestAsyncOperation op = www.SendWebRequest();
      XR_AnnotationManager.instance.AddLoadingAnnotationMedia(gameObject);
      if (alreadyInitiated == true)
      {
        yield return StartCoroutine(downloadProgress(op));
      }

      while (!op.isDone && !www.isNetworkError && !www.isHttpError)
        yield return null;

      downloadedImages++;

      if (www.isNetworkError || www.isHttpError)
      {
        if (www.responseCode == 404 || www.responseCode == 0)
          XR_AnnotationManager.instance.RemoveLoadingAnnotationMedia(gameObject);
        CheckDownloadsComplete();
        www.Dispose();
        yield break;
      }
      XR_AnnotationManager.instance.RemoveLoadingAnnotationMedia(gameObject);
      RawImage rimg = imageComponent.GetComponent<RawImage>();
      tmpImage = DownloadHandlerTexture.GetContent(www);
      if (multiImage)
      {
        if (changeImageByLocal)
        {
          if (index == 0)
            rimg.texture = tmpImage;
        }
        else if (index == annotationObj.information)
          rimg.texture = tmpImage;
        loadedImages[index] = tmpImage;
      }
      else
      {
        rimg.texture = tmpImage;
        loadedImages[0] = tmpImage;
      }
      imageComponent.SetNativeSize();
      NormalizeSize();
      CheckDownloadsComplete();

      www.Dispose();
    }

    /// <summary>
    /// With three images, the third finished request closes the dialog. With a single image, images
    /// is empty, so every call completes. The very first completion only sets alreadyInitiated.
    /// </summary>
    private void CheckDownloadsComplete()
    {
      if (downloadedImages == images.Length || images.Length == 0)
      {
        if (alreadyInitiated == true)
        {
          RENDABEXDialogManager.Instance.SetProgressDialog(1, null, null);
          RENDABEXDialogManager.Instance.CloseProgressDialog();
          if (selfinitiated == false)
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
          selfinitiated = false;
        }
        else
          alreadyInitiated = true;
      }
    }

    /// <summary>
    /// The abort flag is checked only once, at the start. After that the dialog bar follows
    /// downloadProgress every frame unless the user has closed the dialog.
    /// </summary>
    public IEnumerator downloadProgress(UnityWebRequestAsyncOperation req)
    {
      if (abortingDownload == true)
      {
        if (!req.isDone)
        {
          req.webRequest.Abort();
        }
        yield break;
      }

      do
      {
        if (closedDownload == false)
          RENDABEXDialogManager.Instance.SetProgressDialog(req.webRequest.downloadProgress, null, null);
        yield return new WaitForEndOfFrame();
      } while (req.isDone == false);

      yield return req.isDone;
    }

    public void NormalizeSize()
    {
      StartCoroutine(NormalizeSizeCR(0));
    }

    /// <summary>
    /// Resets to native size, then lets the side with the smaller canvas-to-image scale drive the
    /// fitter. Example: canvas 1000x500 and image 2000x500 give 0.5 &lt; 1, so width controls, the
    /// ratio is 4, the width becomes 1000 and the fitter derives a height of 250.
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

      float ratio = (size.x / size.y);
      if (!aspectRatioFitter)
        aspectRatioFitter = imageComponent.gameObject.AddComponent<AspectRatioFitter>();

      if ((CanvasRectTransform.sizeDelta.x / size.x) < (CanvasRectTransform.sizeDelta.y / size.y))
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        aspectRatioFitter.aspectRatio = ratio;

        size.x = CanvasRectTransform.sizeDelta.x;
        size.y = CanvasRectTransform.sizeDelta.x;
        imageComponent.GetComponent<RectTransform>().sizeDelta = size;
      }
      else
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        aspectRatioFitter.aspectRatio = ratio;
        size.y = CanvasRectTransform.sizeDelta.y;
        size.x = CanvasRectTransform.sizeDelta.y;
        imageComponent.GetComponent<RectTransform>().sizeDelta = size;
      }
      aspectRatioFitter.enabled = true;
    }

    /// <summary>
    /// Only the local player's collider spawns the overlay canvas, drawn above other canvases at
    /// sorting order 120. Its button switches the world canvas to screen space.
    /// </summary>
    void OnRENDABEXTriggerEnter(Collider other)
    {
      if (other.GetComponent<RENDABEXPlayerController>())
      {
        if (other.GetComponent<RENDABEXPlayerController>().isLocalPlayer)
        {
          if (_interactionCanvas == null && TriggerOnColiderTrigger == true)
          {
            _interactionCanvas = Instantiate(interactionCanvas);
            _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            _interactionCanvas.GetComponent<Canvas>().sortingOrder = 120;
            _interactionCanvas.GetComponentInChildren<Button>().onClick.AddListener(objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace);
          }
        }
      }
    }

    void OnRENDABEXTriggerExit(Collider other)
    {
      if (other.GetComponent<RENDABEXPlayerController>())
      {
        if (other.GetComponent<RENDABEXPlayerController>().isLocalPlayer)
        {
          if (_interactionCanvas != null)
          {
            Destroy(_interactionCanvas);
          }
        }
      }
    }

    void resetScroll()
    {
      scrollRect.normalizedPosition = Vector2.zero;
    }

    /// <summary>
    /// pointer is a relative step. In shared mode, a step past either end becomes 0, so with three
    /// images at index 2, +1 stays at 2. The new index goes to annotationObj rather than being
    /// shown here. In local mode, ChangeImage clamps instead.
    /// </summary>
    public void UpdatePointer(int pointer)
    {
      if (changeImageByLocal == false && RENDABEXUserRightsManager.Instance.Presenter == true)
      {
        Debug.Log(imagePointer);
        if (imagePointer <= 0 && pointer < 0)
          pointer = 0;
        if (imagePointer >= (loadedImages.Length - 1) && pointer > 0)
          pointer = 0;
        imagePointer = imagePointer + pointer;
        annotationObj.UpdateInformation(imagePointer);
      }
      else if (changeImageByLocal)
        ChangeImage(imagePointer + pointer);
    }

    /// <summary>
    /// Clamps into range, so move 5 with three images shows index 2. The chosen slot can still be
    /// null if its download has not finished.
    /// </summary>
    public void ChangeImage(int move)
    {
      if (move < 0)
        move = 0;
      if (move >= loadedImages.Length)
        move = loadedImages.Length - 1;
      imagePointer = move;

      imageComponent.texture = loadedImages[imagePointer];
      NormalizeSize();
    }

    /// <summary>
    /// Loads another reference of the multi-reference set and starts it at its first image.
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
    /// The spawned overlay canvas is not a child of this object, so it is destroyed explicitly
    /// here.
    /// </summary>
    public override void OnDestroy()
    {
      if (_interactionCanvas != null)
        Destroy(_interactionCanvas);
      base.OnDestroy();
    }

    /// <summary>
    /// Errors while toggling the buttons are logged, not rethrown, so a rights update cannot break
    /// the caller.
    /// </summary>
    public void UserRightsUpdated()
    {
      try
      {
        if (RENDABEXUserRightsManager.Instance.Presenter == true || changeImageByLocal == true)
        {
          mutliImagebuttons.SetActive(true);
        }
        else
          mutliImagebuttons.SetActive(false);
      }
      catch (Exception ex)
      {
        UnityEngine.Debug.Log("Error at change presenter on Image : " + ex.Message);
      }
    }
  }
}
