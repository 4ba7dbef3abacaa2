/*
 * Invisible trigger volume that restores normal walking for the local player on entry. By default
 * it sets a jump strength of 5, the value QuarerexLobbyManager writes at start, and gravity of
 * -19.
 */
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.PlatformHelper;
using Mirror;
using UnityEngine;

public class QuarerexNormalWalkTrigger : MonoBehaviour
{

    public float JumpHeight = 5F;
    public float Gravity = -19F;

    void Start()
    {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();

        if (meshRenderer)
        {
            meshRenderer.enabled = false;
        }

        // Existing MeshColliders are kept or one is added, and other collider types are removed,
        // so only the mesh shape detects the player.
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

        // Only the local player's own QuarerexCollider reacts, so remote players entering the
        // volume change nothing on this client.
        if (rendaBexPlayerController && rendaBexPlayerController.rendaBexPlayerController.isLocalPlayer)
        {
            PlayerPrefs.SetInt("JumpStrength", (int)JumpHeight);
            rendaBexPlayerController.rendaBexPlayerController.gravity = Gravity;
            rendaBexPlayerController.characterController.enabled = true;
            rendaBexPlayerController.isFlyMode = false;
        }
    }
}
