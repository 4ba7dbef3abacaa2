/*
 * Adapts the scene to the platform during Awake. On Windows with XR enabled, it spawns vrCanvas in
 * the Main scene and removes the object in rewiredInputManager. On Windows without XR, and on
 * every other platform, it removes the Mixed Reality Toolkit root and scene content objects.
 * Afterwards, on every platform, it strips the MRTK gaze provider, the MRTK input module and the
 * EventSystem from the main camera.
 */
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;
using UnityEngine.SceneManagement;
using XRCore = UnityEngine.XR.XRSettings;

public class RENDABEXForVR : MonoBehaviour
{
    [SerializeField] private GameObject vrCanvas;
    [SerializeField] private GameObject rewiredInputManager;
    [SerializeField] private GameObject MixedRealityToolkit;
    [SerializeField] private GameObject MixedRealitySceneContent;
    private void Awake()
    {
        switch (Application.platform)
        {
            
                // Windows editor and Windows player share one branch, and only there does the XR
                // setting decide what is kept.
                case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                
                if (XRCore.enabled)
                {
                    // The canvas is spawned only in the scene named Main, so other scenes get no
                    // canvas from this code.
                    if (SceneManager.GetActiveScene().name == "Main")
                    {
                        Instantiate(vrCanvas);
                    }
                    // These null checks allow the serialized references to be left empty in scenes
                    // that lack the objects.
                    if (rewiredInputManager != null)
                    {
                        Destroy(rewiredInputManager);
                    }
                }
                else
                {
                    if (MixedRealityToolkit != null)
                    {
                        Destroy(MixedRealityToolkit);
                    }
                    if (MixedRealitySceneContent != null)
                    {
                        Destroy(MixedRealitySceneContent);
                    }
                }
                break;

            default:

                if (MixedRealityToolkit != null)
                {
                    Destroy(MixedRealityToolkit);
                }
                if (MixedRealitySceneContent != null)
                {
                    Destroy(MixedRealitySceneContent);
                }
               
                break;
        }


                   
        // This camera cleanup runs on every platform and XR state, including the branch that keeps
        // MRTK. It is skipped when no camera is tagged MainCamera.
        GameObject MainCamera = Camera.main != null ? Camera.main.gameObject : null;
        if (MainCamera != null)
        {
            if (MainCamera.GetComponent<Microsoft.MixedReality.Toolkit.Input.GazeProvider>() != null)
            { 
                Destroy(MainCamera.GetComponent<Microsoft.MixedReality.Toolkit.Input.GazeProvider>());
            }
            if (MainCamera.GetComponent<Microsoft.MixedReality.Toolkit.Input.MixedRealityInputModule>() != null)
            {
                Destroy(MainCamera.GetComponent<Microsoft.MixedReality.Toolkit.Input.MixedRealityInputModule>());
            }
            if (MainCamera.GetComponent<UnityEngine.EventSystems.EventSystem>() != null)
            {
                Destroy(MainCamera.GetComponent<UnityEngine.EventSystems.EventSystem>());
            }           
        }       
    }
}
