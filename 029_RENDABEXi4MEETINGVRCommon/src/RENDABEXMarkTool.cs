/*
 * Toggles a single marker object in response to the radial marker event, which it listens for
 * while enabled.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.VR.Base;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXMarkTool : MonoBehaviour
    {
        [SerializeField] private GameObject Marker;

        private GameObject instantiatedMarker;

        private void OnEnable()
        {
            // The marker event raised by VRMarkerEvent toggles the marker.
            RENDABEXRadialEvents.onTriggerMarker += VRMarkerTrigger;
        }

        private void OnDisable()
        {
            RENDABEXRadialEvents.onTriggerMarker -= VRMarkerTrigger;
        }

        public void VRMarkerTrigger()
        {
            // A second trigger destroys the marker and clears the reference, so triggers alternate
            // between creating and removing.
            if (instantiatedMarker != null)
            {
                Debug.Log(" !=null ");
                Destroy(instantiatedMarker);
                instantiatedMarker = null;
                return;
            }
            if (instantiatedMarker == null)
            {
                Debug.Log(" null ");
                // Instantiated without a parent at the prefab's own position, then scaled to 100
                // on every axis.
                instantiatedMarker = Instantiate(Marker);
                instantiatedMarker.transform.localScale = new Vector3(100,100,100);
            }
        }

        /// <summary>
        /// Raises the shared event rather than calling VRMarkerTrigger directly, so any enabled
        /// RENDABEXMarkTool subscribed to it toggles as well.
        /// </summary>
        public void VRMarkerEvent()
        {
            RENDABEXRadialEvents.TriggerMarker();
        }

        public void VRDirectMarker()
        {

        }

        public void VRCallAllPlayerTrigger()
        {

        }
    }
}
