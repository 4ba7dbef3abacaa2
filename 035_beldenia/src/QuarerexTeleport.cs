/*
 * Makes its object an invisible convex trigger that teleports the local player after a dwell time.
 * Entering shows the effect objects, plays the animation and restarts a real-time countdown;
 * leaving hides them, stops the animation and clears isInsideTrigger. When the countdown ends, the
 * player is sent to the spawn point given by SpawnPointIndex only if still inside.
 */
using System.Collections;
using UnityEngine;

public class QuarerexTeleport : MonoBehaviour
{
    RENDABEXPlayerController rendaBexPlayerController = null;

    [Range(1, 50)]
    [SerializeField]
    private int SpawnPointIndex = 1;

    [Range(.5f, 5f)]
    [SerializeField]
    private float TimeToTeleport = 2;

    [SerializeField]
    private Animation TeleportAnimation = null;

    [SerializeField]
    private GameObject[] ObjectsToHide = null;

    bool isInsideTrigger = false;

    void Start()
    {
        // Looks up the local player once at Start, so a local player must exist by then.
        rendaBexPlayerController = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<RENDABEXPlayerController>();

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

        meshCollider.convex = true;
        meshCollider.isTrigger = true;

        SetObjectsVisiblity(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        QuarerexCollider m = other.GetComponent<QuarerexCollider>();
        if (m && m.rendaBexPlayerController.isLocalPlayer)
        {
            SetObjectsVisiblity(true);
            isInsideTrigger = true;
            TeleportAnimation.Play();

            // Stopping earlier countdowns leaves at most one pending teleport; re-entering
            // restarts the full wait.
            StopAllCoroutines();
            StartCoroutine(VisitPointByNumber(SpawnPointIndex));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        QuarerexCollider m = other.GetComponent<QuarerexCollider>();
        if (m && m.rendaBexPlayerController.isLocalPlayer)
        {
            SetObjectsVisiblity(false);

            isInsideTrigger = false;
            TeleportAnimation.Stop();
        }
    }

    IEnumerator VisitPointByNumber(int spawnPointIndex)
    {
        yield return new WaitForSecondsRealtime(TimeToTeleport);
        // Exit does not stop the countdown, so this check cancels it: with TimeToTeleport 2,
        // entering at 0 and leaving at 1.5 teleports nobody.
        if (isInsideTrigger)
        {
            rendaBexPlayerController.visitPointByNumber(SpawnPointIndex);
        }
        yield return null;
    }

    void SetObjectsVisiblity(bool visible)
    {
        foreach (GameObject animationPart in ObjectsToHide)
        {
            animationPart.SetActive(visible);
        }
    }
}
