/*
 * Spawns a controller model under each hand transform and copies the chosen layout's animation and
 * offset values onto it. The layout is picked from a serialized list by hand and by the connected
 * device's manufacturer. Device connect and disconnect events drive the models: any connect fills
 * in whichever hand is still missing, and any disconnect removes both. Per-hand flags record which
 * models exist, so repeated calls do not spawn duplicates. The most recently awakened instance is
 * published as a static for other code.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace RENDABEX.i4MEETING.VR.Base
{
    public class CSGXROrigin : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. A later instance takes over, and the earlier instance's component is
        /// destroyed at once.
        /// </summary>
        public static CSGXROrigin instance;
        /// <summary>
        /// GetCurrentController searches this in array order, so the first matching entry wins when
        /// two fit.
        /// </summary>
        [SerializeField] private RENDABEXControllerLayout[] controllerLayouts;
        [SerializeField] private Transform leftController;
        public Transform LeftController { get { return leftController; } }
        [SerializeField] private Transform rightController;
        public Transform RightController { get { return rightController; } }
        private GameObject LeftControllerModel;
        private GameObject RightControllerModel;
        /// <summary>
        /// Each flag is set only after its model is fully configured and is cleared on disconnect.
        /// AddControllerModel returns early while it is set.
        /// </summary>
        private bool isCreatedLeftC, isCreatedRightC;

        void Awake()
        {
            if (instance != null)
            {
                DestroyImmediate(instance);
            }
            instance = this;
        }

        void Start()
        {
            // This is a case-sensitive substring test, so a scene named "main_lobby" skips the
            // initial spawn here. Models then appear only through a connect event or
            // UpdateControllerModels.
            if (!SceneManager.GetActiveScene().name.Contains("main"))
            {
                InputDevices.deviceConnected += InputDevices_deviceConnected;
                InputDevices.deviceDisconnected += InputDevices_deviceDisconnected;

                AddControllerModel(XRNode.LeftHand);
                AddControllerModel(XRNode.RightHand);
            }
        }

        private void OnEnable()
        {
            InputDevices.deviceConnected += InputDevices_deviceConnected;
            InputDevices.deviceDisconnected += InputDevices_deviceDisconnected;
        }

        private void OnDisable()
        {
            InputDevices.deviceConnected -= InputDevices_deviceConnected;
            InputDevices.deviceDisconnected -= InputDevices_deviceDisconnected;
        }

        private void OnDestroy()
        {
            InputDevices.deviceConnected -= InputDevices_deviceConnected;
            InputDevices.deviceDisconnected -= InputDevices_deviceDisconnected;
        }

        /// <summary>
        /// Simulates a disconnect and then a connect, each after a ten-second wait. The handlers
        /// ignore their argument, so an empty InputDevice serves.
        /// </summary>
        private IEnumerator reconnectController()
        {
            yield return new WaitForSeconds(10);
            Debug.Log("disconnecting");
            InputDevices_deviceDisconnected(new InputDevice());

            yield return new WaitForSeconds(10);
            Debug.Log("connecting");
            InputDevices_deviceConnected(new InputDevice());
        }

        /// <summary>
        /// The connected device is not inspected. Every connect retries whichever hand lacks a
        /// model, which also covers a hand whose layout lookup failed earlier.
        /// </summary>
        private void InputDevices_deviceConnected(InputDevice obj)
        {
            if (!isCreatedLeftC)
            {
                AddControllerModel(XRNode.LeftHand);
            }
            if (!isCreatedRightC)
            {
                AddControllerModel(XRNode.RightHand);
            }

        }

        /// <summary>
        /// Removes both hands' models on any disconnect, whichever device left. Destroy is deferred
        /// to the end of the frame, so clearing the flag lets a connect in the same frame spawn a
        /// new model beside the one still being destroyed.
        /// </summary>
        private void InputDevices_deviceDisconnected(InputDevice obj)
        {
            if (isCreatedLeftC && leftController.childCount > 0 && LeftControllerModel != null)
            {
                Destroy(LeftControllerModel);
                isCreatedLeftC = false;
            }
            if (isCreatedRightC && rightController.childCount > 0 && RightControllerModel != null)
            {
                Destroy(RightControllerModel);
                isCreatedRightC = false;
            }
        }

        /// <summary>
        /// Only creates a missing model; it does not replace a model already present for that hand.
        /// </summary>
        public void UpdateControllerModels(XRNode node)
        {
            AddControllerModel(node);
        }

        private void AddControllerModel(XRNode device)
        {
            // Other XR nodes, such as the head, are ignored.
            if (device == XRNode.LeftHand || device == XRNode.RightHand)
            {
                RENDABEXControllerLayout currentController;
                if (device == XRNode.LeftHand)
                {
                    if (isCreatedLeftC)
                    {
                        return;
                    }
                    currentController = GetCurrentController(XRNode.LeftHand);
                    //cant find LeftHand controller
                    if (currentController == null)
                    {
                        return;
                    }
                    // The layout change is announced before the model is instantiated.
                    RENDABEXControllerEvent.ControlerLayoutChange(XRNode.LeftHand, currentController);
                    LeftControllerModel = Instantiate(currentController.ControlerModel, leftController);

                    // The prefab root must carry RENDABEXControllerAnimation, or cc is null and
                    // these assignments throw.
                    var cc = LeftControllerModel.GetComponent<RENDABEXControllerAnimation>();
                    cc.gripAnimationStartRotation = currentController.GripAnimationStartRotation;
                    cc.gripAnimationEndRotation = currentController.GripAnimationEndRotation;
                    cc.selectAnimationStartRotation = currentController.SelectAnimationStartRotation;
                    cc.selectAnimationEndRotation = currentController.SelectAnimationEndRotation;
                    cc.AbuttonStartPosition = currentController.AbuttonStartPosition;
                    cc.BbuttonStartPosition = currentController.BbuttonStartPosition;
                    cc.buttonEndPosition = currentController.ButtonEndPosition;

                    // The offsets go on the prefab root's first child, so the prefab needs at
                    // least one child or GetChild throws.
                    var modelObj = cc.transform.GetChild(0);
                    modelObj.transform.localPosition = currentController.ControllerPositionOffset;
                    modelObj.transform.localRotation = Quaternion.Euler(currentController.ControllerRotationOffset);
                    // Set last, so a failure above leaves the flag false and a later connect tries
                    // again.
                    isCreatedLeftC = true;
                }
                if (device == XRNode.RightHand)
                {
                    if (isCreatedRightC)
                    {
                        return;
                    }
                    currentController = GetCurrentController(XRNode.RightHand);
                    if (currentController == null)
                    {
                        return;
                    }
                    RENDABEXControllerEvent.ControlerLayoutChange(XRNode.RightHand, currentController);
                    RightControllerModel = Instantiate(currentController.ControlerModel, rightController);

                    // Same steps as the left hand, using the right-hand transform, model field and
                    // flag.
                    var cc = RightControllerModel.GetComponent<RENDABEXControllerAnimation>();
                    cc.gripAnimationStartRotation = currentController.GripAnimationStartRotation;
                    cc.gripAnimationEndRotation = currentController.GripAnimationEndRotation;
                    cc.selectAnimationStartRotation = currentController.SelectAnimationStartRotation;
                    cc.selectAnimationEndRotation = currentController.SelectAnimationEndRotation;
                    cc.AbuttonStartPosition = currentController.AbuttonStartPosition;
                    cc.BbuttonStartPosition = currentController.BbuttonStartPosition;
                    cc.buttonEndPosition = currentController.ButtonEndPosition;

                    var modelObj = cc.transform.GetChild(0);
                    modelObj.transform.localPosition = currentController.ControllerPositionOffset;
                    modelObj.transform.localRotation = Quaternion.Euler(currentController.ControllerRotationOffset);
                    isCreatedRightC = true;
                }
            }
        }

        public RENDABEXControllerLayout GetCurrentController(XRNode device)
        {
            InputDevice inputDevice = UnityEngine.XR.InputDevices.GetDeviceAtXRNode(device);
            // A null manufacturer or an empty layout list yields no layout, so AddControllerModel
            // spawns nothing for that hand.
            if (inputDevice.manufacturer == null || controllerLayouts.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < controllerLayouts.Length; i++)
            {
                // Matches when the layout name contains the manufacturer string. For example,
                // manufacturer "VendorX" picks a layout named "VendorX Touch" with the same hand.
                // The test is case-sensitive.
                if (controllerLayouts[i].deviceType == device && controllerLayouts[i].Name.Contains(inputDevice.manufacturer))
                {
                    return controllerLayouts[i];
                }
            }
            // This fallback takes the first layout for this hand, or null when there is none.
            for (int i = 0; i < controllerLayouts.Length; i++)
            {
                if (controllerLayouts[i].deviceType == device)
                {
                    return controllerLayouts[i];
                }
            }
            return null;
        }
    }
}
