/*
 * Toggles a single marker: each VRMarkerTrigger call either destroys the existing instance or
 * creates a new one at a scale of 100. VRMarkerEvent only forwards to the radial events
 * singleton's marker trigger.
 */
using UnityEngine;

public class RENDABEXMarkTool : MonoBehaviour
{
    public void VRMarkerTrigger()
    {
        if (instantiatedMarker != null)
        {
            Debug.Log(" !=null ");

            Destroy(instantiatedMarker);
            // The reference is cleared so that the next call creates a new marker instead of
            // destroying again.
            instantiatedMarker = null;
        }
        else if (instantiatedMarker == null)
        {
            Debug.Log(" null ");
            instantiatedMarker = Instantiate(Marker);
            instantiatedMarker.transform.localScale = new Vector3(100, 100, 100);
        }
    }

    public void VRMarkerEvent()
    {
        RENDABEX_RadialEvents.Instance.TriggerMarker();
    }

    public void VRDirectMarker()
    {
    }
    /// <summary>
    /// Marker that will be instatiate
    /// </summary>
    [SerializeField]
    private GameObject Marker;

    /// <summary>
    /// The instatitae marker
    /// </summary>
    private GameObject instantiatedMarker;

    private RENDABEXSolverToControler markerSolver;

    public void VRCallAllPlayerTrigger()
    {

    }
}
