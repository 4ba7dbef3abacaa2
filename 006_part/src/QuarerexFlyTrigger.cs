using Mirror;
using UnityEngine;

public class QuarerexFlyTrigger : MonoBehaviour
{
    void Start()
    {
        // Check for existing mesh renderer. hide it!
        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        if (mr)
        {
            mr.enabled = false;
        }

        // Check for collider - keep mesh collider and remove others - add mesh collider if none exists
        MeshCollider mccollider = null;
        foreach (Collider objColider in gameObject.GetComponents(typeof(Collider)))
        {
            // Keeps the mesh collider shape and removes all others so the trigger matches the
            // visible volume.
            if (objColider.GetType() != typeof(MeshCollider)) Destroy(objColider);
            else mccollider = (MeshCollider)(objColider);
        }

        // Add new one if none existing
        if (!mccollider) { mccollider = gameObject.AddComponent<MeshCollider>(); }
        mccollider.convex = true;
        mccollider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Find fly mode switch
        QuarerexCollider mm = other.GetComponent<QuarerexCollider>();
        if (mm && mm.rendaBexPlayerController.isLocalPlayer)
        {
            // Player wont fall through so we can switch of the charactercontroller and add a new simple hover controller!
            mm.characterController.enabled = false;
            mm.isFlyMode = true;
        }
    }
}
