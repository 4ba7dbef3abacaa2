/*
 * Keeps a name-to-UnityEvent table so scripts can subscribe to, unsubscribe from and raise events
 * by string outside VR. The static methods reach the single scene instance through instance, which
 * finds it lazily and creates the table on first access. In VR the component destroys itself in
 * Awake and every static method returns at once, so calls there do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using RENDABEX.i4MEETING.PlatformHelper;

public class EventManager : MonoBehaviour 
{
    private Dictionary<string, UnityEvent> eventDictionary;

    private static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            // The scene search runs only while the cached reference is empty; if no EventManager
            // is active, an error is logged and null is returned.
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof (EventManager)) as EventManager;

                if (!eventManager)
                {
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    public void Awake()
    {
        if (RENDABEXPlatformHelper.IsVR)
        {
            Debug.Log("Destroy EventSystem!");
            Destroy(gameObject);
        }
    }

    void Init()
    {
        if (RENDABEXPlatformHelper.IsVR)
            return;

        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        if (RENDABEXPlatformHelper.IsVR)
            return;

        UnityEvent thisEvent = null;
        // The first listener for a name creates its UnityEvent; later listeners are added to that
        // same event.
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.AddListener (listener);
        } 
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener (listener);
            instance.eventDictionary.Add (eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        if (RENDABEXPlatformHelper.IsVR)
            return;

        // Checks the cached field rather than instance, so unsubscribing never starts a scene
        // search and does nothing when no manager was ever found.
        if (eventManager == null) 
            return;
        
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.RemoveListener (listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        if (RENDABEXPlatformHelper.IsVR)
            return;

        UnityEvent thisEvent = null;
        // A name nobody has subscribed to is ignored.
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
