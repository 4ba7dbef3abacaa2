/*
 * Runs the lobby's main menu canvas. On start it shows the mobile-only layout when the device
 * check reports a mobile device. Opening options instantiates the options prefab, seeds its
 * character preview from saved player prefs and hides this canvas, which comes back on through the
 * prefab's close callback. Every frame the cursor is unlocked and shown.
 */
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    public class LobbyMenuManager : MonoBehaviour
    {

        [SerializeField]
        private GameObject OptionsUiPrefab;
        [SerializeField]
        private GameObject deviceLayout;

        /// <summary>
        /// Looked up on every access, and null when this object has no Canvas, which the callers
        /// check for.
        /// </summary>
        private Canvas MainCanvas
        {
            get { return GetComponent<Canvas>(); }
        }

        private void Start()
        {
            if (RENDABEXDeviceCheck.GetDevice_Type() == device_Type.Mobile)
            {
                deviceLayout.SetActive(true);
            }
            else
            {
                deviceLayout.SetActive(false);
            }
        }

        public void OpenOptionsUi()
        {
            if (OptionsUiPrefab != null)
            {
                // A new instance is created on each call, and nothing here destroys it.
                GameObject go = GameObject.Instantiate(OptionsUiPrefab);
                if (go.GetComponent<RENDABEXTriggerCharacterEvents>())
                {
                    // These are the same keys and defaults the login panel's UpdateModel uses, so
                    // the preview starts with the color and model index the lobby shows; model
                    // index 0 is used when none is saved.
                    float red = PlayerPrefs.GetFloat("PlayerColorRed", 0.887f);
                    float green = PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f);
                    float blue = PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f);
                    go.GetComponent<RENDABEXTriggerCharacterEvents>().SetCurrentCharacter(PlayerPrefs.GetInt("CharacterGender", 0));

                    go.GetComponent<RENDABEXTriggerCharacterEvents>().SetCurrentColor(new Color(red, green, blue, 1));
                }
                if (MainCanvas != null)
                {
                    MainCanvas.enabled = false;
                }
                RENDABEXManueCanvas canvas = go.GetComponent<RENDABEXManueCanvas>();
                if (canvas != null)
                {
                    canvas.InGameMode = false;
                    // Closing the options menu calls CloseOptions, which turns this canvas back
                    // on.
                    canvas.CloseFunction += CloseOptions;
                }
            }
        }

        public void QuitApplication()
        {
            Application.Quit();
        }

        private void CloseOptions()
        {
            try
            {
                if (MainCanvas != null)
                {
                    MainCanvas.enabled = true;
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Error at Close Options Menu: " + ex.Message);
            }
        }

        void Update()
        {
            // This runs every frame, so anything that locks or hides the cursor while the lobby
            // runs is undone on the next frame.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
