/*
 * Moves a CharacterController from Rewired input, with a sprint and one extra jump in the air.
 * Each frame it snaps the model to the controller, builds a horizontal move from the "Walk" and
 * "Shift" axes, handles jumps, then makes two Move calls: one for the input direction and one for
 * the vertical velocity that gravity accumulates. FixedUpdate puts the player back at (0, 1, 0)
 * after falling below y = -10.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(CharacterController))]
public class RefactorPlayerController : MonoBehaviour {
    private Player player;
    private Animator animator;

    [Header("Components")]
    [SerializeField] CharacterController characterController;
    [SerializeField] GameObject characterModel;

    [Header("Movement Settings")]
    [SerializeField] float moveSpeed;
    [SerializeField] float jumpheight;
    [SerializeField] float gravity;

    [Header("Diagnostics")]
    public bool doublejumped = true;
    public float horizontal;
    public float vertical;
    public bool isGrounded;
    public bool running;
    public Vector3 velocity;
    public Vector3 direction;

    void Start() {
        player = ReInput.players.GetPlayer(0);
    }

    void Update() {
        // Match model rotation with the controller
        characterModel.transform.rotation = transform.rotation;

        // Reset model position to the controller
        characterModel.transform.localPosition = Vector3.zero;

        horizontal = player.GetAxis("Shift");
        vertical = player.GetAxis("Walk");

        isGrounded = characterController.isGrounded;

        direction = (transform.forward * vertical);

        if (player.GetButton("Sprint")) {
            // Sprint triples only the forward/back part; strafing added below always uses plain
            // moveSpeed.
            direction *= (moveSpeed * 3);
            running = true;
        }
        else {
            direction *= moveSpeed;
            running = false;
        }

        // Simple Jump code
        if (isGrounded && player.GetButtonDown("Jump")) {
            // The initial speed to reach jumpheight, from v = sqrt(-2gh). gravity must be
            // negative, e.g. height 2 and gravity -9.81 give about 6.26.
            velocity.y = Mathf.Sqrt(jumpheight * -2f * gravity);
            doublejumped = false;
        }
        // The air jump is only allowed while doublejumped is false. It starts true and becomes
        // false only through a ground jump, so walking off an edge without jumping first allows no
        // air jump.
        if (!isGrounded && player.GetButtonDown("Jump") && doublejumped == false) {
            velocity.y = Mathf.Sqrt(jumpheight * -2f * gravity);
            doublejumped = true;
        }

        direction = direction + (transform.right * horizontal * moveSpeed);

        if (isGrounded && direction.y <= 0) {
            // A small downward push while grounded keeps the controller in contact with the ground
            // so that isGrounded stays true.
            direction.y = -2f;
        }
        if (isGrounded && velocity.y < 0) {
            velocity.y = 0f;
        }
        // Move Character
        characterController.Move(direction * Time.deltaTime);

        // Apply Gravity
        if (!isGrounded) {
            velocity.y += gravity * Time.deltaTime;
        }

        // Apply Movement
        characterController.Move(velocity * Time.deltaTime);
    }

    void FixedUpdate() {
        if (transform.position.y < -10) {
            // The controller is disabled while the position is set and then enabled again, so it
            // does not keep its old position over the new one.
            characterController.enabled = false;
            transform.position = new Vector3(0, 1, 0);
            characterController.enabled = true;
            velocity = Vector3.zero;
        }
    }
}
