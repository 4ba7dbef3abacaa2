/*
 * Abstract base for annotation panels that sit on a Unity Canvas and can be laid out in screen
 * space or in world space. Start registers the panel with XR_AnnotationManager and takes that
 * manager's camera, and OnDestroy unregisters it. While visible in world space, Update can turn
 * the canvas toward that camera each frame. Show, Hide and Toggle all pass through a private
 * toggle that either switches the canvas at once or fades its CanvasGroup, keeping at most one
 * fade running. SetSize fits the canvas to a mesh and then calls ColliderAufbauen, which builds
 * the trigger collider either from a sibling object marked by metadata or from the canvas size.
 */
using UnityEngine;
using RENDABEX.I4.UI.Dialogs;
using TriLib;
using UnityEngine.Networking;
using System.Collections;
using System;

namespace beldenia.XR_MediaAnnotations.UI
{
    /// <summary>
    /// This is the base class for all XR media annotation components.
    /// </summary>
    public abstract class BaseComponent : MonoBehaviour
    {
        public Content[] contents;

        /// <summary>
        /// Subclasses fill the panel from the given contents; callers may omit _optionalParameters,
        /// which then arrives as null.
        /// </summary>
        public abstract void SetContent(Content[] _contents, string[] _optionalParameters = null);

        public abstract void UpdateContent(Content[] _contents, string[] _optionalParameters = null);

        public BoxCollider objRange
        {
            get { return objectRange; }
        }
        public RectTransform CanvasRectTransform
        {
            get { return canvasRectTransform; }
        }
        public Canvas Canvas
        {
            get { return canvas; }
        }
        public CanvasGroup CanvasGroup
        {
            get { return canvasGroup; }
        }
        public BoxCollider BoxCollider
        {
            get { return boxCollider; }
        }
        public RectTransform ComponentRectTransform
        {
            get { return componentRectTransform; }
        }

        /// <summary>
        /// Reads and writes the same field as SetColliderState and GetColliderState.
        /// </summary>
        public bool EnableColliderInWorldSpace
        {
            get { return enableColliderInWorldSpace; }
            set { enableColliderInWorldSpace = value; }
        }
        public DisplayModes DisplayMode
        {
            get { return displayMode; }
        }
        public Vector2 ScreenSpaceSize
        {
            get { return screenSpaceSize; }
        }
        public Vector2 WorldSpaceSize
        {
            get { return worldSpaceSize; }
        }
        public Vector2 WorldSpacePivot
        {
            get { return worldSpacePivot; }
        }
        public float WorldSpaceScale
        {
            get { return worldSpaceScale; }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
        }
        public bool AlwaysFaceCamera
        {
            get { return alwaysFaceCamera; }
            set { alwaysFaceCamera = value; }
        }


        [SerializeField]
        private Transform thisTransform;
        [SerializeField]
        private Transform canvasTransform;
        [SerializeField]
        private Transform camReference;
        [SerializeField]
        private BoxCollider objectRange;
        [SerializeField]
        private RectTransform canvasRectTransform;
        [SerializeField]
        private Canvas canvas;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private BoxCollider boxCollider;
        [SerializeField]
        private RectTransform componentRectTransform;
        public RENDABEXAnnotationObj annotationObj;
        [SerializeField]
        private DisplayModes displayMode;
        /// <summary>
        /// Reference extents for the range collider. The value 1 on all three axes means they have
        /// not been captured yet, so ColliderAufbauen records them on its first pass and rescales
        /// toward them on later passes.
        /// </summary>
        private float collStartX = 1;
        private float collStartY = 1;
        private float collStartZ = 1;
        /// <summary>
        /// False until Start runs. After that it holds the last requested visibility, which toggle
        /// sets before any fade has finished.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// The fade coroutine currently running, or null when there is none.
        /// </summary>
        private Coroutine animationRoutine;
        [SerializeField]
        private bool enableColliderInWorldSpace = true;
        [SerializeField, HideInInspector]
        private Vector2 screenSpaceSize = new Vector2(600, 600);
        [HideInInspector,SerializeField]
        private Vector2 worldSpaceSize = new Vector2(600, 600);
        [SerializeField, HideInInspector]
        private Vector2 worldSpacePivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Local scale of the canvas in world-space mode. At 0.01, a 600-unit canvas spans 6 world
        /// units.
        /// </summary>
        [HideInInspector, SerializeField]
        private float worldSpaceScale = 0.01f;
        [SerializeField, HideInInspector]
        private float animationTime = 0.35f;
        /// <summary>
        /// Maps normalized fade time from 0 to 1 onto the lerp factor used for the alpha.
        /// </summary>
        [HideInInspector, SerializeField]
        private AnimationCurve fadingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField]
        private bool alwaysFaceCamera;
        [SerializeField]
        private BillboardAxes billboardAxis = BillboardAxes.y;

        public AnnotMultiReference annotMultiReference;
        public bool isMultiReference;
        public RENDABEXWorldToScreenCanvas rendabexWorldToScreenCanvas;
        public RENDABEX_Signal rendabex_Signal;
        public bool hasSignal = false;
        public Texture TempTex;
        public AnnotReference annotReference;
        public bool abortingDownload = false;
        public bool closedDownload = false;

        public abstract void DownloadFile();


        protected virtual void Awake()
        {
            thisTransform = transform;
        }

        protected virtual void Start()
        {
            // Update reads camReference every frame. SetCamTransform can replace it later, but a
            // call made before Start is overwritten here.
            camReference = XR_AnnotationManager.CenterCameraReference;
            isEnabled = true;
            XR_AnnotationManager.RegisterComponent(this);
        }

        public virtual void OnDestroy()
        {
            XR_AnnotationManager.UnregisterComponent(this);
        }

        protected virtual void Update()
        {
            // Billboarding applies only while the panel is enabled, the canvas renders in world
            // space and alwaysFaceCamera is set.
            if (isEnabled && canvas.renderMode == RenderMode.WorldSpace && alwaysFaceCamera)
            {
                
                // The direction runs from the camera to the canvas, so LookRotation points the
                // canvas forward axis away from the viewer. In that orientation a Unity UI canvas
                // shows its front side to the camera.
                Vector3 targetDir = canvasTransform.position - camReference.position;
                Quaternion targetRotation;
                switch (billboardAxis)
                {
                    case BillboardAxes.y:
                        // Projecting onto the horizontal plane keeps only yaw. A camera above the
                        // panel therefore does not tilt it.
                        targetRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(targetDir, Vector3.up));
                        break;
                    case BillboardAxes.xy:
                        targetRotation = Quaternion.LookRotation(targetDir);
                        break;
                    default:
                        // Any other axis value keeps the current rotation unchanged.
                        targetRotation = canvasTransform.rotation;
                        break;
                }

                canvasTransform.rotation = targetRotation;
            }
        }

        /// <summary>
        /// Reads annotMultiReference, so MultiReferenceDialog must have set it first. Entries with
        /// an empty button URL are skipped, and each request is awaited before the next one starts.
        /// After the loop, the annotReference field still holds the last entry that was downloaded.
        /// </summary>
        public virtual IEnumerator DownloadImages()
        {
            for (int i = 0; i < annotMultiReference.annotRefereces.Count; i++)
            {
                if (annotMultiReference.annotRefereces[i].urlButtonImg != "")
                {
                    WWW www = new WWW(annotMultiReference.annotRefereces[i].urlButtonImg);
                    yield return www;

                    annotReference = annotMultiReference.annotRefereces[i];

                    // LoadImageIntoTexture replaces the texture with the downloaded image and its
                    // size, so 128x128 only serves as an initial allocation.
                    annotReference.ImgTexture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    www.LoadImageIntoTexture(annotReference.ImgTexture);

                    annotReference.ImgTexture.Compress(false);
                    annotReference.ImgTexture.Apply();
                    // The updated entry is written back by index so the list holds the loaded
                    // texture.
                    annotMultiReference.annotRefereces[i] = annotReference;
                }
            }

        }
        /// <summary>
        /// Polls the request once per frame, pushing its progress to the progress dialog unless
        /// closedDownload is set. It stops after the frame in which the request finishes, or
        /// earlier if abortingDownload becomes true.
        /// </summary>
        public virtual IEnumerator downloadProgress(UnityWebRequest req)
        {
            while (true)
            {
                if (abortingDownload)
                {
                    req.Abort();
                    // Yielding a plain bool makes Unity wait one frame after the abort before the
                    // dialog closes.
                    yield return req.isNetworkError || req.isHttpError;
                    RENDABEXDialogManager.Instance.CloseProgressDialog();
                    RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                    // Clears the flag so the next download is not aborted as soon as it starts.
                    abortingDownload = false;
                    yield break;
                }
                else
                {
                    if (!closedDownload)
                    {
                        RENDABEXDialogManager.Instance.SetProgressDialog(req.downloadProgress, null, null, null);
                    }
                }

                yield return new WaitForEndOfFrame();

                if (req.isDone)
                    break;
            }

            yield return req.isDone;
        }

        /// <summary>
        /// Only types deriving from Component are added to the canvas GameObject; any other types
        /// are skipped silently. Because IsSubclassOf excludes the type itself, Component itself is
        /// skipped as well.
        /// </summary>
        public void AddComponentsToCanvas(Type[] _componentTypes)
        {
            foreach (var t in _componentTypes)
            {
                if (t.IsSubclassOf(typeof(Component)))
                {
                    canvas.gameObject.AddComponent(t);
                }
            }
        }

        /// <summary>
        /// Show the UI component.
        /// </summary>
        public virtual void Show()
        {
            // Uses the serialized animationTime, which defaults to 0.35 seconds.
            Toggle(true, animationTime);
        }

        /// <summary>
        /// Hide the UI component.
        /// </summary>
        public virtual void Hide()
        {
            Toggle(false, animationTime);
        }

        /// <summary>
        /// Toggle the UI component visibility.
        /// </summary>
        public virtual void Toggle()
        {
            // IsEnabled changes as soon as a toggle starts, so a second call in the middle of a
            // fade reverses the fade rather than repeating it.
            Toggle(!IsEnabled, animationTime);
        }

        /// <summary>
        /// Toggle the UI component visibility with a specific animation time.
        /// </summary>
        internal virtual void Toggle(bool _enable, float _animationTime)
        {
            toggle(_enable, _animationTime);
        }

        /// <summary>
        /// Toggle the UI component visibility with a specific animation time.
        /// </summary>
        private void toggle(bool _enable, float _animationTime)
        {
            isEnabled = _enable;
            if (animationRoutine != null)
            {
                // Stopping the old fade keeps two coroutines from writing alpha together. The new
                // fade then starts from whatever alpha the old one reached.
                StopCoroutine(animationRoutine);
            }

            // A zero duration switches activity and input at once, without running a fade.
            if (Mathf.Approximately(_animationTime, 0))
            {
                canvas.gameObject.SetActive(_enable);
                canvasGroup.interactable = _enable;
                canvasGroup.blocksRaycasts = _enable;
            }
            else
            {
                animationRoutine = StartCoroutine(animateToggle(_enable, _animationTime));
            }
        }

        public void SetDisplayMode(DisplayModes _mode)
        {
            switch (_mode)
            {
                case DisplayModes.ScreenSpace:
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    // Screen-space mode centres the component on fixed anchors and gives it
                    // screenSpaceSize.
                    componentRectTransform.anchorMin = componentRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    componentRectTransform.sizeDelta = screenSpaceSize;
                    boxCollider.enabled = false;
                    break;
                case DisplayModes.WorldSpace:
                    canvas.renderMode = RenderMode.WorldSpace;
                    canvasRectTransform.localScale = Vector3.one * worldSpaceScale;
                    canvasRectTransform.pivot = worldSpacePivot;
                    canvasRectTransform.anchoredPosition = Vector2.zero;
                    canvasRectTransform.localPosition = Vector3.zero;
                    canvasRectTransform.sizeDelta = worldSpaceSize;
                    // In world-space mode the component stretches to fill the canvas, whose size
                    // and scale come from the world-space fields.
                    componentRectTransform.anchorMin = Vector2.zero;
                    componentRectTransform.anchorMax = Vector2.one;
                    componentRectTransform.sizeDelta = Vector2.zero;
                    boxCollider.enabled = false;

                    break;
            }

            // Switching twice leaves canvas.enabled as it was, but the canvas still goes through
            // one disable and enable cycle after the layout changes.
            canvas.enabled = !canvas.enabled;
            canvas.enabled = !canvas.enabled;


        }

        public void SetColliderState(bool _state)
        {
            enableColliderInWorldSpace = _state;
        }

        public bool GetColliderState()
        {
            return enableColliderInWorldSpace;
        }

        /// <summary>
        /// Expects _targetRootObject to carry a MeshFilter. The mesh extents are multiplied by
        /// 1000, so a mesh 2.5 wide becomes 2500 canvas units.
        /// </summary>
        public virtual void SetSize(GameObject _targetRootObject)
        {
            Vector3 targetBounds = new Vector3((_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x - _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x) * 1000,
                                                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y - _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y) * 1000,
                                                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z - _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z) * 1000);

            // While any axis exceeds 10000, the loop divides the bounds by 10 and multiplies the
            // canvas scale by 10, so the world size stays the same. For example, 25000 becomes
            // 2500 with a scale ten times larger.
            while (targetBounds.x > 10000 || targetBounds.y > 10000 || targetBounds.z > 10000)
            {
                targetBounds = new Vector3(targetBounds.x / 10, targetBounds.y / 10, targetBounds.z / 10);

                CanvasRectTransform.transform.localScale = new Vector3(CanvasRectTransform.transform.localScale.x * 10, CanvasRectTransform.transform.localScale.y * 10, CanvasRectTransform.transform.localScale.z * 10);
            }

            // The canvas takes the mesh footprint in x and z. The rotation that follows turns this
            // object -90 degrees about its local x axis to match that footprint.
            CanvasRectTransform.sizeDelta = new Vector2(Mathf.Abs(targetBounds.x), Mathf.Abs(targetBounds.z));

            transform.Rotate(-90, 0, 0, Space.Self);

            ColliderAufbauen(objectRange);
        }


        /// <summary>
        /// Does nothing when _collider is null. Otherwise it scans the children of the grandparent,
        /// skipping any that have a disabled RENDABEXNetworkTransform. The first child whose OBJTYP
        /// metadata contains COLLIDER supplies a convex trigger MeshCollider and its pose. If no
        /// child matches, the box collider is sized from the canvas instead.
        /// </summary>
        public virtual void ColliderAufbauen(BoxCollider _collider)
        {
            if (_collider == null) return;

            for (int i = 0; i < transform.parent.parent.childCount; i++)
            {
                var tempChild = transform.parent.parent.GetChild(i);
                

                if(tempChild.TryGetComponent<RENDABEX.Net.VR.RENDABEXNetworkTransform>(out RENDABEX.Net.VR.RENDABEXNetworkTransform _csgnetworkTransform))
                {
                    if(_csgnetworkTransform.enabled == false)
                    {
                        continue;
                    }
                }


                if (tempChild.GetComponent<AssimpMetadataCollection>())
                {
                    AssimpMetadata _otyp;
                    tempChild.GetComponent<AssimpMetadataCollection>().TryGetValue("OBJTYP", out _otyp);
                    if (_otyp != null && _otyp.MetadataValue.ToString().Contains("COLLIDER"))
                    {
                        MeshCollider _tempCollider = _collider.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
                        _tempCollider.sharedMesh = tempChild.GetComponent<MeshFilter>().sharedMesh;
                        _tempCollider.convex = true;
                        _tempCollider.isTrigger = true;
                        // The box collider is switched off because the mesh collider replaces it.
                        // The marker child is then hidden and the method returns without the
                        // sizing below.
                        _collider.enabled = false;

                        _collider.transform.SetParent(transform.parent);
                        _collider.transform.position = tempChild.transform.position;
                        _collider.transform.rotation = tempChild.transform.rotation;
                        _collider.transform.localScale = tempChild.transform.localScale;

                        tempChild.gameObject.SetActive(false);
                        return;
                    }

                }

            }

            // Fallback path: straighten the collider's rotation and reset its position before
            // sizing it.
            _collider.GetComponent<RENDABEXColliderTrigger>().normalizeRotation();
            _collider.transform.position = Vector3.zero;

            if (CanvasRectTransform.GetComponent<BoxCollider>())
            {
                // The canvas's own BoxCollider matches the canvas rect in canvas-local units, with
                // a depth of 1.
                CanvasRectTransform.GetComponent<BoxCollider>().size = new Vector3(CanvasRectTransform.sizeDelta.x, CanvasRectTransform.sizeDelta.y, 1);
            }

            // x is the canvas width times the canvas x scale, and z is the height times the y
            // scale. y is the canvas diagonal times the z scale, plus a constant divided by this
            // object's lossy z scale. For a 3000 by 4000 canvas at scale 0.01, x is 30, z is 40
            // and y is 50 plus that term.
            _collider.size = new Vector3(CanvasRectTransform.sizeDelta.x * CanvasRectTransform.localScale.x, Mathf.Sqrt(CanvasRectTransform.sizeDelta.x * CanvasRectTransform.sizeDelta.x + CanvasRectTransform.sizeDelta.y * CanvasRectTransform.sizeDelta.y) * CanvasRectTransform.localScale.z + 0.5f / transform.lossyScale.z / 1.82f, CanvasRectTransform.sizeDelta.y * CanvasRectTransform.localScale.y);

            // On the first pass, the collider's world bounds are stored as the reference size. The
            // z reference is the diagonal of the x and y bounds.
            if (collStartX == 1 && collStartY == 1 && collStartZ == 1)
            {
                collStartX = _collider.bounds.size.x;
                collStartY = _collider.bounds.size.y;
                collStartZ = Mathf.Sqrt(_collider.bounds.size.x * _collider.bounds.size.x + _collider.bounds.size.y * _collider.bounds.size.y);
            }
            else
            {
                // On later passes, each axis is multiplied by the ratio of reference to current
                // bounds so the world extent returns to the first captured size. The new y is
                // derived from the current z size, and the new z from the current y size.
                _collider.size = new Vector3(_collider.size.x * (collStartX / _collider.bounds.size.x), _collider.size.z * (collStartZ / Mathf.Sqrt(_collider.bounds.size.x * _collider.bounds.size.x + _collider.bounds.size.y * _collider.bounds.size.y)), _collider.size.y * (collStartY / _collider.bounds.size.y));
            }


            _collider.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);


            // After being centred on this object, the collider is moved 0.3 units down along its
            // own local y axis.
            _collider.transform.Translate(0f, -0.3f, 0f, Space.Self);

        }

        /// <summary>
        /// Must run before DownloadImages, which reads the stored reference list. The parameter has
        /// the same name as the field, so the assignment needs this.
        /// </summary>
        public virtual void MultiReferenceDialog(AnnotMultiReference annotMultiReference)
        {
            isMultiReference = true;

            this.annotMultiReference = annotMultiReference;

            if (rendabexWorldToScreenCanvas != null)
            {
                rendabexWorldToScreenCanvas.multiKategorie = true;
            }
        }

        public void SetCamTransform(Transform _cam)
        {
            camReference = _cam;
        }

        /// <summary>
        /// When showing, the canvas is activated first so the fade can be seen, and input is
        /// allowed only once the fade finishes. When hiding, input is blocked at once and the
        /// canvas is deactivated after the fade.
        /// </summary>
        private IEnumerator animateToggle(bool _enable, float _animationTime)
        {
            float _timer = 0;
            float _startAlpha = canvasGroup.alpha;
            float _targetAlpha = _enable ? 1 : 0;

            if (_enable)
            {
                canvas.gameObject.SetActive(true);
            }
            else
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }

            while (_timer < _animationTime)
            {
                _timer += Time.deltaTime;
                float linTime = _timer / _animationTime;
                float t = fadingCurve.Evaluate(linTime);
                canvasGroup.alpha = Mathf.Lerp(_startAlpha, _targetAlpha, t);
                yield return null;
            }

            // The last frame can overshoot the duration, so alpha is set exactly to its target
            // here.
            canvasGroup.alpha = _targetAlpha;

            if (_enable)
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
            // Clearing the handle means a later toggle does not try to stop a coroutine that has
            // already finished.
            animationRoutine = null;
        }

        /// <summary>
        /// y turns the canvas only about the vertical axis, while xy aims it fully at the camera.
        /// </summary>
        public enum BillboardAxes
        {
            y,
            xy
        }

    }
}
