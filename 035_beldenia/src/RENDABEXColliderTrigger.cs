/*
 * Relays this object's trigger and collision events to subscribers through four Action fields,
 * passing the other Collider. It can also align its local rotation to its grandparent's pitch.
 */
using System;
using UnityEngine;
using UnityEngine.XR;

public class RENDABEXColliderTrigger : MonoBehaviour
{
    public Action<Collider> onRENDABEXTriggerEnter;
    public Action<Collider> onRENDABEXTriggerExit;

    public Action<Collider> onRENDABEXCollisionEnter;
    public Action<Collider> onRENDABEXCollisionExit;

    //Rotation Fixer Variables
    Vector3 rot;
    Vector3 parentRot;
    Quaternion spawnRotation;

    //float to change the rotation fast
    float flip;

    #region rotation
    /// <summary>
    /// Requires a parent and a grandparent. Sets the local rotation to the grandparent's world X
    /// Euler angle, with Y and Z at zero.
    /// </summary>
    public void normalizeRotation()
    {
        //get the rotation
        parentRot = transform.parent.parent.localRotation.eulerAngles;

        flip = 1f;


        //set the rotation to the global rotation
        this.transform.localRotation = Quaternion.Euler((transform.parent.parent.rotation.eulerAngles).x, 0, 0);
    }



    private void OnTriggerEnter(Collider other)
    {
        onRENDABEXTriggerEnter?.Invoke(other);
    }

    private void OnTriggerExit(Collider other)
    {
        onRENDABEXTriggerExit?.Invoke(other);
    }

    private void OnCollisionEnter(Collision other)
    {
        // Collision callbacks pass other.collider, so subscribers get the same Collider type as
        // for triggers.
        onRENDABEXCollisionEnter?.Invoke(other.collider);
    }

    private void OnCollisionExit(Collision other)
    {
        onRENDABEXCollisionExit?.Invoke(other.collider);
    }
}
#endregion
