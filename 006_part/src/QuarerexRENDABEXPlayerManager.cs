/*
 * Adds Quarerex behaviour to a player avatar. Awake swaps materials on the character models and
 * can replace the fourth model with a special prefab. Start applies CharacterController tuning and
 * subscribes to the models-loaded event. While the CharacterController is disabled (fly mode),
 * Update moves the player directly from camera direction and input. Outside VR a CHAT button opens
 * the chat box, and in VR the G key opens the POI overview.
 */
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using RENDABEX.i4MEETING.Network.Player;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuarerexRENDABEXPlayerManager : MonoBehaviour
{
    [SerializeField] private RENDABEXPlayerController RENDABEXPlayerController;
    [SerializeField] private GameObject ChatInputPrefab;

    private Player player;
    private QuarerexCollider quarerexCollider;
    private float upInput = 0;
    private Vector3 direction;
    private float sprintSpeed;

    [Header("Avatar related stuff")]
    [SerializeField] private Material MoerphMaterial = null;
    [SerializeField] private Material PyrillMaterial = null;
    [SerializeField] private GameObject SpecialBlondPrefab = null;
    private GameObject SpecialBlondInstance;
    [SerializeField] private RENDABEXChangeMyCharacter RENDABEXChangeMyCharacter;

    [SerializeField] private float slopeLimit = 45;
    [SerializeField] private float stepOffset = 0.5f;
    [SerializeField] private float skinWidth = 0.01f;    
    [SerializeField] private float minMoveDistance = 0.001f;



    void Awake()
    {
        RENDABEXPlayerController = GetComponentInParent<RENDABEXPlayerController>();
        RENDABEXChangeMyCharacter = GetComponentInParent<RENDABEXChangeMyCharacter>();

        // CharmodelGet must return at least four models: indexes 0 and 1 get the two materials and
        // index 3 may be replaced.
        GameObject[] models = RENDABEXChangeMyCharacter.CharmodelGet();
        models[0].GetComponentInChildren<SkinnedMeshRenderer>().material = MoerphMaterial;
        models[1].GetComponentInChildren<SkinnedMeshRenderer>().material = PyrillMaterial;

        if (SpecialBlondPrefab)
        {
            // The instance starts inactive, and the original fourth model is hidden before its
            // array slot is overwritten.
            SpecialBlondInstance = GameObject.Instantiate(SpecialBlondPrefab, gameObject.transform.parent);
            SpecialBlondInstance.SetActive(false);
            models[3].SetActive(false);
            models[3] = SpecialBlondInstance;
        }

    }

    private void Start()
    {
        if (!RENDABEXPlatformHelper.IsVR)
        {
            player = ReInput.players.GetPlayer(0);
        }

        // Needs a QuarerexCollider on this same object whose CharacterController was found; the
        // Inspector values then override slope, step, skin and minimum move.
        quarerexCollider = gameObject.GetComponent<QuarerexCollider>();
        quarerexCollider.characterController.slopeLimit = slopeLimit;
        quarerexCollider.characterController.stepOffset = stepOffset;
        quarerexCollider.characterController.skinWidth = skinWidth;
        quarerexCollider.characterController.minMoveDistance = minMoveDistance;

        // Wait del till character are spawned and working => than disable character controller for custom movement and colider
        RENDABEXCharacterEvents.OnLoadModelsDone += CharEvents_onLoadModelsDone;
    }

    private void Update()
    {
        if (!RENDABEXPlatformHelper.IsVR)
        {
            if (player == null) { return; }

            // Check for fly-collider (tag quarerex)
            if (quarerexCollider)
            {
                // A disabled CharacterController means fly mode: the transform is moved directly,
                // with no collision or gravity.
                if (!quarerexCollider.characterController.enabled)
                {
                    upInput = 0;
                    if (player.GetButton("JUMP")) { upInput = 1; }
                    // Speed is moveSpeed times 2, tripled while running; moveSpeed 5 gives 10, or
                    // 30 running.
                    sprintSpeed = quarerexCollider.rendaBexPlayerController.moveSpeed * 2;
                    sprintSpeed *= quarerexCollider.rendaBexPlayerController.running ? 3 : 1;
                    // The direction is not normalised, and forward follows the camera's pitch
                    // while JUMP adds world up.
                    direction = (Camera.main.transform.forward * quarerexCollider.rendaBexPlayerController.vertical)
                    + (Camera.main.transform.right * quarerexCollider.rendaBexPlayerController.horizontal + Vector3.up * upInput);

                    quarerexCollider.rendaBexPlayerController.transform.position += direction * Time.deltaTime * sprintSpeed;
                }
            }

            //Chatinput only when we have a viable player controller
            if (RENDABEXPlayerController.isLocalPlayer && player.GetButtonDown("CHAT"))
            {
                Instantiate(ChatInputPrefab);
            }
        }
        else
        {
            // VR POI List
            if (Input.GetKeyDown(KeyCode.G))
            {
                RENDABEXUiEvents.OpenPoiOverview();
            }
        }
    }

    private void OnDestroy()
    {
        RENDABEXCharacterEvents.OnLoadModelsDone -= CharEvents_onLoadModelsDone;
    }

    private void CharEvents_onLoadModelsDone()
    {
        // Re-disables the controller only when a fly trigger set isFlyMode before the models
        // finished loading; the change is applied at end of frame.
        if (quarerexCollider.isFlyMode)
        {
            StartCoroutine(DisableCharacterController());
        }
    }

    private IEnumerator DisableCharacterController()
    {
        yield return new WaitForEndOfFrame();
        quarerexCollider.characterController.enabled = false;
        yield return null;
    }

}
