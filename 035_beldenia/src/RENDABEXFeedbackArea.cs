/*
 * Shows short-lived text messages by instantiating a prefab under a parent, keeping at most
 * MaxiumumMessages on screen by dropping the oldest first. Each message gets a coroutine that
 * removes it after its timer in real-time seconds, so timers still run when timeScale is zero.
 * FeedbackCount tracks live messages alongside the list, and when it reaches zero the area
 * destroys its own GameObject.
 */
using RENDABEX;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RENDABEXFeedbackArea : MonoBehaviour
{
    [Tooltip("Number of maximum messages to be displayed simultaneously")]
    public int MaxiumumMessages = 5;

    [SerializeField]
    [Tooltip("The parent object where the FeedbackTextPrefab will be Instantiated")]
    private GameObject FeedbackTextParent;

    [Tooltip("The FeedbackTextPrefab to be Instantiated")]
    [SerializeField]
    private GameObject FeedbackTextPrefab;

    private List<GameObject> FeedbackTexts = new List<GameObject>();
    private int FeedbackCount;

    public void PrintMessage(string message, int timer)
    {
        if (FeedbackTextParent == null)
        {
            Debug.Log("No FeedbackTextParent referenced!");
            return;
        }

        GameObject newMessageGameObject = Instantiate(FeedbackTextPrefab, FeedbackTextParent.transform);
        TextMeshProUGUI newMessageText = newMessageGameObject.GetComponent<TextMeshProUGUI>();
        if (newMessageText == null)
        {
            Debug.Log("Text component not found!");
            Destroy(newMessageGameObject);
            return;
        }

        //Prepare the Text and start the destruction coroutine
        FeedbackCount++;
        FeedbackTexts.Add(newMessageGameObject);

        //Check If we are at the maximum messages limit

        if (FeedbackCount > MaxiumumMessages)
        {
            // With the limit at 5, a sixth message raises the count to 6, so the oldest entry at
            // index 0 is destroyed and removed, bringing the count back to 5.
            Destroy(FeedbackTexts[0]);
            FeedbackTexts.Remove(FeedbackTexts[0]);
            FeedbackCount--;
        }

        newMessageText.text = message;
        StartCoroutine(SelfDestruction(newMessageGameObject, timer));
    }

    private IEnumerator SelfDestruction(GameObject messageGameObject, int timer)
    {
        yield return new WaitForSecondsRealtime(timer);
        FeedbackTexts.Remove(messageGameObject);
        // An evicted message was already destroyed and compares equal to null, so its expiry does
        // not decrement the count a second time.
        if (messageGameObject != null)
        {
            Destroy(messageGameObject);
            FeedbackCount--;
        }

        if (FeedbackCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
