/*
 * Teleport target for the Mixed Reality Toolkit. The position, surface normal and yaw it reports
 * come from the assigned destination object, not from the object that receives focus. Focus
 * changes are inspected only for teleport pointers, and a scene gizmo marks the destination point.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Teleport;
using UnityEngine;

public class RENDABEXTeleportHotSpot : BaseFocusHandler
{
 
    [SerializeField]
    private GameObject destinationObject;
    /// <summary>
    /// Filled lazily by TeleportSystem. It stays null until the registry returns the service, so
    /// every get repeats the lookup until it succeeds.
    /// </summary>
    private IMixedRealityTeleportSystem teleportSystem;

    [Tooltip("Should the destination orientation be overridden? Useful when you want to orient the user in a specific direction when they teleport to this position. Override orientation is the transform forward of the GameObject this component is attached to.")]
    [SerializeField]
    private bool overrideOrientation = false;


    /// <summary>
    /// Gets the cached Teleport System instance
    /// </summary>
    private IMixedRealityTeleportSystem TeleportSystem
    {
        get
        {
            if (teleportSystem == null)
            {
                MixedRealityServiceRegistry.TryGetService<IMixedRealityTeleportSystem>(out teleportSystem);
            }

            return teleportSystem;
        }
    }

    public override void OnBeforeFocusChange(FocusEventData eventData)
    {
        base.OnBeforeFocusChange(eventData);

        // Leaves the method at once for any focus change that does not come from a
        // TeleportPointer.
        if (!(eventData.Pointer is TeleportPointer))
        {
            return;
        }

        var pointer = eventData.Pointer as IMixedRealityTeleportPointer;
        if (pointer == null)
        {
            return;
        }

        if (eventData.NewFocusedObject == this.gameObject)
        {
            if (pointer.IsInteractionEnabled)
            {
            }
        }
        else if (eventData.OldFocusedObject == this.gameObject)
        {
            if (pointer.IsInteractionEnabled)
            {
            }
        }
    }

    /// <summary>
    /// Needs destinationObject to be assigned; the gizmo drawing reads this value as well.
    /// </summary>
    public Vector3 Position => destinationObject.transform.position;

    public Vector3 Normal => destinationObject.transform.up;

    public bool IsActive => isActiveAndEnabled;

    public bool OverrideTargetOrientation => overrideOrientation;

    /// <summary>
    /// Only the destination's y rotation is reported, so its pitch and roll are dropped.
    /// </summary>
    public float TargetOrientation => destinationObject.transform.eulerAngles.y;

    public GameObject GameObjectReference => this.gameObject;

    private void OnDrawGizmos()
    {
        Gizmos.color = IsActive ? Color.green : Color.red;
        // The line starts 0.1 above the destination and runs 0.1 along this object's forward. With
        // Position (0,0,0) and forward (0,0,1) it goes from (0,0.1,0) to (0,0.1,0.1), and the
        // sphere of radius 0.01 sits at that end.
        Gizmos.DrawLine(Position + (Vector3.up * 0.1f), Position + (Vector3.up * 0.1f) + (transform.forward * 0.1f));
        Gizmos.DrawSphere(Position + (Vector3.up * 0.1f) + (transform.forward * 0.1f), 0.01f);
    }

}
