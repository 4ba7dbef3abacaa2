using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

namespace RENDABEX.i4MEETING.Voice
{
    /// <summary>
    /// for touchscreen voice speak button 
    /// </summary>
    public class RENDABEXTouchVoiceButtonManager : MonoBehaviour
    {
        private void OnEnable()
        {
            // Every subscription is removed in OnDisable, so a disabled button receives no events.
            RENDABEXVoiceEvents.OnVoiceModeChanged += RENDABEXVoiceEvents_OnVoiceModeChanged;
            RENDABEXProgressDialog.shown += RENDABEXProgressDialog_shown;
            RENDABEXProgressDialog.hidden += RENDABEXProgressDialog_hidden;
        }

        private void OnDisable()
        {
            RENDABEXVoiceEvents.OnVoiceModeChanged -= RENDABEXVoiceEvents_OnVoiceModeChanged;
            RENDABEXProgressDialog.shown -= RENDABEXProgressDialog_shown;
            RENDABEXProgressDialog.hidden -= RENDABEXProgressDialog_hidden;
        }

        /// <summary>
        /// on update mute/canTalk update the state
        /// </summary>
        /// <param name="value"></param>
        private void RENDABEXVoiceEvents_OnVoiceModeChanged(int value)
        {
            // Only canTalk and mute switch the icons; talking and disabled keep the last shown
            // icon.
            switch ((voiceEnum)value)
            {
                case voiceEnum.canTalk:
                    {
                        micOff.SetActive(false);
                        micOn.SetActive(true);
                        break;
                    }
                case voiceEnum.mute:
                    {
                        micOff.SetActive(true);
                        micOn.SetActive(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// show button on complete loading
        /// </summary>
        private void RENDABEXProgressDialog_hidden()
        {
            this.micCanvas.enabled = true;
        }

        /// <summary>
        /// hide on start loading - only first loading with "Loader" available interact with voice button on loader dialog
        /// </summary>
        private void RENDABEXProgressDialog_shown()
        {
            // Only the canvas is switched, so this component stays enabled and keeps its event
            // subscriptions while the loader is shown.
            this.micCanvas.enabled = false;
        }
        #region Fields:
        /// <summary>
        /// canvas to hide/show this button
        /// </summary>
        [SerializeField]
        private Canvas micCanvas;

        /// <summary>
        /// can speak
        /// </summary>
        [SerializeField]
        private GameObject micOn;

        /// <summary>
        /// Can't speak
        /// </summary>
        [SerializeField]
        private GameObject micOff;

        #endregion
    }
}
