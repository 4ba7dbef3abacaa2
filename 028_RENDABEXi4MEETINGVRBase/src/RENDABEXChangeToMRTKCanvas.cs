/*
 * Switches a UI canvas between screen-space overlay and a world-space canvas positioned by a
 * RENDABEXSolver when running in VR, choosing the mode from the active scene's name. OnEnable
 * picks the first mode. Unless stayMRTK is set, FixedUpdate compares the active scene name with
 * the one CheckScene last recorded and runs the check again when it differs. CheckScene sends
 * scenes whose name contains "main" to ChangeBack and all others to ChangeToMRTK. ChangeToMRTK
 * builds or reuses the solver and keeps it in _solverhandler for the setters and GetSolverType.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.VR.Base;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace RENDABEX.i4MEETING.VR.Base
{
    public class RENDABEXChangeToMRTKCanvas : MonoBehaviour
    {
        [SerializeField] private bool changeBack;
        [SerializeField] private bool stayMRTK;
        [SerializeField] private bool changeLayer;
        [SerializeField] private int _sortingOrder = 1;
        [SerializeField] private int _canvasSizeW = 1920;
        [SerializeField] private int _canvasSizeH = 1080;
        [SerializeField] private Vector3 _changescale = new Vector3(1, 1, 1);
        [SerializeField] private bool resetPosition = true;
        [SerializeField] private bool _needSolver = true;
        /// <summary>
        /// Added to offsetPosition.z only when ChangeToMRTK configures the solver, so
        /// offsetPosition (0, 0, 2) with zOffset 15 gives AdditionalOffset (0, 0, 17).
        /// </summary>
        [Tooltip("only needed for Solver")][SerializeField] private float zOffset = 15;
        [SerializeField] private SolverType solvertype;
        [SerializeField] private Vector3 offsetPosition;
        [SerializeField] private Vector3 offsetRotation;
        public InputActionAsset _actionAsset;
        private RENDABEXSolver _solverhandler;
        private string sceneName;
        /// <summary>
        /// Stores the offset and, if a solver is already attached, passes the value to it as given.
        /// </summary>
        public void SetOffsetPosition(Vector3 value)
        {
            offsetPosition = value;
            if (GetComponent<RENDABEXSolver>()) GetComponent<RENDABEXSolver>().AdditionalOffset = value;
        }

        public void SetOffsetRotation(Vector3 value)
        {
            offsetRotation = value;
            if (GetComponent<RENDABEXSolver>()) GetComponent<RENDABEXSolver>().AdditionalRotation = value;
        }

        public RENDABEXSolver GetSolverType()
        {
            return _solverhandler;
        }

        /// <summary>
        /// The stored type is used again the next time ChangeToMRTK runs, and the live solver is
        /// updated only if one has been assigned.
        /// </summary>
        public void SetSolverType(SolverType type)
        {
            solvertype = type;
            if(_solverhandler!=null) _solverhandler.UpdateSolver(type);
        }

        /// <summary>
        /// Outside VR nothing changes on enable. With changeBack set, the scene name decides the
        /// mode and is recorded; otherwise the world-space setup is tried directly.
        /// </summary>
        private void OnEnable()
        {
            if (RENDABEXPlatformHelper.IsVR)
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
            // sceneName stays null until CheckScene first runs, so if OnEnable went straight to
            // ChangeToMRTK, the first fixed step triggers a scene check.
            if (!stayMRTK && sceneName != SceneManager.GetActiveScene().name)
            {
                CheckScene();
            }
        }

        private void CheckScene()
        {
            if (RENDABEXPlatformHelper.IsVR)
            {
                // This is a substring test, so any scene whose name contains "main" reverts the
                // canvas, while ChangeToMRTK refuses only the exact name "main".
                if (SceneManager.GetActiveScene().name.Contains("main"))
                {
                    ChangeBack();
                }
                else
                {
                    ChangeToMRTK();
                }
            }

            // Recorded even outside VR, so FixedUpdate stops checking until the active scene
            // changes.
            sceneName = SceneManager.GetActiveScene().name;
        }
        
        private void ChangeBack()
        {
            // Canvas settings are restored only when a solver is present, so a canvas that never
            // got one is left as it is.
            if (GetComponent<RENDABEXSolver>())
            {
                GetComponent<RENDABEXSolver>().enabled = false;
                var canvas = GetComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingLayerName = "UI";
                if (changeLayer)
                    foreach (var t in GetComponentsInChildren<Transform>())
                        t.gameObject.layer = LayerMask.NameToLayer("UI");
                canvas.sortingOrder = _sortingOrder;
            }
            Destroy(GetComponent<RENDABEXSolver>());
        }
        
        private void ChangeToMRTK()
        {
            // With stayMRTK set, the canvas goes to world space even in the scene named exactly
            // "main".
            if (SceneManager.GetActiveScene().name != "main" || stayMRTK)
            {
                var canvas = GetComponent<Canvas>();
                canvas.renderMode = RenderMode.WorldSpace;
                canvas.sortingLayerName = "UI";
                if (changeLayer)
                    foreach (var t in GetComponentsInChildren<Transform>())
                        t.gameObject.layer = LayerMask.NameToLayer("MRTK");
                canvas.sortingOrder = _sortingOrder;

                var rectTransform = GetComponent<RectTransform>();
                rectTransform.sizeDelta = new Vector2(_canvasSizeW, _canvasSizeH);
                rectTransform.localScale = new Vector3(_changescale.x, _changescale.y, _changescale.z);

                if (resetPosition)
                {
                    rectTransform.position = Vector3.zero;
                }

                if (_needSolver)
                {
                    // Reuses an attached solver or adds one, so repeated calls do not stack
                    // components.
                    _solverhandler = rectTransform.gameObject.GetComponent<RENDABEXSolver>() ? rectTransform.gameObject.GetComponent<RENDABEXSolver>() : rectTransform.gameObject.AddComponent<RENDABEXSolver>();
                    _solverhandler.AdditionalOffset = new Vector3(offsetPosition.x, offsetPosition.y, offsetPosition.z + zOffset);
                    _solverhandler.AdditionalRotation = offsetRotation;
                    _solverhandler.RootObject = _solverhandler.transform.root;
                }
                else
                {
                    // Without _needSolver, only a solver that is already attached is picked up,
                    // and this may be null.
                    _solverhandler = GetComponent<RENDABEXSolver>();
                }

                if (_solverhandler!=null)
                {
                    _solverhandler.UpdateSolver(solvertype); 
                }
            }
        }
    }
}
