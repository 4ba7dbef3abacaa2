/*
 * In VR, makes the EventSystem on this object the active one by disabling the current one and
 * enabling its own; if both are the same, the enable undoes the disable.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXLookForEventSystem : MonoBehaviour
    {
        void Start()
        {
            if (RENDABEXPlatformHelper.IsVR)
            {
                if (UnityEngine.EventSystems.EventSystem.current != null)
                    UnityEngine.EventSystems.EventSystem.current.enabled = false;

                GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = true;
            }
        }
    }
}
