/*
 * Forwards this object's trigger and collision events to public actions, so other scripts can
 * react without a collider of their own; collision events pass only the other collider.
 */
using UnityEngine;

public class RENDABEXColliderTrigger : MonoBehaviour
{
    Vector3 rot = Vector3.zero;
    Vector3 parentRot = Vector3.zero;
    Quaternion spawnRotation;
    float flip = 1f;

    public System.Action<Collider> onRENDABEXTriggerEnter;
    public System.Action<Collider> onRENDABEXTriggerExit;
    public System.Action<Collider> onRENDABEXCollisionEnter;
    public System.Action<Collider> onRENDABEXCollisionExit;

    public void normalizeRotation()
    {
        parentRot = transform.parent.parent.localRotation.eulerAngles;
        flip = 1;
        // Needs a grandparent and keeps only its world X angle; a grandparent at (30, 90, 0) gives
        // a local rotation of (30, 0, 0).
        transform.localRotation = Quaternion.Euler(transform.parent.parent.rotation.eulerAngles.x, 0, 0);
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
        onRENDABEXCollisionEnter?.Invoke(other.collider);
    }

    private void OnCollisionExit(Collision other)
    {
        onRENDABEXCollisionExit?.Invoke(other.collider);
    }
}
