using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Common
{
    /// <summary>
    /// In VR, points the canvas at the UIRaycastCamera so world-space UI raycasts use it.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CSGVRCanvasHelper : MonoBehaviour
    {
        Canvas canvas;

        // Start is called before the first frame update
        void Start()
        {
            canvas = GetComponent<Canvas>();
            if(canvas != null && RENDABEXPlatformHelper.IsVR)
            {
                var camera = GameObject.Find("UIRaycastCamera");
                // If that camera is missing, the canvas keeps its current worldCamera.
                if (camera != null)
                    canvas.worldCamera = camera.GetComponent<Camera>();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
