/*
 * Holds the input actions for the head and both hand poses and exposes the most recently enabled
 * manager through the static instance field.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace RENDABEX.i4MEETING.VR.Base
{
    public class RENDABEXControllerActionManager : MonoBehaviour
    {
        public static RENDABEXControllerActionManager instance;
        public InputActionProperty headerPosition;
        public InputActionProperty headerRotation;
        public InputActionProperty LeftHandPosition;
        public InputActionProperty LeftHandRotation;
        public InputActionProperty RightHandPosition;
        public InputActionProperty RightHandRotation;
        void OnEnable()
        {
            // Enabling a second manager immediately destroys the previous component, but not its
            // GameObject, so instance points at the latest one.
            if (instance != null && instance != this)
            {
                DestroyImmediate(instance);
            }
            instance = this;
        }
    }
}
