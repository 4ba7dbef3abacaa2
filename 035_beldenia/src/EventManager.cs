/*
 * Keeps named UnityEvents in a dictionary so components can subscribe, unsubscribe and fire events
 * by string name. The static instance property finds the scene's EventManager on first use and
 * initialises its dictionary. When XR is enabled, the object destroys itself in Awake and every
 * static method returns without doing anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// our event manager class to be used for notification

public class EventManager : MonoBehaviour
{

    private Dictionary<string, UnityEvent> eventDictionary;

    private static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            // The scene is searched only while no manager is cached; if none is found, an error is
            // logged and null is returned.
            if (!eventManager)
            {

                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;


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
        if(UnityEngine.XR.XRSettings.enabled)
        {
            Debug.Log("Destroy EventSystem!");
            Destroy(gameObject);
        }
    }
    void Init()
    {
        if (UnityEngine.XR.XRSettings.enabled)
        {
            return;
        }
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        if (UnityEngine.XR.XRSettings.enabled)
        {
            return;
        }
        UnityEvent thisEvent = null;
        // The first listener for a name creates its event, and later listeners join that event.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        if (UnityEngine.XR.XRSettings.enabled)
        {
            return;
        }
        // Checking the cached field instead of instance skips the scene search and the error log
        // when no manager is cached.
        if (eventManager == null)
        {
            return;
        }
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        if (UnityEngine.XR.XRSettings.enabled)
        {
            return;
        }
        UnityEvent thisEvent = null;
        // Triggering a name that has no listeners does nothing.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
