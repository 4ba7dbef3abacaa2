/*
 * Enables two input actions and reads their values when they are performed. Teleport moves
 * xrOrigin to where the tail of a parabolic line hits the masked layers.
 */
using UnityEngine.InputSystem;
using UnityEngine;
using RENDABEX.i4MEETING.VR.Base;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXActionToDebug : MonoBehaviour
    {
        public InputActionReference action;
        public LineRenderer parabolicLineRenderer;
        public GameObject xrOrigin;
        public LayerMask mask;
        public RENDABEXControllerLayout layout;


        private bool teleportStarted;
        private Vector3 ziel;


        void Start()
        {
            // Without action nothing is enabled, including the trigger action on layout.
            if (action == null)
                return;

            layout.TriggerValue.action.Enable();
            layout.TriggerValue.action.performed += ctx =>
            {
                if (ctx.control != null)
                {
                    float val = ctx.action.ReadValue<float>();
                }
            };

            action.action.Enable();
            action.action.performed += ctx =>
            {
                InputControl control = ctx.control;
                if (control != null)
                {
                    Vector3 daten = action.action.ReadValue<Vector3>();
                }
            };
        }

        /// <summary>
        /// Disposes the finished rebinding operation it is handed.
        /// </summary>
        private void RebindComplete(InputActionRebindingExtensions.RebindingOperation operattion)
        {
            operattion.Dispose();
        }

        public void Teleport()
        {
            // Needs at least three points. The last two points form the final segment: with 20
            // points, indices 18 and 19 are used, and the ray runs from the first toward the
            // second for up to 10 units, against mask only.
            if(parabolicLineRenderer.positionCount > 2)
            {
                Vector3 start = parabolicLineRenderer.GetPosition(parabolicLineRenderer.positionCount - 2);
                Vector3 dest = parabolicLineRenderer.GetPosition(parabolicLineRenderer.positionCount - 1);
                RaycastHit target;
                if(Physics.Raycast(start, dest - start, out target, 10, mask))
                {
                    // The origin is placed at the hit point itself, with no height offset.
                    xrOrigin.transform.position = target.point;
                }
                else
                {
                    Debug.Log("nothing hit");
                }
            }
        }
    }
}
