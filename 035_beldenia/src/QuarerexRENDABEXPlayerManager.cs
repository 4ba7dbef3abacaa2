/*
 * Applies inspector-set CharacterController limits to the player and moves it by hand while the
 * controller is disabled, which is how fly mode moves: camera-relative movement plus a JUMP-driven
 * upward axis. With XR enabled it only listens for the G key to open the POI overview. It also
 * listens for the model-load-done event and, if the player is in fly mode then, disables the
 * controller again at the end of that frame; OnDestroy unsubscribes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.XR;

public class QuarerexRENDABEXPlayerManager : MonoBehaviour
{
    private Rewired.Player player;

    private QuarerexCollider quarerexCollider;

    private float upInput;

    private Vector3 direction;

    private float sprintSpeed;

    [SerializeField]
    private RENDABEXPlayerController RENDABEXPlayerController = null;

    [SerializeField]
    private GameObject ChatInputPrefab = null;

    [Header("Avatar related stuff")]

    [SerializeField]
    private Material MoerphMaterial = null;

    [SerializeField]
    private SkinnedMeshRenderer MoerphMeshRenderer = null;

    [SerializeField]
    private Material PyrillMaterial = null;

    [SerializeField]
    private SkinnedMeshRenderer PyrillMeshRenderer = null;

    [SerializeField]
    private GameObject SpecialBlondPrefab = null;

    GameObject SpecialBlondInstance = null;

    [SerializeField]
    private RENDABEXChangeMyCharacter RENDABEXChangeMyCharacter = null;

    [SerializeField]
    private RENDABEXShowMeetingID RENDABEXShowMeetingID = null;

    [SerializeField]
    private float slopeLimit = 45;

    [SerializeField]
    private float stepOffset = 0.5f;

    [SerializeField]
    private float skinWidth = 0.01f;

    [SerializeField]
    private float minMoveDistance = 0.001f;

    private void Awake()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {
        // The Rewired player is only fetched without XR, matching Update, which only reads it on
        // that branch.
        if (!XRSettings.enabled)
            player = Rewired.ReInput.players.GetPlayer(0);

        quarerexCollider = gameObject.GetComponent<QuarerexCollider>();
        quarerexCollider.characterController.slopeLimit = slopeLimit;
        quarerexCollider.characterController.stepOffset = stepOffset;
        quarerexCollider.characterController.skinWidth = skinWidth;
        quarerexCollider.characterController.minMoveDistance = minMoveDistance;

        RENDABEXCharacterEvents.Instance.onLoadModelsDone += CharEvents_onLoadModelsDone;
    }

    void Update()
    {
        if (!XRSettings.enabled)
        {
            // A disabled controller means fly mode: the transform is moved directly, with no
            // controller collision.
            if (quarerexCollider && quarerexCollider.characterController.enabled == false)
            {
                upInput = 0;
                if (player.GetButton("JUMP"))
                {
                    upInput = 1f;
                }

                // Speed is twice moveSpeed, tripled when running: moveSpeed 4 gives 8 units per
                // second, or 24 while running.
                sprintSpeed = quarerexCollider.rendaBexPlayerController.moveSpeed * 2;
                sprintSpeed *= quarerexCollider.rendaBexPlayerController.running ? 3 : 1;
                // Not normalized: forward 1, right 1 and up 1 give length √3, about 1.73, so
                // combined axes move faster than one; up follows the camera's up, not world up.
                direction = Camera.main.transform.forward * quarerexCollider.rendaBexPlayerController.vertical + Camera.main.transform.right * quarerexCollider.rendaBexPlayerController.horizontal + Camera.main.transform.up * upInput;

                quarerexCollider.rendaBexPlayerController.transform.position += direction * Time.deltaTime * sprintSpeed;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.G))
            {
                RENDABEXCharacterEvents.Instance?.OpenPoiOverview();
            }
        }
    }

    void OnDestroy()
    {
        RENDABEXCharacterEvents.Instance.onLoadModelsDone -= CharEvents_onLoadModelsDone;
    }

    private void CharEvents_onLoadModelsDone()
    {
        if (quarerexCollider.isFlyMode)
            StartCoroutine(DisableCharacterController());
    }

    IEnumerator DisableCharacterController()
    {
        yield return new WaitForEndOfFrame();
        quarerexCollider.characterController.enabled = false;
        yield return null;
    }
}
