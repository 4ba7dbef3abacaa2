/*
 * Shows a canvas of per-load progress bars and hides it again once the loads finish.
 * createNewProgress and createNewAnnotationProgress each instantiate a row, record its Image in
 * ImageProgressDict at 0, increment progressCount, and subscribe to events that write progress
 * and, when done, decrement the count and drop the row. Update copies dictionary values into fill
 * amounts each frame and, once the count is back to zero after at least one load, starts a
 * two-second delayed hide. Showing and hiding go through the static shown and hidden events, which
 * toggle the Canvas while this instance is enabled.
 */
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


public class RENDABEXProgressDialog : MonoBehaviour
{
    /// <summary>
    /// The single instance; set in Awake and cleared in OnDestroy.
    /// </summary>
    private static RENDABEXProgressDialog _Instance;
    /// <summary>
    /// Maps each row's fill image to its latest progress; event handlers write it and Update
    /// applies it to the bars.
    /// </summary>
    private Dictionary<Image, float> ImageProgressDict;
    /// <summary>
    /// Rows created but not yet counted as done; Update schedules the hide when this returns to
    /// zero.
    /// </summary>
    private int progressCount;
    /// <summary>
    /// True once a row has been created since the last hide was scheduled, so Update does not hide
    /// at startup while the count is already zero.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Checked after the hide delay; a new row or a show clears it, which cancels the pending hide.
    /// </summary>
    private bool canHide;
    /// <summary>
    /// Cleared by the first row, so the startup timer no longer calls LoadModelsDone and the hide
    /// handler does it instead.
    /// </summary>
    private bool canReleasePlayerAfterDelay = true;

    /// <summary>
    /// Delegate to handle ProgressBar
    /// </summary>
    public delegate void ProgressDialogShown();
    public delegate void ProgressDialogHidden();

    /// <summary>
    /// Checks if the progress dialog is shown, 
    /// </summary>
    public bool isRunning
    {
        // Reports false when the object has no Canvas component.
        get { return GetComponent<Canvas>() != null && GetComponent<Canvas>().enabled; }
    }

    /// <summary>
    /// Event that is invoked when the progress dialog is shown
    /// </summary>
    public static event ProgressDialogShown shown;

    /// <summary>
    /// event that is invoked when the progress dialog is hidden
    /// </summary>
    public static event ProgressDialogHidden hidden;

    /// <summary>
    /// Singleton instance of this <see cref="RENDABEXProgressDialog"/> class.
    /// </summary>
    public static RENDABEXProgressDialog Instance
    {
        get
        {
            // AddComponent runs Awake on the new component, which stores it in _Instance, so later
            // calls return that same object; it has no Canvas or prefabs assigned.
            if (_Instance == null)
            {
                GameObject tempProgressBar = new GameObject("RENDABEXProgressDialog");
                return tempProgressBar.AddComponent<RENDABEXProgressDialog>();
            }
            else
            {
                return _Instance;
            }
        }
    }

    /// <summary>
    /// Unity event that gets executed when the component is getting initialized
    /// </summary>
    private void Awake()
    {
        // A duplicate removes only its own component and leaves the existing instance in place.
        if (_Instance != null && _Instance != this)
        {
            if (Application.isEditor)
                DestroyImmediate(this);
            else
                Destroy(this);

            return;
        }
        _Instance = this;
        Init();
        // If no load starts within two seconds, the player is released anyway.
        StartCoroutine(releasePlayer());
    }

    private IEnumerator releasePlayer()
    {
        yield return new WaitForSeconds(2f);
        if (canReleasePlayerAfterDelay)
        {
            RENDABEXCharacterEvents.LoadModelsDone();
        }
    }

    public void createNewProgress(IProgressLoad networkLoader, string file)
    {
        Image image;
        // The row is instantiated even when the prefab has no LoadingObject, but then it is
        // neither tracked nor counted.
        GameObject imageObject = Instantiate(ProgressImagePrefab, ProgressbarsParent.transform);

        LoadingObject loadingObject = imageObject.GetComponent<LoadingObject>();
        if (loadingObject != null)
        {
            image = loadingObject.FillImage;
            TMP_Text imageText = loadingObject.LoadingObjectName;
            canReleasePlayerAfterDelay = false;
            canHide = false;
            // update progress image
            ImageProgressDict.Add(image, 0);
            progressCount++;
            isInit = true;

            if (imageText != null)
                imageText.text = file;
            if (image != null)
            {
                image.fillAmount = 0;
                // Only stores the value; Update copies it to fillAmount on the next frame.
                networkLoader.onProgressForObject += (progress) =>
                {
                    ImageProgressDict[image] = progress;
                };

                networkLoader.onProgressForObjectDone += () =>
                {
                    // Decrements only while the row is still tracked, so a repeated done event for
                    // the same row does not count twice.
                    if (imageObject != null && ImageProgressDict.ContainsKey(image))
                    {
                        progressCount--;
                    }

                    try
                    {
                        ImageProgressDict[image] = 1;
                        // The row object is destroyed one second later, while its entry is dropped
                        // right away so Update stops touching it.
                        Destroy(imageObject, 1);
                        ImageProgressDict.Remove(image);
                    }
                    catch (Exception)
                    {
                    }
                };
            }
        }

        // Raises shown only when the Canvas exists and is hidden, so calls while it is visible do
        // not raise it again.
        if (GetComponent<Canvas>() != null && GetComponent<Canvas>().enabled == false)
            shown();
    }

    /// <summary>
    /// Works like createNewProgress, but progress comes from the static annotation events, which
    /// Init clears of listeners.
    /// </summary>
    public void createNewAnnotationProgress(List<GameObject> loadinglist, string file)
    {
        Image image;
        GameObject imageObject = Instantiate(ProgressImagePrefab, ProgressbarsParent.transform);

        LoadingObject loadingObject = imageObject.GetComponent<LoadingObject>();
        if (loadingObject != null)
        {
            image = loadingObject.FillImage;
            TMP_Text imageText = loadingObject.LoadingObjectName;
            canReleasePlayerAfterDelay = false;
            canHide = false;
            // update progress image
            ImageProgressDict.Add(image, 0);
            progressCount++;
            isInit = true;

            if (imageText != null)
                imageText.text = file;
            if (image != null)
            {
                image.fillAmount = 0;

                RENDABEXAnnotationEvents.OnLoadingAnnotationMedia += (progress) =>
                {
                    if (!ImageProgressDict.ContainsKey(image))
                        return;
                    ImageProgressDict[image] = progress;
                    // Unlike the loader handler, this also sets the bar directly; rows already
                    // removed are ignored.
                    image.fillAmount = progress;
                };

                // The event is static, so one done event completes every annotation row still
                // subscribed.
                RENDABEXAnnotationEvents.OnLoadAnnotationMediaIsDone += () =>
                {
                    if (imageObject != null && ImageProgressDict.ContainsKey(image))
                    {
                        progressCount--;
                    }

                    try
                    {
                        ImageProgressDict[image] = 1;
                        Destroy(imageObject, 1);
                        ImageProgressDict.Remove(image);
                    }
                    catch (Exception)
                    {
                    }
                };
            }
        }

        if (GetComponent<Canvas>() != null && GetComponent<Canvas>().enabled == false)
            shown();
    }

    /// <summary>
    /// Counts entries above zero rather than reading progressCount; for values {0, 0.4, 1} it
    /// returns 2, since a freshly created row is excluded.
    /// </summary>
    public int ProgressCount
    {
        get
        {
            int prg = 0;
            try
            {
                foreach (float val in ImageProgressDict.Values)
                {
                    if (val > 0)
                        prg++;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at get ProgressCount : " + e.Message);
            }
            return prg;
        }
    }

    /// <summary>
    /// function that initializes the progress dialog
    /// </summary>
    private void Init()
    {
        // Resets tracking, hides the Canvas and removes all annotation listeners, dropping
        // handlers left over from earlier rows.
        ImageProgressDict = new Dictionary<Image, float>();
        isInit = false;
        progressCount = 0;

        if (GetComponent<Canvas>() != null)
            GetComponent<Canvas>().enabled = false;

        // remove all events
        RENDABEXAnnotationEvents.LoadingAnnotationMediaRemoveAllListeners();
        RENDABEXAnnotationEvents.LoadAnnotationMediaIsDoneRemoveAllListeners();
    }

    [SerializeField]
    private GameObject ProgressbarsParent;
    [SerializeField]
    private GameObject ProgressImagePrefab;

    void Update()
    {
        // Progressbar progress
        try
        {
            foreach (Image img in ImageProgressDict.Keys)
            {
                img.fillAmount = ImageProgressDict[img];
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and the rest of this frame's bar updates are skipped.
            Debug.LogError("Error at Progress Dialiog update: " + e.Message);
        }

        // Example: two rows raise the count to 2, and both done events bring it back to 0; with
        // isInit still true, one hide is scheduled and isInit is cleared so it is not scheduled
        // again every frame.
        if (progressCount == 0 && isInit)
        {
            isInit = false;
            progressCount = 0;

            // A new load within the two-second wait clears canHide, which cancels the pending
            // hide.
            canHide = true;
            StartCoroutine(delayedHide());
        }
    }

    private float _progress = 0;

    public void setProgress(float progress)
    {
    }

    /// <summary>
    /// After two seconds, raises hidden only if no new row or show has cleared canHide in the
    /// meantime.
    /// </summary>
    private IEnumerator delayedHide()
    {
        yield return new WaitForSeconds(2f);
        if (canHide)
            hidden();
    }

    private void OnDestroy()
    {
        // Clears the singleton only if it points here, so destroying a duplicate leaves the real
        // instance registered.
        if (_Instance == this)
            _Instance = null;

        if (ImageProgressDict != null)
        {
            ImageProgressDict.Clear();
            ImageProgressDict = null;
        }
    }

    private void OnEnable()
    {
        // The events are static, so subscribing here and unsubscribing in OnDisable keeps disabled
        // or destroyed instances from handling them.
        shown += RENDABEXProgressDialog_shown;
        hidden += RENDABEXProgressDialog_hidden;
    }

    private void RENDABEXProgressDialog_hidden()
    {
        GetComponent<Canvas>().enabled = false;
        // Hiding also releases the player, taking over from the startup timer.
        RENDABEXCharacterEvents.LoadModelsDone();
    }

    private void RENDABEXProgressDialog_shown()
    {
        // Showing cancels any hide still pending from an earlier batch.
        canHide = false;
        GetComponent<Canvas>().enabled = true;
    }

    private void OnDisable()
    {
        shown -= RENDABEXProgressDialog_shown;
        hidden -= RENDABEXProgressDialog_hidden;
    }
}
