/*
 * Shows one progress bar per loading file on a canvas and reports when all loads finish. Each
 * create call spawns a bar, registers it in ImageProgressDict, raises the count and hooks the
 * loader's progress and done events; Update copies stored progress into the bars. When the count
 * returns to zero after at least one bar, the hidden event disables the canvas and signals that
 * models are loaded. If no bar is created within two seconds of Awake, that load-done signal is
 * sent anyway.
 */
using com.rendabex.unityplus;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// Singleton class to show progress dialog
/// </summary>
public class RENDABEXProgressDialog : MonoBehaviour
{
    public static event ProgressDialogShown shown;
    public static event ProgressDialogHidden hidden;

    [SerializeField]
    private GameObject ProgressbarsParent;

    [SerializeField]
    private GameObject ProgressImagePrefab;

    private static RENDABEXProgressDialog _Instance;

    private Dictionary<Image, float> ImageProgressDict;

    private int progressCount;

    private bool isInit;

    private float _progress;
    private bool canReleasePlayerAfterDelay = true;

    /// <summary>
    /// True only when a Canvas exists on this object and is enabled.
    /// </summary>
    public bool isRunning => GetComponent<Canvas>() != null && GetComponent<Canvas>().enabled;

    public delegate void ProgressDialogHidden();

    public delegate void ProgressDialogShown();

    public static RENDABEXProgressDialog Instance
    {
        get
        {
            // With no live instance, creates a new object with this component; its Awake then
            // registers it as _Instance.
            if (_Instance == null)
            {
                GameObject uiObject = new GameObject("RENDABEXProgressDialog");
                return uiObject.AddComponent<RENDABEXProgressDialog>();
            }
            return _Instance;
        }
    }

    private void Awake()
    {
        // A second copy removes only its component, not its game object; DestroyImmediate is used
        // in the editor.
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

        StartCoroutine(releasePlayer());
    }

    IEnumerator releasePlayer()
    {
        yield return new WaitForSeconds(2);
        // Cleared by any create call, so the timed release only fires when nothing was queued to
        // load.
        if (canReleasePlayerAfterDelay)
            RENDABEXCharacterEvents.Instance.LoadModelsDone();
    }

    public void createNewProgress(IProgressLoad networkLoader, string file)
    {
        GameObject imageObject = Instantiate(ProgressImagePrefab, ProgressbarsParent.transform);
        Image load = imageObject.GetComponentInChildren<Image>();
        Text fileName = imageObject.GetComponentInChildren<Text>();

        canReleasePlayerAfterDelay = false;
        ImageProgressDict.Add(load, 0);
        progressCount++;
        isInit = true;

        if (fileName != null)
            fileName.text = file;

        if (load != null)
        {
            load.fillAmount = 0f;

            // Only the dictionary is updated here; Update copies the value into fillAmount on the
            // next frame.
            networkLoader.onProgressForObject += (progress) =>
            {
                ImageProgressDict[load] = progress;
            };

            networkLoader.onProgressForObjectDone += () =>
            {
                // Counted down only while the bar object still exists; the entry leaves the
                // dictionary at once while the object lingers for one second.
                if (imageObject != null)
                    progressCount--;

                try
                {
                    ImageProgressDict[load] = 1;
                    Destroy(imageObject, 1f);
                    ImageProgressDict.Remove(load);
                }
                catch (System.Exception)
                {
                }
            };
        }

        // Shown fires only when the canvas exists and is currently hidden, so later bars do not
        // raise it again.
        if (GetComponent<Canvas>() != null)
            if (!GetComponent<Canvas>().enabled)
                shown.Invoke();
    }
    public void createNewAnnotationProgress(List<GameObject> loadinglist, string file)
    {
        GameObject imageObject = Instantiate(ProgressImagePrefab, ProgressbarsParent.transform);
        Image load = imageObject.GetComponentInChildren<Image>();
        Text fileName = imageObject.GetComponentInChildren<Text>();

        canReleasePlayerAfterDelay = false;
        ImageProgressDict.Add(load, 0);
        progressCount++;
        isInit = true;

        if (fileName != null)
            fileName.text = file;

        if (load != null)
        {
            load.fillAmount = 0f;

            // Subscribes to the annotation manager's global events; this bar reacts only until its
            // first done event.
            bool annotationDone = false;
            beldenia.XR_MediaAnnotations.XR_AnnotationManager.instance.OnLoadingAnnotationMedia += (progress) =>
            {
                if (annotationDone)
                    return;
                ImageProgressDict[load] = progress;
                // Unlike createNewProgress, the fill is set at once as well as stored.
                load.fillAmount = progress;

            };
            beldenia.XR_MediaAnnotations.XR_AnnotationManager.instance.OnLoadAnnotationMediaIsDone += () =>
            {
                if (annotationDone)
                    return;
                annotationDone = true;

                if (imageObject != null)
                    progressCount--;

                try
                {
                    ImageProgressDict[load] = 1;
                    Destroy(imageObject, 1f);
                    ImageProgressDict.Remove(load);
                }
                catch (System.Exception)
                {
                }
            };
        }

        if (GetComponent<Canvas>() != null)
            if (!GetComponent<Canvas>().enabled)
                shown.Invoke();
    }
    /// <summary>
    /// Counts bars that have started, not pending loads: values 0, 0.4 and 1 give 2, unlike
    /// progressCount.
    /// </summary>
    public int ProgressCount
    {
        get
        {
            int total = 0;
            try
            {
                foreach (float f in ImageProgressDict.Values)
                {
                    if (f > 0)
                        total++;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error at get ProgressCount : " + e.Message);
            }
            return total;
        }
    }

    private void Init()
    {
        ImageProgressDict = new Dictionary<Image, float>();
        isInit = false;
        progressCount = 0;
    }

    private void Update()
    {
        foreach (Image progress in ImageProgressDict.Keys)
        {
            progress.fillAmount = ImageProgressDict[progress];
        }

        // isInit keeps hidden from firing every frame or before any bar exists: a create call sets
        // it and this block clears it.
        if (progressCount == 0 && isInit)
        {
            isInit = false;
            hidden.Invoke();
            RENDABEXNetworkEvents.Instance.NetworkStatusChanged($"Done loading model(s)!", 3);
        }
    }

    public void setProgress(float progress)
    {
    }

    private void OnDestroy()
    {
        if (_Instance == this)
            _Instance = null;
    }

    private void OnEnable()
    {
        // The events are static, so handlers attach on enable and detach on disable to avoid
        // piling up across enable cycles or instances.
        shown += RENDABEXProgressDialog_shown;
        hidden += RENDABEXProgressDialog_hidden;
    }

    private void RENDABEXProgressDialog_hidden()
    {
        GetComponent<Canvas>().enabled = false;

        if (RENDABEXCharacterEvents.Instance != null)
        {
            // The null check lets the canvas hide even when no character-events instance exists.
            RENDABEXCharacterEvents.Instance.LoadModelsDone();
        }
    }

    private void RENDABEXProgressDialog_shown()
    {
        GetComponent<Canvas>().enabled = true;
    }

    private void OnDisable()
    {
        shown -= RENDABEXProgressDialog_shown;
        hidden -= RENDABEXProgressDialog_hidden;
    }
}
