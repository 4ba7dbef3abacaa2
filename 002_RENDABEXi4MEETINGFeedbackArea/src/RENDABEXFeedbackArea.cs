/*
 * Shows short-lived feedback text lines under a parent object, plus one separate connection
 * message. PrintMessage creates a line from the prefab, keeps it in a list capped at
 * MaxiumumMessages, and starts a SelfDestruction coroutine that removes it after its timer.
 * PrintConnectMessage reuses one object, updating its text while shown and scheduling its removal
 * three seconds after a hide. Both paths end in SelfDestruction, which destroys the whole area
 * once no timed line and no connection message remain.
 */
using RENDABEX.i4MEETING.Utility;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.FeedbackArea
{
    public class RENDABEXFeedbackArea : MonoBehaviour
    {
        #region COMPONENTS
        [SerializeField]
        [Tooltip("The parent object where the FeedbackTextPrefab will be Instantiated")]
        private GameObject FeedbackTextParent;

        [SerializeField]
        [Tooltip("The FeedbackTextPrefab to be Instantiated")]
        private GameObject FeedbackTextPrefab;

        [Tooltip("Number of maximum messages to be displayed simultaneously")]
        public int MaxiumumMessages = 5;

        /// <summary>
        /// Timed message objects in creation order, so index 0 is the oldest; the connection
        /// message is never added here.
        /// </summary>
        private List<GameObject> FeedbackTexts = new List<GameObject>();

        /// <summary>
        /// Changed together with FeedbackTexts on add, eviction and timed removal; SelfDestruction
        /// reads it to decide when the area can go.
        /// </summary>
        private int FeedbackCount = 0;

        private GameObject ConnectMessageObject;

        /// <summary>
        /// Set only while a hide of the connection message is waiting out its three-second delay.
        /// </summary>
        private Coroutine ConnectHideRoutine;
        #endregion

        #region PUBLIC

        public void PrintConnectMessage(string message, bool show)
        {
            if (FeedbackTextParent == null)
            {
                Debug.Log("No FeedbackTextParent referenced!");
                return;
            }

            // A pending hide no longer applies once the message is shown or hidden again.
            if (ConnectHideRoutine != null)
            {
                StopCoroutine(ConnectHideRoutine);
                ConnectHideRoutine = null;
            }

            if (show)
            {
                if(ConnectMessageObject == null)
                {
                    ConnectMessageObject = Instantiate(FeedbackTextPrefab, FeedbackTextParent.transform);
                }

                var title = ConnectMessageObject?.GetComponent<TextMeshProUGUI>();

                if (title == null)
                {
                    Debug.Log("Text component not found!");
                    GameObject.Destroy(ConnectMessageObject);
                    return;
                }

                title.text = message;
            }
            else
            {
                // The object stays visible for three seconds, then SelfDestruction destroys it and
                // clears ConnectMessageObject.
                ConnectHideRoutine = StartCoroutine(SelfDestruction(ConnectMessageObject, 3));
            }
        }

        public void PrintMessage(string message, int timer)
        {
            if(FeedbackTextParent == null)
            {
                Debug.Log("No FeedbackTextParent referenced!");
                return;
            }

            GameObject newMessageObject = Instantiate(FeedbackTextPrefab, FeedbackTextParent.transform);
            var title = newMessageObject.GetComponent<TextMeshProUGUI>();

            if (title == null)
            {
                Debug.Log("Text component not found!");
                GameObject.Destroy(newMessageObject);
                return;
            }

            FeedbackCount += 1;
            FeedbackTexts.Add(newMessageObject);

            // With the default cap of 5, a sixth message raises the count to 6, so
            // FeedbackTexts[0] is destroyed and the count drops back to 5. The evicted line's
            // coroutine still runs later but no longer finds it in the list.
            if (FeedbackCount > MaxiumumMessages)
            {
                Destroy(FeedbackTexts[0]);
                FeedbackTexts.Remove(FeedbackTexts[0]);
                FeedbackCount -= 1;
            }

            title.text = message;
            StartCoroutine(SelfDestruction(newMessageObject, timer));
        }
        #endregion

        #region PRIVATE
        private IEnumerator SelfDestruction(GameObject messageGameObject, int timer)
        {
            // A realtime wait, so the delay still passes when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(timer);

            if (FeedbackTexts.Contains(messageGameObject))
            {
                FeedbackTexts.Remove(messageGameObject);
                
                

                if (messageGameObject != null)
                {
                    Destroy(messageGameObject);
                    FeedbackCount -= 1;
                }
            }
            else
            {
                // Reached for the connection message and for lines evicted by the cap; an evicted
                // line is already destroyed, so the null check skips it.
                if (messageGameObject != null)
                {
                    Destroy(messageGameObject);
                }

                if (ConnectMessageObject == messageGameObject && ConnectMessageObject != null)
                {
                    ConnectMessageObject = null;
                }
            }

            // Destroying the area's own GameObject makes the manager's cached references compare
            // null, so the next message creates a fresh area.
            if(FeedbackCount == 0 && ConnectMessageObject == null)
            {
                Destroy(gameObject);
            }
        }
        #endregion
    }


}
