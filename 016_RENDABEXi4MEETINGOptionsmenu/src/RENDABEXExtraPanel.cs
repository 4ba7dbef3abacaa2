/*
 * Syncs three option toggles with the scene and with saved preferences when the panel opens. When
 * the toggle handlers are called, it applies and saves the changes. The ground toggle follows the
 * renderer of the object tagged "Floor". The minimap and how-to toggles read saved integers, where
 * 1 means on.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXExtraPanel : MonoBehaviour {
        [SerializeField] private Toggle groundToggle;
        [SerializeField] private Toggle minimapToggle;
        [SerializeField] private Toggle howToToggle;

        void OnEnable() {
            SetGroundToggle();
            SetMiniMapState();
            SetHowToToggle();
        }

        private void SetHowToToggle() {
            //Enable HowTo only if Desktop mode active
            if (!RENDABEXPlatformHelper.IsDesktopPlatform || RENDABEXPlatformHelper.IsVR) {
                // Outside desktop, or in VR, the toggle is hidden and its saved state is never
                // read.
                howToToggle.gameObject.SetActive(false);
                return;
            }

            // The defaults differ: how-to starts on (1) when nothing is saved, while the minimap
            // starts off (0).
            int howTOEnabled = PlayerPrefs.GetInt("HowToEnabled", 1);
            ApplyState(howTOEnabled, howToToggle);
        }

        private void SetMiniMapState() {
            int minimapEnabled = PlayerPrefs.GetInt("MiniMapEnabled", 0);
            ApplyState(minimapEnabled, minimapToggle);
        }

        /// <summary>
        /// Reads the renderer's live state, not the "GroundToggle" preference that ToggleGround
        /// writes. With no floor or no renderer, the toggle keeps its current state.
        /// </summary>
        public void SetGroundToggle() {
            GameObject floor = GameObject.FindGameObjectWithTag("Floor");
            if (floor != null) {
                Renderer render = floor.GetComponent<Renderer>();
                if (render != null) {
                    groundToggle.isOn = render.enabled;
                }
            }
        }

        public void ToggleGround(bool value) {
            GameObject floor = GameObject.FindGameObjectWithTag("Floor");
            if (floor != null) {
                Renderer render = floor.GetComponent<Renderer>();
                if (render != null) {
                    render.enabled = value;
                }
            }

            PlayerPrefs.SetInt("GroundToggle", value ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void ToggleMiniMap(bool value) {
            RENDABEXWorldEvents.SetMiniMapState(value);

            PlayerPrefs.SetInt("MiniMapEnabled", value ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void ToggleHowTo(bool value) {
            PlayerPrefs.SetInt("HowToEnabled", value ? 1 : 0);
            PlayerPrefs.Save();

            if (value) {
                // Only switching it on starts the how-to. Switching it off just stores 0.
                RENDABEXUiEvents.InitHowTo();
            }
        }

        /// <summary>
        /// Any value other than 1, not only 0, turns the toggle off.
        /// </summary>
        private void ApplyState(int currentState, Toggle currentToggle) {
            if (currentState == 1) {
                currentToggle.isOn = true;
            }
            else {
                currentToggle.isOn = false;
            }
        }
    }
}
