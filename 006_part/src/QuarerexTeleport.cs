using System.Collections;

using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

/// <summary>
/// This class is an example on how you can setup teleports, that moves the player to a certain position
/// in your scene, without the need for raycasts ect.
/// To use this you need to add a collider to an object, that can surround your teleport area.
/// The mesh renderer of this object is disabled in the start method, in order for it to be invisible.
/// </summary>
public class QuarerexTeleport : MonoBehaviour
{
    /// <summary>
    /// Script reference of the RENDABEXPlayerController
    /// </summary>
    private RENDABEXPlayerController rendaBexPlayerController;

    /// <summary>
    /// Time it takes to play animation before teleporting user, in seconds.
    /// </summary>

    [Range(0.5f, 5f)]
    [SerializeField]
    private float TimeToTeleport = 2f;

    /// <summary>
    /// The animation that is played, when the local player enters the teleport target
    /// </summary>
    [SerializeField]
    private Animation TeleportAnimation;

    /// <summary>
    /// The object that cover the scene when the player enters the teleport
    /// </summary>
    [SerializeField]
    private GameObject[] ObjectsToHide;

    /// <summary>
    /// A flag to check if player is inside teleport
    /// </summary>
    private bool isInsideTrigger;

    /// <summary>
    /// Index used to specify the spawn index given in the NetworkManager.
    /// </summary>
    [SerializeField]
    [Range(1, 50)]
    private int SpawnPointIndex = 1;

    /// <summary>
    /// Start method to initialize the script
    /// </summary>
    private void Start()
    {
        // Needs the local player to exist already when this starts; otherwise this line fails.
        rendaBexPlayerController = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer.GetComponent<RENDABEXPlayerController>();

        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();

        if (meshRenderer)
        {
            meshRenderer.enabled = false;
        }

        // Turns the zone into a single convex mesh trigger, like the walk zones.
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

        // The cover objects start hidden and only show while the local player is inside.
        SetObjectsVisiblity(false);
    }

    /// <summary>
    /// OnTrigger used to listen when a player enters the teleport
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        QuarerexCollider rendaBexPlayerController = other.GetComponent<QuarerexCollider>();

        if (rendaBexPlayerController && rendaBexPlayerController.rendaBexPlayerController.isLocalPlayer)
        {
            SetObjectsVisiblity(true);

            // Checked after the wait, so leaving the zone before the time runs out cancels the
            // teleport.
            isInsideTrigger = true;

            // Plays animation
            TeleportAnimation.Play();

            // Stops an earlier countdown so entering again restarts the full wait and never queues
            // two teleports.
            StopAllCoroutines();
            // Start Coroutine to teleport the user.
            StartCoroutine(VisitPointByNumber(SpawnPointIndex));
        }
    }

    /// <summary>
    /// OnTrigger used to listen when a player exits the teleport
    /// </summary>
    /// <param name="other">Collider that has entered the teleport trigger</param>
    void OnTriggerExit(Collider other)
    {
        QuarerexCollider rendaBexPlayerController = other.GetComponent<QuarerexCollider>();

        if (rendaBexPlayerController && rendaBexPlayerController.rendaBexPlayerController.isLocalPlayer)
        {
            // Set visibility of objects that hide the scene to false
            SetObjectsVisiblity(false);

            // Clearing this makes any waiting countdown do nothing when it ends.
            isInsideTrigger = false;

            // Stops animation
            TeleportAnimation.Stop();
        }
    }

    /// <summary>
    /// Coroutine to teleport the player, after the animation has been played.
    /// </summary>
    private IEnumerator VisitPointByNumber(int spawnPointIndex)
    {

        // Real time is used so the wait still runs when the game is paused or time is scaled.
        yield return new WaitForSecondsRealtime(TimeToTeleport);

        if (isInsideTrigger)
        {
            // Uses the serialized field rather than the argument; both hold the same value when
            // started from OnTriggerEnter.
            rendaBexPlayerController.visitPointByNumber(SpawnPointIndex);
        }

        yield return null;
    }

    /// <summary>
    /// Loops through the list of objects that needs to be hidden or shown and changes their visibility depending on the parameter visible.
    /// </summary>
    private void SetObjectsVisiblity(bool visible)
    {
        foreach (GameObject ObjectToHide in ObjectsToHide)
        {
            ObjectToHide.SetActive(visible);
        }
    }
}
