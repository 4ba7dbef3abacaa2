/*
 * On scene load, removes the objects and components of whichever input setup the current mode does
 * not use. When XR is enabled, it spawns the VR canvas in the "main" scene, then removes the
 * rewiredInputManager object, the camera's Input System UI module and every listed
 * GameObjectsDeleteOnVR entry. Otherwise, it removes the Mixed Reality Toolkit objects and the
 * camera's gaze, MRTK input, UI input and event system components. Every removal goes through one
 * helper that skips nulls.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using UnityEngine.SceneManagement;

public class RENDABEXPlattformManager : MonoBehaviour
{
    [SerializeField]
    private GameObject vrCanvas;
    [SerializeField]
    private GameObject rewiredInputManager;
    [SerializeField]
    private GameObject MixedRealityToolkit;
    [SerializeField]
    private GameObject MixedRealitySceneContent;
    [SerializeField]
    private GameObject[] GameObjectsDeleteOnVR;

    private void Awake()
    {
        // Camera.main is null when no camera is tagged MainCamera, so the null is passed on for
        // the helper to skip.
        var mainCamera = Camera.main != null ? Camera.main.gameObject : null;
        if (XRSettings.enabled)
        {
            if (SceneManager.GetActiveScene().name == "main" && vrCanvas != null)
            {
                // Only the scene named "main" gets a canvas instance, so other XR scenes get none.
                Instantiate(vrCanvas);
            }

            RENDABEXDestory(rewiredInputManager);
            RENDABEXDestory(mainCamera != null ? mainCamera.GetComponent<InputSystemUIInputModule>() : null);

            foreach(var obj in GameObjectsDeleteOnVR)
            {
                RENDABEXDestory(obj);
            }
        }
        else
        {
            RENDABEXDestory(MixedRealityToolkit);
            RENDABEXDestory(MixedRealitySceneContent);
            if (mainCamera != null)
            {
                RENDABEXDestory(mainCamera.GetComponent<GazeProvider>());
                RENDABEXDestory(mainCamera.GetComponent<MixedRealityInputModule>());
                RENDABEXDestory(mainCamera.GetComponent<InputSystemUIInputModule>());
                RENDABEXDestory(mainCamera.GetComponent<EventSystem>());
            }
        }

    }

    /// <summary>
    /// Unity's overloaded == also treats already destroyed objects as null, so those are skipped.
    /// DestroyImmediate removes the object at once rather than at the end of the frame.
    /// </summary>
    void RENDABEXDestory(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        DestroyImmediate(obj);
    }
}
