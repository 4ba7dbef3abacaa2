/*
 * Invisible trigger volume that switches the local player to low-gravity movement on entry, by
 * default a jump strength of 10 and gravity of -5.
 */
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.PlatformHelper;
using Mirror;
using UnityEngine;

public class QuarerexLunarLandscapeTrigger : MonoBehaviour
{
    public float JumpHeight = 10f;
    public float Gravity = -5f;

    void Start()
    {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();

        if (meshRenderer)
        {
            meshRenderer.enabled = false;
        }

        // Every non-mesh collider is destroyed, and an existing MeshCollider is kept or one is
        // added. It is made convex because Unity only allows triggers on convex mesh colliders.
        Collider[] c = gameObject.GetComponents<Collider>();
        MeshCollider meshCollider = null;
        foreach (var oldCollider in c)
        {
            if (oldCollider.GetType() != typeof(MeshCollider))
            {
                Destroy(oldCollider);
            }
            else
            {
                meshCollider = (MeshCollider)oldCollider;
            }
        }

        if (!meshCollider)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
        }

        meshCollider.convex = true;
        meshCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        QuarerexCollider rendaBexPlayerController = other.GetComponent<QuarerexCollider>();

        if (rendaBexPlayerController && rendaBexPlayerController.rendaBexPlayerController.isLocalPlayer)
        {
            // JumpHeight is truncated when stored, so 10.7 becomes 10. The player's fly mode is
            // switched off and its character controller re-enabled.
            PlayerPrefs.SetInt("JumpStrength", (int)JumpHeight);
            rendaBexPlayerController.rendaBexPlayerController.gravity = Gravity;
            rendaBexPlayerController.characterController.enabled = true;
            rendaBexPlayerController.isFlyMode = false;
        }
    }
}
