using UnityEngine;
using System.Runtime;
using System.Runtime.CompilerServices;

/// <summary>
/// Start relies on a Canvas being present on the same object.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class CSGVRCanvasHelper : MonoBehaviour
{
    private Canvas canvas;
    
    // Start is called before the first frame update
    void Start()
    {
        canvas = GetComponent<Canvas>();
        // In XR the canvas receives UI rays from the camera named UIRaycastCamera; without that
        // object the camera is left unchanged.
        if(canvas != null && UnityEngine.XR.XRSettings.enabled)
        {
            GameObject rayCamera = GameObject.Find("UIRaycastCamera");
            if(rayCamera != null)
            {
                canvas.worldCamera = rayCamera.GetComponent<Camera>();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
