/*
 * Logs the XR state and device name on Awake; with XR on, it switches the EventSystem on the same
 * object on, off and on again, which leaves it enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Runtime;

public class VREventSystemToggle : MonoBehaviour
{
    void Awake()
    {
        Debug.Log("XR Enabled : " + UnityEngine.XR.XRSettings.enabled);
        Debug.Log("loaded XR Device: " + UnityEngine.XR.XRSettings.loadedDeviceName);
        if (UnityEngine.XR.XRSettings.enabled)
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem != null)
            {
                eventSystem.enabled = true;
                eventSystem.enabled = false;
                eventSystem.enabled = true;
            }
        }
    }
}
