using System.Collections;
using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Base
{

    /// <summary>
    ///  RENDABEXSolver moves and orientates the associated game object based off of its device type. <para/>
    ///  -LeftController / RightController: Move and Orientate to the given controller.<para/>
    ///  -Head: Move and Orientate towards camera.<para/>
    ///  -Otherwise: Move and Orientate to the XR origin.
    /// </summary>
    public class RENDABEXSolver : MonoBehaviour
    {
        /*
        -----------------------------------------------------------
                        Constraint Offset properties
                            For Solver Objects
        -----------------------------------------------------------
        */

        /// <summary>
        /// Position offset to apply for solver's object or UI <para/>
        /// z = depth. y = height (up/down). x = horizontal (left/right).
        /// </summary>
        [SerializeField] private Vector3 positionOffset;


        //The temp vector for updating solver object
        Vector3 position;
        Vector3 oldPosition;


        /// <summary>
        /// Rotation Offset to apply <para/>
        /// x = pitch (up/down, magnitude of rotation). y = yaw (left/right, magnitude of rotation). z = roll (tilting)
        /// </summary>
        [SerializeField] private Vector3 rotationOffset;

        //The temp value for updating solver object
        Quaternion rotation;

        [SerializeField] Transform rootObject;
        public Transform RootObject
        {
            set { rootObject = value; }
            get { return rootObject; }
        }

        /*
        ------------------------------------------------------
                        Setter options
        ------------------------------------------------------
        */

        /// <summary>
        /// What the solver uses to help orientate the object.
        /// </summary>
        [SerializeField]
        private SolverType deviceType;

        [SerializeField] private float maxDistance;

        /// <summary>
        /// The position offset. (Does not alter over time)
        /// </summary>
        public Vector3 AdditionalOffset
        {
            get
            {
                return positionOffset;
            }
            set { positionOffset = value; }
        }
        /// <summary>
        /// The rotation offset. (Does not alter over time)
        /// </summary>
        public Vector3 AdditionalRotation
        {
            get
            {
                return rotationOffset;
            }
            set { rotationOffset = value; }
        }


        public void UpdateSolver(SolverType type)
        {
            deviceType = type;
        }


        public float MaxDistance
        {
            set { maxDistance = value; }
        }

        public float speed = 1;

        private void Update()
        {
            // Rotation must be applied first, because the position offset below is built from this
            // object's own axes, which that rotation has just set.
            OnRotationPropertyUpdate();
            OnPositionPropertyUpdate();
        }

        public void OnRotationPropertyUpdate()
        {

            switch (deviceType)
            {
                case SolverType.LeftController:
                    rotation = CSGXROrigin.instance.LeftController.rotation;
                    break;
                case SolverType.RightController:
                    rotation = CSGXROrigin.instance.RightController.rotation;
                    break;
                case SolverType.Head:
                    rotation = Camera.main.transform.rotation;
                    break;
                default:
                    rotation = CSGXROrigin.instance.transform.rotation;
                    break;
            }

            // Multiplying on the right applies the offset in the source's local space.
            rotation = rotation * Quaternion.Euler(rotationOffset);

            gameObject.transform.rotation = rotation;
            
        }

        private bool isLerping = false;

        private void OnDisable()
        {
            // Coroutines stop when the object is disabled, so let the next Update start a new chain.
            isLerping = false;
        }

        public void OnPositionPropertyUpdate()
        {
            switch (deviceType)
            {
                case SolverType.LeftController:
                    position = CSGXROrigin.instance.LeftController.position;
                    break;
                case SolverType.RightController:
                    position = CSGXROrigin.instance.RightController.position;
                    break;
                case SolverType.Head:
                    position = Camera.main.transform.position;
                    break;
                default:
                    position = CSGXROrigin.instance.transform.position;
                    break;
            }

            // The offset follows the object's rotated axes, including rotationOffset, not world
            // axes.
            position += transform.right * positionOffset.x;
            position += transform.up * positionOffset.y;
            position += transform.forward * positionOffset.z;

            // A zero maxDistance snaps the object to the target every frame.
            if (maxDistance == 0)
            {
                transform.position = position;
            }
            else
            {
                // Only one MoveTowards chain runs at a time; later frames just refresh the target
                // position until it ends.
                if (!isLerping)
                {
                    isLerping = true;
                    StartCoroutine(MoveTowards());
                }
            }
        }

        IEnumerator MoveTowards()
        {
            // Waiting one frame lets Update refresh the target position before it is measured.
            yield return null;
            // Trailing only starts once the target is at least maxDistance from where the object
            // last settled, so small movements leave it still.
            if (Vector3.Distance(oldPosition, position) >= maxDistance)
            {
                // Step length grows with the square of the distance from the last rest point. For
                // example, a distance of 2, speed 1 and a frame of 0.02 s give 2² × 1 × 0.02 =
                // 0.08 units this frame.
                Vector3 temp = Vector3.MoveTowards(transform.position, position, Mathf.Pow(Vector3.Distance(oldPosition, position),2) * speed * Time.deltaTime);
                // Within 0.25 units the chain stops without taking the step, and the rest point is
                // recorded for the next distance check.
                if (Vector3.Distance(position, temp) < 0.25f)
                {
                    if (isLerping)
                    {
                        oldPosition = temp;
                        isLerping = false;
                    }
                }
                else
                {
                    transform.position = temp;
                    // Each pass starts the next, giving one step per frame until the object is
                    // close enough.
                    StartCoroutine(MoveTowards());
                }

            }
            else
            {
                isLerping = false; 
            }
        }
    }
}
