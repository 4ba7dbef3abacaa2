/*
 * Makes its object an invisible convex trigger that returns the local player to normal walking: on
 * entry it stores the jump height, sets the controller's gravity, re-enables the
 * CharacterController and leaves fly mode. Defaults are jump 5 and gravity -19.
 */
using UnityEngine;

public class QuarerexNormalWalkTrigger : MonoBehaviour
{
    public float JumpHeight = 5f;

    public float Gravity = -19f;

    void Start()
    {
        MeshRenderer m = gameObject.GetComponent<MeshRenderer>();
        if (m)
            m.enabled = false;

        MeshCollider meshCollider = null;
        Collider[] colliders = gameObject.GetComponents<Collider>();
        foreach (Collider collider in colliders)
        {
            // Removes every collider except MeshColliders; if several MeshColliders exist, the
            // last one found is the one configured.
            if (collider.GetType() != typeof(MeshCollider))
                Destroy(collider);
            else
                meshCollider = (MeshCollider)collider;
        }

        if (!meshCollider)
            meshCollider = gameObject.AddComponent<MeshCollider>();

        meshCollider.convex = true;
        meshCollider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        QuarerexCollider m = other.GetComponent<QuarerexCollider>();
        if (m && m.rendaBexPlayerController.isLocalPlayer)
        {
            // Stored as an int, so fractions are truncated: 5.9 becomes 5.
            PlayerPrefs.SetInt("JumpStrength", (int)JumpHeight);
            m.rendaBexPlayerController.gravity = Gravity;
            m.characterController.enabled = true;
            m.isFlyMode = false;
        }
    }
}
