/*
 * Singleton that lazily instantiates a feedback area prefab and forwards each message to it.
 */
using RENDABEX;
using UnityEngine;

public class RENDABEXFeedbackAreaManagerBase : RENDABEXSingleton<RENDABEXFeedbackAreaManagerBase>
{
    [SerializeField]
    private GameObject FeedbackAreaPrefab;

    private GameObject FeedbackAreaGameObject;
    private RENDABEXFeedbackArea FeedbackArea;

    public void ShowRENDABEXFeedback(string message = "", int timer = 3)
    {
        // The area destroys itself once its last message expires, so the next call creates a fresh
        // one.
        if (FeedbackAreaGameObject == null)
        {
            FeedbackAreaGameObject = Instantiate(FeedbackAreaPrefab);
        }
        FeedbackArea = FeedbackAreaGameObject.GetComponent<RENDABEXFeedbackArea>();
        FeedbackArea.PrintMessage(message, timer);
    }
}
