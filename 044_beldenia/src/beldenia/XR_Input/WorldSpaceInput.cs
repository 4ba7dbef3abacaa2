/*
 * Casts a physics ray from this object into colliders on the UI layer mask. It turns the hit point
 * into a screen position for VR_InputSystem and reports the ray segment through OnGUIPointing.
 * Select stores the raw button value and registers this pointer. evaluateSelectState turns that
 * value into one-frame down and up edges, with hold and standby in between. While the button is
 * held and the ray leaves the collider, the position keeps following the plane of the last hit
 * object so a drag continues.
 */
using UnityEngine;
using UnityEngine.UI;

namespace beldenia.XR_Input
{
    public class WorldSpaceInput : MonoBehaviour
    {
        [SerializeField]
        private LayerMask uiLayerMask = 1 << 5;
        private VR_InputSystem.PointerStates pointerState;
        private Transform thisTransform;


        public VR_InputSystem.PointerStates State { get => pointerState; }
        public GraphicRaycaster TargetRaycaster { get => targetRaycaster; }

        private GraphicRaycaster targetRaycaster;
        private Collider targetCollider;
        private Transform targetTransform;

        private bool selectIsActive;
        /// <summary>
        /// Button value from the previous frame, compared with selectIsActive to detect edges.
        /// </summary>
        private bool selectIsActive_temp;

        [SerializeField]
        private bool debugMode;
        [SerializeField]
        private Transform debugIntersection;

        public event System.Action<bool, Vector3, Vector3> OnGUIPointing;

        private void Awake()
        {
            thisTransform = base.transform;
        }

        private void Update()
        {
            // State is updated first so it matches this frame's Select input before the position
            // is reported.
            evaluateSelectState();

            RaycastHit _hit;
            if (
                Physics.Raycast(thisTransform.position, thisTransform.forward, out _hit, Mathf.Infinity, uiLayerMask)
               )
            {
                Debug.DrawRay(base.transform.position, thisTransform.forward.normalized * _hit.distance, Color.red);

                targetTransform = _hit.collider.transform;
                setTargetRaycaster(_hit.collider);

                applyInputPosition(_hit.point);

                OnGUIPointing?.Invoke(true, thisTransform.position, _hit.point);
            }
            else if (pointerState == VR_InputSystem.PointerStates.hold && targetTransform && calculateIntersection(targetTransform, thisTransform.position, thisTransform.forward, out var _intersection))
            {
                // During a hold off the collider, the plane of the last hit transform stands in
                // for the collider, so the drag position keeps moving.
                applyInputPosition(_intersection);
                OnGUIPointing?.Invoke(true, thisTransform.position, _intersection);
            }
            else
            {
                // On a miss _hit keeps its default value, so its collider is null and the target
                // raycaster is cleared.
                setTargetRaycaster(_hit.collider);
                VR_InputSystem.SetMousePresent(false);

                Debug.DrawRay(base.transform.position, base.transform.TransformDirection(Vector3.forward) * 1000, Color.white);

                if (debugIntersection)
                {
                    debugIntersection.gameObject.SetActive(false);
                }
                OnGUIPointing?.Invoke(false, Vector3.zero, Vector3.zero);
            }
        }

        private void evaluateSelectState()
        {
            // A change from false to true gives down and from true to false gives up, each for one
            // frame. An unchanged true gives hold and an unchanged false gives standby.
            if (selectIsActive != selectIsActive_temp)
            {
                if (selectIsActive)
                {
                    pointerState = VR_InputSystem.PointerStates.down;
                }
                else
                {
                    pointerState = VR_InputSystem.PointerStates.up;
                }
            }
            else
            {
                if (selectIsActive)
                {
                    pointerState = VR_InputSystem.PointerStates.hold;
                }
                else
                {
                    pointerState = VR_InputSystem.PointerStates.standby;
                }
            }

            selectIsActive_temp = selectIsActive;
        }

        private void applyInputPosition(Vector3 _point)
        {
            VR_InputSystem.SetMousePresent(true);
            // The hit point is converted to screen coordinates because the input module and
            // GraphicRaycaster work in screen space; the manager's camera does the projection.
            VR_InputSystem.SetMousePosition(XR_MediaAnnotations.XR_AnnotationManager.MainCamera.WorldToScreenPoint(_point));

            if (debugIntersection)
            {
                debugIntersection.position = _point;
                debugIntersection.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Compute intersection of a line and a plane.
        /// </summary>
        /// <returns>True if line intersects with plane and False otherwise.</returns>
        private bool calculateIntersection(Transform _plane, Vector3 _lineStart, Vector3 _lineDirection, out Vector3 _intersection)
        {
            // The plane passes through the transform's position, with a normal opposite its
            // forward.
            Vector3 _planeNormal = -_plane.forward;

            float _dot = Vector3.Dot(_lineDirection, _planeNormal);

            if (Mathf.Approximately(_dot, 0))
            {
                _intersection = Vector3.zero;
                return false;
            }

            // Example: a line from the origin along +z meets a plane at (0, 0, 2) facing +z. The
            // normal is (0, 0, -1), the dot is -1, the numerator is -2, so the distance is 2 and
            // the point is (0, 0, 2).
            float _distance = Vector3.Dot(_plane.position - _lineStart, _planeNormal) / _dot;

            // The caller passes a transform's forward, which has unit length, so the normalized
            // direction times _distance lands on the plane.
            _intersection = _lineStart + ((_lineDirection).normalized * _distance);
            Debug.DrawLine(thisTransform.position, _intersection, Color.green);

            return true;
        }

        private void setTargetRaycaster(Collider _collider)
        {
            if (!_collider)
            {
                targetCollider = null;
                targetRaycaster = null;
                return;
            }

            // The GraphicRaycaster lookup runs only when the hit collider changes. A collider
            // without one leaves targetRaycaster null.
            if (_collider != targetCollider)
            {
                targetCollider = _collider;
                targetRaycaster = _collider.gameObject.GetComponent<GraphicRaycaster>();
            }
        }

        public void Select(bool _isSelecting)
        {
            // Each call makes this the pointer that VR_InputSystem follows.
            VR_InputSystem.SetPointer(this);
            selectIsActive = _isSelecting;
        }
    }
}
