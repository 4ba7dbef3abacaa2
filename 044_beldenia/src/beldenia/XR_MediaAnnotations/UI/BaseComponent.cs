/*
 * Base behaviour for annotation panels drawn on a Unity canvas. Subclasses supply content through
 * SetContent and UpdateContent. This class registers with XR_AnnotationManager, switches between
 * screen-space and world-space display, turns the canvas toward a camera, fades it in and out, and
 * sizes colliders against a target mesh. Start registers the component and takes the manager's
 * camera, and OnDestroy unregisters it; while enabled, placeholder asset updates reach
 * UpdatePlaceHolders. Show, Hide and Toggle all pass through the overridable internal Toggle into
 * one coroutine slot, so only one fade runs at a time. SetSize measures a mesh, sizes the canvas,
 * then calls ColliderAufbauen, which either adopts a sibling collider mesh or scales the box
 * collider against the first bounds it measured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.Placeholder;
using RENDABEX.I4.UI.Dialogs;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.Trilib.Helper;

namespace beldenia.XR_MediaAnnotations.UI
{
    public abstract class BaseComponent : MonoBehaviour
    {
        /// <summary>
        /// Chooses how Update turns the canvas: y only yaws it around the world up axis, and xy
        /// aims it fully along the camera direction.
        /// </summary>
        public enum BillboardAxes
        {
            y,
            xy
        }

        public Content[] contents;
        /// <summary>
        /// Raw parameter strings kept so that UpdatePlaceHolders can pass them back into
        /// UpdateContent.
        /// </summary>
        protected string[] OptionalParameters;

        [SerializeField] private Transform thisTransform;
        [SerializeField] private Transform canvasTransform;
        [SerializeField] private Transform camReference;

        [SerializeField] private BoxCollider objectRange;
        [SerializeField] private bool enableColliderInWorldSpace = true;
        [SerializeField] private RectTransform canvasRectTransform;
        [SerializeField] private Canvas canvas;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private BoxCollider boxCollider;
        [SerializeField] private RectTransform componentRectTransform;
        public RENDABEXAnnotationObj annotationObj;

        [SerializeField] private DisplayModes displayMode;
        [SerializeField, HideInInspector] private Vector2 screenSpaceSize = new Vector2(600, 600);
        [SerializeField, HideInInspector] private Vector2 worldSpaceSize = new Vector2(600, 600);
        [SerializeField, HideInInspector] private Vector2 worldSpacePivot = new Vector2(0.5f, 0.5f);
        [SerializeField, HideInInspector] private float worldSpaceScale = 0.01f;
        [SerializeField, HideInInspector] private float animationTime = 0.35f;
        [SerializeField, HideInInspector] private AnimationCurve fadingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        /// <summary>
        /// Reference collider sizes; all three at 1 marks "not yet measured", and the first
        /// ColliderAufbauen pass replaces them with real bounds.
        /// </summary>
        private float collStartX = 1f;
        private float collStartY = 1f;
        private float collStartZ = 1f;

        /// <summary>
        /// Stays false until Start runs, so Update does nothing before registration; toggle changes
        /// it at once, before any fade has finished.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// The fade currently running, so a new toggle can stop it before starting another one.
        /// </summary>
        private Coroutine animationRoutine;

        [SerializeField] private bool alwaysFaceCamera;
        [SerializeField] private BillboardAxes billboardAxis;

        public AnnotMultiReference annotMultiReference;
        public bool isMultiReference;
        public RENDABEXWorldToScreenCanvas rendabexWorldToScreenCanvas;
        public RENDABEX_Signal rendabex_Signal;

        public bool hasSignal;
        public Texture TempTex;

        public AnnotReference annotReference;

        public bool abortingDownload;
        public bool closedDownload;

        /// <summary>
        /// Called to fill the panel from content for the first time; subclasses decide how each
        /// content type is shown.
        /// </summary>
        public abstract void SetContent(Content[] _contents, string[] _optionalParameters = null);

        public abstract void UpdateContent(Content[] _contents, string[] _optionalParameters = null);

        /// <summary>
        /// Subscribed to RENDABEXPlaceholderHelper.AssetInfoUpdate while the component is enabled.
        /// </summary>
        public abstract void UpdatePlaceHolders();

        public abstract void DownloadFile();

        public BoxCollider objRange => objectRange;
        public RectTransform CanvasRectTransform => canvasRectTransform;
        public Canvas Canvas => canvas;
        public CanvasGroup CanvasGroup => canvasGroup;
        public BoxCollider BoxCollider => boxCollider;
        public RectTransform ComponentRectTransform => componentRectTransform;

        public bool EnableColliderInWorldSpace
        {
            get => enableColliderInWorldSpace;
            set => enableColliderInWorldSpace = value;
        }

        public DisplayModes DisplayMode => displayMode;
        public Vector2 ScreenSpaceSize => screenSpaceSize;
        public Vector2 WorldSpaceSize => worldSpaceSize;
        public Vector2 WorldSpacePivot => worldSpacePivot;
        public float WorldSpaceScale => worldSpaceScale;
        public bool IsEnabled => isEnabled;

        public bool AlwaysFaceCamera
        {
            get => alwaysFaceCamera;
            set => alwaysFaceCamera = value;
        }

        protected virtual void Awake()
        {
            thisTransform = transform;
        }

        protected virtual void Start()
        {
            // The camera comes from the manager here; SetCamTransform can replace it later, and
            // Update needs it to be set whenever billboarding is active.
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
            // Billboarding runs only for a visible world-space canvas with alwaysFaceCamera set;
            // screen-space overlays need no rotation.
            if (!isEnabled || canvas.renderMode != RenderMode.WorldSpace || !alwaysFaceCamera) return;

            // Vector from the camera to the canvas, so the canvas forward axis ends up pointing
            // along the camera's line of sight.
            var dirToCam = canvasTransform.position - camReference.position;
            var lookRotation = billboardAxis switch
            {
                BillboardAxes.y => Quaternion.LookRotation(Vector3.ProjectOnPlane(dirToCam, Vector3.up)),
                BillboardAxes.xy => Quaternion.LookRotation(dirToCam),
                _ => canvasTransform.rotation
            };

            canvasTransform.rotation = lookRotation;
        }

        protected virtual void OnEnable()
        {
            // The subscription is paired with the removal in OnDisable, so a disabled panel does
            // not refresh its placeholders.
            RENDABEXPlaceholderHelper.AssetInfoUpdate += UpdatePlaceHolders;
        }

        protected virtual void OnDisable()
        {
            RENDABEXPlaceholderHelper.AssetInfoUpdate -= UpdatePlaceHolders;
        }

        /// <summary>
        /// Resolves every content item's OrginalURL through the placeholder helper and writes the
        /// result into Url and ItemReference only where it differs. Returns true if at least one
        /// item changed, false for an empty array; contents must already be assigned.
        /// </summary>
        protected virtual bool CheckContentForPlaceHolders()
        {
            var needsUpdate = false;
            for (var i = 0; i < contents.Length; i++)
            {
                var newURL = RENDABEXPlaceholderHelper.getURLorPlaceholderURL(contents[i].OrginalURL);
                if (string.Compare(newURL, contents[i].Url) == 0) continue;

                contents[i].Url = newURL;
                contents[i].ItemReference = newURL;
                needsUpdate = true;
            }

            return needsUpdate;
        }

        /// <summary>
        /// Downloads button textures one after another for each multi-reference entry with a
        /// non-empty urlButtonImg, so annotMultiReference must be set first, normally by
        /// MultiReferenceDialog. A failed request is only logged and leaves that entry as it was.
        /// </summary>
        public virtual IEnumerator DownloadImages()
        {
            for (var i = 0; i < annotMultiReference.annotRefereces.Count; i++)
            {
                if (annotMultiReference.annotRefereces[i].urlButtonImg != "")
                {
                    var url = annotMultiReference.annotRefereces[i].urlButtonImg;

                    using (var uwr = UnityWebRequestTexture.GetTexture(url))
                    {
                        yield return uwr.SendWebRequest();

                        if (uwr.result != UnityWebRequest.Result.Success)
                        {
                            Debug.Log(uwr.error);
                        }
                        else
                        {
                            // The entry is taken into the annotReference field, given its
                            // compressed texture, and written back into the list at the same
                            // index; the field keeps the last entry that loaded successfully.
                            annotReference = annotMultiReference.annotRefereces[i];
                            annotReference.ImgTexture = DownloadHandlerTexture.GetContent(uwr);
                            annotReference.ImgTexture.Compress(false);
                            annotReference.ImgTexture.Apply();
                            annotMultiReference.annotRefereces[i] = annotReference;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs beside a request and updates the progress dialog once per frame until the request
        /// is done. Setting abortingDownload stops the request, closes the dialog, restores the
        /// cursor and clears the flag. Setting closedDownload only stops the dialog updates.
        /// </summary>
        public virtual IEnumerator downloadProgress(UnityWebRequest req)
        {
            do
            {
                if (abortingDownload)
                {
                    req.Abort();
                    // The yielded bool is not a wait instruction, so the coroutine simply resumes
                    // on a later frame before closing the dialog.
                    yield return req.result == UnityWebRequest.Result.ConnectionError ||
                                 req.result == UnityWebRequest.Result.ProtocolError;
                    RENDABEXDialogManager.Instance.CloseProgressDialog();
                    RENDABEXSingleton<RENDABEXCursorManager>.Instance.fixCursor();
                    abortingDownload = false;
                    yield break;
                }

                if (!closedDownload)
                {
                    RENDABEXDialogManager.Instance.SetProgressDialog(req.downloadProgress, null, null, null);
                }

                yield return new WaitForEndOfFrame();
            } while (!req.isDone);

            yield return req.isDone;
        }

        /// <summary>
        /// Types that do not derive from Component are skipped without notice; the rest are added
        /// to the canvas GameObject in array order.
        /// </summary>
        public void AddComponentsToCanvas(Type[] _componentTypes)
        {
            foreach (var t in _componentTypes)
                if (t.IsSubclassOf(typeof(Component)))
                    canvas.gameObject.AddComponent(t);
        }

        public virtual void Show()
        {
            Toggle(true, animationTime);
        }

        public virtual void Hide()
        {
            Toggle(false, animationTime);
        }

        public virtual void Toggle()
        {
            Toggle(!IsEnabled, animationTime);
        }

        /// <summary>
        /// Common entry point for Show, Hide and Toggle; subclasses override it to add behaviour
        /// around the fade.
        /// </summary>
        internal virtual void Toggle(bool _enable, float _animationTime)
        {
            toggle(_enable, _animationTime);
        }

        /// <summary>
        /// Stops any running fade first, so reversing a fade halfway starts the new one from the
        /// current alpha. A time of about zero switches the canvas object and its interaction at
        /// once without touching alpha.
        /// </summary>
        private void toggle(bool _enable, float _animationTime)
        {
            isEnabled = _enable;
            if (animationRoutine != null)
                StopCoroutine(animationRoutine);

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

        /// <summary>
        /// ScreenSpace centres the component at screenSpaceSize on an overlay and turns the
        /// collider off. WorldSpace scales the canvas by worldSpaceScale, so 600 units at 0.01 give
        /// 6 world units. It also stretches the component to fill the canvas and sets the collider
        /// from enableColliderInWorldSpace.
        /// </summary>
        public void SetDisplayMode(DisplayModes _mode)
        {
            switch (_mode)
            {
                case DisplayModes.ScreenSpace:
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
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
                    componentRectTransform.anchorMin = Vector2.zero;
                    componentRectTransform.anchorMax = Vector2.one;
                    componentRectTransform.sizeDelta = Vector2.zero;
                    boxCollider.enabled = enableColliderInWorldSpace;
                    break;
            }

            // Flipping enabled twice leaves the canvas in its original state, but takes it through
            // one disable and enable cycle after the render mode and layout changes.
            canvas.enabled = !canvas.enabled;
            canvas.enabled = !canvas.enabled;
        }

        /// <summary>
        /// Only stores the flag; it takes effect on the next
        /// SetDisplayMode(DisplayModes.WorldSpace).
        /// </summary>
        public void SetColliderState(bool _state)
        {
            enableColliderInWorldSpace = _state;
        }

        public bool GetColliderState()
        {
            return enableColliderInWorldSpace;
        }

        /// <summary>
        /// Turns the target mesh's local bounds into canvas units at 1000 per mesh unit, uses the
        /// mesh's X and Z extents as canvas width and height, tilts the panel by -90 degrees about
        /// its local X axis, and then builds the collider.
        /// </summary>
        public virtual void SetSize(GameObject _targetRootObject)
        {
            var objDimensions = new Vector3(
                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x -
                 _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x) * 1000,
                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y -
                 _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y) * 1000,
                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z -
                 _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z) * 1000);

            // Each pass divides the dimensions by 10 and multiplies the canvas scale by 10,
            // keeping their product the same. For example, an X extent of 25 becomes 25000, then
            // 2500 with the canvas scale ten times larger.
            while (objDimensions.x > 10000 || objDimensions.y > 10000 || objDimensions.z > 10000)
            {
                objDimensions = new Vector3(objDimensions.x / 10, objDimensions.y / 10, objDimensions.z / 10);
                CanvasRectTransform.transform.localScale = new Vector3(
                    CanvasRectTransform.transform.localScale.x * 10,
                    CanvasRectTransform.transform.localScale.y * 10,
                    CanvasRectTransform.transform.localScale.z * 10);
            }

            CanvasRectTransform.sizeDelta =
                new Vector2(Mathf.Abs(objDimensions.x), Mathf.Abs(objDimensions.z));

            transform.Rotate(-90f, 0f, 0f, Space.Self);

            ColliderAufbauen(objectRange);
        }

        /// <summary>
        /// If a sibling of this object's parent carries OBJTYP metadata containing COLLIDER in any
        /// letter case, that mesh becomes a convex trigger MeshCollider and the method returns.
        /// Otherwise the box collider is sized from the canvas.
        /// </summary>
        public virtual void ColliderAufbauen(BoxCollider _collider)
        {
            if (_collider == null) return;
            {
                Transform colliderMeshes;
                for (var j = 0; j < transform.parent.parent.childCount; j++)
                {
                    colliderMeshes = transform.parent.parent.GetChild(j);
                    foreach (var item in colliderMeshes.gameObject.MetaDataAsDictionaryFromGameObject())
                    {
                        if (item.Key == "OBJTYP" && item.Value.ToUpper().Contains("COLLIDER"))
                        {
                            var cmcollider = _collider.gameObject.AddComponent<MeshCollider>();
                            cmcollider.sharedMesh = colliderMeshes.GetComponent<MeshFilter>().sharedMesh;
                            cmcollider.convex = true;
                            cmcollider.isTrigger = true;
                            _collider.enabled = false;
                            // The collider object is moved under this object's parent and given
                            // the collider mesh's world pose and local scale; the source mesh
                            // object is then hidden.
                            _collider.transform.SetParent(transform.parent);
                            _collider.transform.position = colliderMeshes.transform.position;
                            _collider.transform.rotation = colliderMeshes.transform.rotation;
                            _collider.transform.localScale = colliderMeshes.transform.localScale;
                            colliderMeshes.gameObject.SetActive(false);
                            return;
                        }
                    }
                }
            }

            _collider.GetComponent<RENDABEXColliderTrigger>().normalizeRotation();
            _collider.transform.position = Vector3.zero;
            // The canvas's own BoxCollider, if present, is sized in canvas units with a depth of
            // 1.
            if (CanvasRectTransform.GetComponent<BoxCollider>())
            {
                CanvasRectTransform.GetComponent<BoxCollider>().size = new Vector3(CanvasRectTransform.sizeDelta.x,
                    CanvasRectTransform.sizeDelta.y, 1);
            }

            // Width and height come from sizeDelta times the canvas scale, written to X and Z. Y
            // is the canvas diagonal times Z scale plus 3 / lossyScale.z / 1.82. For example,
            // sizeDelta 300x400 at scale 0.01 gives X 3, Z 4 and Y 5 plus that term.
            _collider.size = new Vector3(CanvasRectTransform.sizeDelta.x * CanvasRectTransform.transform.localScale.x,
                Mathf.Sqrt(CanvasRectTransform.sizeDelta.x * CanvasRectTransform.sizeDelta.x +
                           CanvasRectTransform.sizeDelta.y * CanvasRectTransform.sizeDelta.y) *
                CanvasRectTransform.transform.localScale.z + 3 / transform.lossyScale.z / 1.82f,
                CanvasRectTransform.sizeDelta.y * CanvasRectTransform.transform.localScale.y);

            // The first pass records the resulting world bounds as reference. Later passes
            // multiply by the ratio of reference to current bounds, with the new Y built from the
            // old Z and the new Z from the old Y. Real bounds of exactly 1 on all axes count as a
            // first pass again.
            if (collStartX == 1f && collStartY == 1f && collStartZ == 1f)
            {
                collStartX = _collider.bounds.size.x;
                collStartY = _collider.bounds.size.y;
                collStartZ = Mathf.Sqrt(_collider.bounds.size.x * _collider.bounds.size.x +
                                        _collider.bounds.size.y * _collider.bounds.size.y);
            }
            else
            {
                _collider.size = new Vector3((_collider.size.x * (collStartX / _collider.bounds.size.x)),
                    _collider.size.z * (collStartZ / Mathf.Sqrt(_collider.bounds.size.x * _collider.bounds.size.x +
                                                                _collider.bounds.size.y * _collider.bounds.size.y)),
                    _collider.size.y * (collStartY / _collider.bounds.size.y));
            }


            _collider.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            // After matching this object's position, the collider is lowered by 0.3 world units.
            _collider.transform.Translate(0f, -0.3f, 0f, Space.World);

            // In VR the MeshCollider on the collider object is switched off. Any exception, for
            // example when no MeshCollider is present, is swallowed.
            try
            {
                if (RENDABEXPlatformHelper.IsVR)
                {
                    _collider.gameObject.GetComponent<MeshCollider>().enabled = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the panel as multi-reference and stores the reference list that DownloadImages
        /// reads; the world-to-screen canvas, if assigned, is told to use multiple categories.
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
        /// Fades alpha from its current value to the target using fadingCurve over _animationTime.
        /// Enabling activates the canvas first but allows interaction only after the fade.
        /// Disabling blocks input at once and deactivates the canvas at the end. With 0.35 s, a
        /// timer of 0.175 evaluates the default ease curve at 0.5, giving half alpha.
        /// </summary>
        private IEnumerator animateToggle(bool _enable, float _animationTime)
        {
            var _timer = 0f;
            float _startAlpha = CanvasGroup.alpha;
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

                var _fadingTime = fadingCurve.Evaluate(_timer / _animationTime);
                CanvasGroup.alpha = Mathf.Lerp(_startAlpha, _targetAlpha, _fadingTime);
                yield return null;
            }

            // The loop can stop just short of the target, so the exact final alpha is set here.
            CanvasGroup.alpha = _targetAlpha;

            if (_enable)
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }

            // Clearing the slot marks that no fade is running.
            animationRoutine = null;
        }
    }
}
