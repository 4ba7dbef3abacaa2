using Mirror;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.InputSystem.XR;

namespace RENDABEX.i4MEETING.VR.Common
{
    /// <summary>
    /// Add this Script to the player. Is getting the camera and makes it a child of the player. This script also starts the tracking calculation(see VR SDK)
    /// </summary>
    public class RENDABEXGetCameraSetup : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // Only in VR, and only by the local player, is the main camera moved under this
            // object, keeping its local pose, and its TrackedPoseDriver enabled so head tracking
            // drives it.
            if (RENDABEXPlatformHelper.IsVR && GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                Camera.main.transform.SetParent(transform, false);
                Camera.main.GetComponent<TrackedPoseDriver>().enabled = true;
            }
        }
    }
}
