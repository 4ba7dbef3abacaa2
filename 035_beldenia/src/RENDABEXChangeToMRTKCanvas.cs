/*
 * When XR is enabled, switches this object's Canvas between a screen-space overlay and an MRTK
 * world-space canvas. The world-space canvas can be touched by pointers and placed by a solver
 * that follows the head or a controller. OnEnable picks the mode once; unless stayMRTK is set,
 * FixedUpdate watches the active scene name and repeats the choice whenever it changes. A scene
 * whose name contains "main" gets the overlay. MRTK components are added on the first switch and
 * only enabled or disabled on later ones.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Input.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class RENDABEXChangeToMRTKCanvas : MonoBehaviour
{
    /// <summary>
    /// Sorting order applied in both modes.
    /// </summary>
    [SerializeField] private int _sortingOrder = 1;
    [SerializeField] private int _canvasSizeW = 1920;
    [SerializeField] private int _canvasSizeH = 1080;
    [SerializeField] private Vector3 _changescale = new Vector3(1f, 1f, 1f);
    [SerializeField] private bool resetPosition = true;
    /// <summary>
    /// When false, no SolverHandler is added, and ChangeBack then leaves the canvas in world space
    /// because it only acts when a SolverHandler exists.
    /// </summary>
    [SerializeField] private bool _needSolver = true;
    [SerializeField, Tooltip("only needed for Solver")]
    private float zOffset = 15f;

    //Field for MainMenu (set false)
    [SerializeField]
    private bool changeBack;
    [SerializeField]
    private bool stayMRTK;
    [SerializeField]
    private bool changeLayer;

    //SolverType to change between MainMenu and HMD
    [SerializeField]
    private SolverType solvertype;
    [SerializeField]
    private Vector3 offsetPosition;
    [SerializeField]
    private Vector3 offsetRotation;

    /// <summary>
    /// Name of the scene handled by the last CheckScene; it is null until then, so the first
    /// FixedUpdate runs CheckScene when stayMRTK is false.
    /// </summary>
    private string sceneName;

    //change Solver at runTime
    public void SetSolverType(SolverType type)
    {
        // Only stored; it takes effect the next time ChangeToMRTK runs.
        solvertype = type;
    }

    private void OnEnable()
    {
        if (XRSettings.enabled)
        {
            if (changeBack)
            {
                CheckScene();
            }
            else
            {
                ChangeToMRTK();
            }
        }
    }
    private void FixedUpdate()
    {
        if (!stayMRTK)
        {
            if (sceneName != SceneManager.GetActiveScene().name)
            {
                CheckScene();
            }
        }
    }

    private void CheckScene()
    {
        if (XRSettings.enabled)
        {
            if (SceneManager.GetActiveScene().name.Contains("main"))
            {
                ChangeBack();
            }
            else
            {
                ChangeToMRTK();
            }
        }
        // Recorded even when XR is off, so the check in FixedUpdate runs once per scene change and
        // not on every step.
        sceneName = SceneManager.GetActiveScene().name;
    }

    private void ChangeBack()
    {
        if (gameObject.GetComponent<SolverHandler>())
        {
            if (gameObject.GetComponent<RENDABEXSolverToHead>())
            {
                gameObject.GetComponent<RENDABEXSolverToHead>().enabled = false;
            }
            gameObject.GetComponent<SolverHandler>().enabled = false;
            gameObject.GetComponent<CanvasUtility>().enabled = false;
            gameObject.GetComponent<NearInteractionTouchableUnityUI>().enabled = false;
            Canvas canvasComponent = gameObject.GetComponent<Canvas>();
            canvasComponent.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasComponent.sortingLayerName = "UI";
            if (changeLayer)
            {
                // GetComponentsInChildren includes this object itself but, by default, skips
                // inactive children.
                foreach (Transform t in gameObject.GetComponentsInChildren<Transform>())
                {
                    t.gameObject.layer = LayerMask.NameToLayer("UI");
                }
            }
            canvasComponent.sortingOrder = _sortingOrder;
        }
    }

    private void ChangeToMRTK()
    {
        // Skipped only when the active scene is named exactly "main" and stayMRTK is false.
        if (SceneManager.GetActiveScene().name != "main" || stayMRTK)
        {
            Canvas canvasComponent = gameObject.GetComponent<Canvas>();
            canvasComponent.renderMode = RenderMode.WorldSpace;
            canvasComponent.sortingLayerName = "UI";
            if (changeLayer)
            {
                foreach (Transform t in gameObject.GetComponentsInChildren<Transform>())
                {
                    t.gameObject.layer = LayerMask.NameToLayer("MRTK");
                }
            }
            canvasComponent.sortingOrder = _sortingOrder;
            RectTransform canvasRect = gameObject.GetComponent<RectTransform>();

            // Size in canvas units, 1920 by 1080 by default, then scaled by _changescale.
            canvasRect.sizeDelta = new Vector2(_canvasSizeW, _canvasSizeH);
            canvasRect.localScale = new Vector3(_changescale.x, _changescale.y, _changescale.z);
            if (resetPosition)
            {
                canvasRect.position = Vector3.zero;
            }
            if (!canvasRect.gameObject.GetComponent<CanvasUtility>())
            {
                // VerifyCanvasConfiguration runs only when CanvasUtility is added here; an
                // existing component is just re-enabled.
                canvasRect.gameObject.AddComponent<CanvasUtility>().VerifyCanvasConfiguration();
            }
            else
            {
                canvasRect.gameObject.GetComponent<CanvasUtility>().enabled = true;
            }
            NearInteractionTouchableUnityUI interactableUnityUI;
            if (!canvasRect.gameObject.GetComponent<NearInteractionTouchableUnityUI>())
            {
                interactableUnityUI = canvasRect.gameObject.AddComponent<NearInteractionTouchableUnityUI>();
            }
            else
            {
                interactableUnityUI = canvasRect.gameObject.GetComponent<NearInteractionTouchableUnityUI>();
            }
            interactableUnityUI.EventsToReceive = TouchableEventType.Pointer;
            interactableUnityUI.enabled = true;

            if (_needSolver)
            {
                SolverHandler solverHandler = canvasRect.gameObject.GetComponent<SolverHandler>() ? canvasRect.gameObject.GetComponent<SolverHandler>() : canvasRect.gameObject.AddComponent<SolverHandler>();
                // zOffset is added on top of offsetPosition.z. For example, offsetPosition (0, 0,
                // 0) and zOffset 15 give an additional offset of (0, 0, 15).
                solverHandler.AdditionalOffset = new Vector3(offsetPosition.x, offsetPosition.y, offsetPosition.z + zOffset);
                solverHandler.AdditionalRotation = offsetRotation;
                solverHandler.enabled = true;
                if (solvertype == SolverType.Head)
                {
                    if (!canvasRect.gameObject.GetComponent<RENDABEXSolverToHead>())
                    {
                        canvasRect.gameObject.AddComponent<RENDABEXSolverToHead>();
                    }
                    else
                    {
                        canvasRect.gameObject.GetComponent<RENDABEXSolverToHead>().enabled = true;
                    }
                }
                else
                {
                    if (!canvasRect.gameObject.GetComponent<RENDABEXSolverToControler>())
                    {
                        // Tracked target and handedness are assigned only when the controller
                        // component is first added. A solvertype other than LeftController or
                        // RightController keeps the current handedness.
                        canvasRect.gameObject.AddComponent<RENDABEXSolverToControler>();
                        solverHandler.TrackedTargetType = TrackedObjectType.ControllerRay;
                        if (solvertype == SolverType.LeftController)
                        {
                            solverHandler.TrackedHandedness = global::Microsoft.MixedReality.Toolkit.Utilities.Handedness.Left;
                        }
                        else if (solvertype == SolverType.RightController)
                        {
                            solverHandler.TrackedHandedness = global::Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right;
                        }
                    }
                }
            }
        }
    }
}
