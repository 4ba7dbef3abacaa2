/*
 * Creates the feedback area from a prefab on first use and forwards plain and connection messages
 * to it. Both public methods go through tryFindFeedbackArea, which reuses the cached component,
 * instantiates the prefab again if its object was destroyed, and drops the message when no
 * RENDABEXFeedbackArea is found.
 */
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

namespace RENDABEX.i4MEETING.FeedbackArea
{
    public class RENDABEXFeedbackAreaManagerBase : RENDABEXSingleton<RENDABEXFeedbackAreaManagerBase>
    {
        //==UNITY==

        #region COMPONENTS
        [SerializeField]
        private GameObject FeedbackAreaPrefab;

        private GameObject FeedbackAreaGameObject;
        private RENDABEXFeedbackArea FeedbackArea;
        #endregion

        #region PUBLIC
        public void ShowRENDABEXFeedback(string message = "", int timer = 3)
        {
            if (tryFindFeedbackArea())
            {
                FeedbackArea.PrintMessage(message, timer);
            }
        }

        public void ShowRENDABEXConnectFeedback(string message = "", bool show = true)
        {
            if (tryFindFeedbackArea())
            {
                FeedbackArea.PrintConnectMessage(message, show);
            }
        }
        #endregion

        #region PRIVATE
        private bool tryFindFeedbackArea()
        {
            // Once the area has destroyed itself, Unity's null comparison makes this false and the
            // GameObject field null too, so a new prefab instance is created below.
            if(FeedbackArea != null)
            {
                return true;
            }

            if(FeedbackAreaGameObject == null)
            {
                FeedbackAreaGameObject = Instantiate(FeedbackAreaPrefab);
            }

            FeedbackArea = FeedbackAreaGameObject.GetComponent<RENDABEXFeedbackArea>();

            if(FeedbackArea != null)
            {
                return true;
            }

            // False when the prefab lacks RENDABEXFeedbackArea; the message is then dropped.
            return false;
        }
        #endregion
    }
}
