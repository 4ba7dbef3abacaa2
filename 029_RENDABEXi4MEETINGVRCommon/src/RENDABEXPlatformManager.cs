/*
 * Strips input and UI components that do not fit the current platform as the scene wakes, and does
 * nothing on a server. In VR it spawns vrCanvas in the scene named main. It also removes
 * rewiredInputManager, the main camera's input module and EventSystem, and every object in
 * GameObjectsDeleteOnVR. On other platforms, only the camera's two components are removed.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;

namespace RENDABEX.i4MEETING.VR.Common
{
    /// <summary>
    /// Script to deactivate inputsystem in VR
    /// </summary>
    public class RENDABEXPlatformManager : MonoBehaviour
    {
        [SerializeField] GameObject vrCanvas;
        [SerializeField] GameObject rewiredInputManager; // Deletes the rewired input manager in vr mode
        [SerializeField] GameObject[] GameObjectsDeleteOnVR;

        void Awake()
        {
            if (RENDABEXPlatformHelper.IsServerPlatform)
                return;

            // Camera.main is read once; outside VR, a missing main camera skips the cleanup.
            var cameraMain = Camera.main != null ? Camera.main.gameObject : null;
            if (RENDABEXPlatformHelper.IsVR)
            {
                if (SceneManager.GetActiveScene().name == "main" && vrCanvas != null)
                        Instantiate(vrCanvas);

                RENDABEXDestory(rewiredInputManager);
                RENDABEXDestory(cameraMain.GetComponent<InputSystemUIInputModule>());
                RENDABEXDestory(cameraMain.GetComponent<UnityEngine.EventSystems.EventSystem>());

                foreach (GameObject obj in GameObjectsDeleteOnVR)
                    RENDABEXDestory(obj);
            }
            else if (cameraMain != null)
            {
                RENDABEXDestory(cameraMain.GetComponent<InputSystemUIInputModule>());
                RENDABEXDestory(cameraMain.GetComponent<UnityEngine.EventSystems.EventSystem>());
            }
        }

        /// <summary>
        /// DestroyImmediate removes the object during Awake, before other scripts' Start can find
        /// it; null entries are skipped.
        /// </summary>
        private void RENDABEXDestory(Object obj)
        {
            if (obj == null)
                return;
            DestroyImmediate(obj);
        }
    }
}
