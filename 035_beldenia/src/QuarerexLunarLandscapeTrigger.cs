/*
 * Makes its object an invisible convex trigger that switches the local player to low-gravity
 * walking: on entry it stores the jump height, sets the controller's gravity, re-enables the
 * CharacterController and leaves fly mode. Defaults are jump 10 and gravity -5.
 */
using UnityEngine;

public class QuarerexLunarLandscapeTrigger : MonoBehaviour
{
    public float JumpHeight = 10f;

    public float Gravity = -5f;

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
            // Stored as an int, so fractions are truncated: 10.7 becomes 10.
            PlayerPrefs.SetInt("JumpStrength", (int)JumpHeight);
            m.rendaBexPlayerController.gravity = Gravity;
            m.characterController.enabled = true;
            m.isFlyMode = false;
        }
    }
}
