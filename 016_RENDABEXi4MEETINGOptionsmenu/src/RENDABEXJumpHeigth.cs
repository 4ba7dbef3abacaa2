/*
 * Shows the saved "JumpStrength" on a slider, using 2 when nothing is saved, and stores slider
 * changes as integers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu {
    public class RENDABEXJumpHeigth : MonoBehaviour {
        [SerializeField] private Slider JumpStrength;

        void Start() {
            JumpStrength.value = PlayerPrefs.GetInt("JumpStrength", 2);
        }

        void OnEnable() {
            JumpStrength.value = PlayerPrefs.GetInt("JumpStrength", 2);
        }

        public void SaveJumpHeigth(float value) {
            // The cast truncates, so 2.7 is stored as 2.
            PlayerPrefs.SetInt("JumpStrength", (int) value);
        }
    }
}
