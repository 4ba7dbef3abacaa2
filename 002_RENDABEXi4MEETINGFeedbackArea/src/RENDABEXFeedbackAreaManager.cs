/*
 * Connects the feedback manager to RENDABEXFeedbackAreaSystemEvent, so network and connection
 * status events print messages.
 */
using RENDABEX.i4MEETING.PlayerEvents;

namespace RENDABEX.i4MEETING.FeedbackArea
{
    public class RENDABEXFeedbackAreaManager : RENDABEXFeedbackAreaManagerBase
    {
        //==UNITY==

        #region UNITY_EVENTS
        private void OnEnable()
        {
            RENDABEXFeedbackAreaSystemEvent.onNetworkStatusChanged += ShowRENDABEXFeedback;
            RENDABEXFeedbackAreaSystemEvent.onConnectStatusChanged += ShowRENDABEXConnectFeedback;
        }
        
        private void OnDisable()
        {
            // Unsubscribing on disable keeps the static events from calling a disabled or
            // destroyed manager.
            RENDABEXFeedbackAreaSystemEvent.onNetworkStatusChanged -= ShowRENDABEXFeedback;
            RENDABEXFeedbackAreaSystemEvent.onConnectStatusChanged -= ShowRENDABEXConnectFeedback;
        }
        #endregion
    }
}
