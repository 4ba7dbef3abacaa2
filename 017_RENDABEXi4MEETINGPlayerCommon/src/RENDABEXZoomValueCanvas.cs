/*
 * Shows the current magnification next to an icon whenever the zoom camera reports a new field of
 * view, and hides both at the default 60 degree view.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Player.Common
{
    public class RENDABEXZoomValueCanvas : MonoBehaviour
    {
        public TextMeshProUGUI zoomValue;
        public Image zoomIcon;

        void Start()
        {
            // Initialise events  because of rect pivot will be set after awake
            RENDABEXCharacterEvents.OnZoomLevelChanged += changeValue;
            zoomValue.text = "";
            zoomIcon.enabled = false;
        }

        void OnDestroy()
        {
            // Unsubscribing on destroy stops the static event from calling into a destroyed label.
            RENDABEXCharacterEvents.OnZoomLevelChanged -= changeValue;
        }

        private void changeValue(float value)
        {
            if (value == 60)
            {
                zoomValue.text = "";
                zoomIcon.enabled = false;
            }
            else
            {
                // The magnification is 60 divided by the received field of view, so 30 gives x2
                // and 40 gives x1.5.
                zoomValue.text = "x" + (60 / value).ToString();
                zoomIcon.enabled = true;
            }
        }
    }
}
