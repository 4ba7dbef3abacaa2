/*
 * Turns its object into an invisible convex trigger volume that switches the local player into fly
 * mode: on entry it disables the player's CharacterController and sets the fly flag, so the player
 * manager moves the player freely along camera axes.
 */
using UnityEngine;

public class QuarerexFlyTrigger : MonoBehaviour
{
    void Start()
    {
        MeshRenderer m = gameObject.GetComponent<MeshRenderer>();
        if (m)
            m.enabled = false;

        MeshCollider meshCollider = null;
        Collider[] colliders = gameObject.GetComponents<Collider>();
        foreach (Collider collider in colliders)
        {
            if (collider.GetType() != typeof(MeshCollider))
                Destroy(collider);
            else
                meshCollider = (MeshCollider)collider;
        }

        if (!meshCollider)
            meshCollider = gameObject.AddComponent<MeshCollider>();

        // Unity only allows a MeshCollider to act as a trigger when it is convex.
        meshCollider.convex = true;
        meshCollider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        QuarerexCollider m = other.GetComponent<QuarerexCollider>();
        if (m && m.rendaBexPlayerController.isLocalPlayer)
        {
            m.characterController.enabled = false;
            m.isFlyMode = true;
        }
    }
}
