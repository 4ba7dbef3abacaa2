/*
 * Drives the player's animator each frame from Rewired input and the IPlayer movement state, for
 * the local non-VR player only. Start caches the NetworkAnimator and IPlayer. It fetches the
 * Rewired player only on non-server platforms that are either non-VR or mobile. Update returns
 * early unless both references exist, the player is local and the platform is not VR. Triggers go
 * through NetworkAnimator.SetTrigger, while bools and floats are set directly on its animator.
 */
using RENDABEX.i4MEETING.Interface;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace RENDABEX.i4MEETING.Player.Common
{
    using PlatformHelper = RENDABEX.i4MEETING.PlatformHelper.RENDABEXPlatformHelper;

    [RequireComponent(typeof(IPlayer))]
    [RequireComponent(typeof(NetworkAnimator))]
    public class PlayerAnimation : MonoBehaviour
    {
        // ========================================================================================================

        private NetworkAnimator networkAnimator;
        private IPlayer player;
        /// <summary>
        /// Stays null on the server and on non-mobile VR, which makes Update skip all animation
        /// there.
        /// </summary>
        private Rewired.Player RewiredPlayer;

        // ========================================================================================================

        void Start()
        {
            // Get necessary references
            networkAnimator = GetComponent<NetworkAnimator>();
            player = GetComponent<IPlayer>();

            if (PlatformHelper.IsServerPlatform)
            {
                return;
            }
            if (!PlatformHelper.IsVR || PlatformHelper.IsMobilePlatform)
            {
                RewiredPlayer = Rewired.ReInput.players.GetPlayer(0);

            }
        }

        // ========================================================================================================

        // Animation control is handled here
        void Update()
        {
            // Only the local player is supposed to control animations

            // Skip control, if player is null
            if (player == null || RewiredPlayer == null)
            {
                return;
            }
            // Skip control, if player is not local player
            if (!player.PlayerIsLocalPlayer)
            {
                return;
            }

            // Mobile VR still gets a Rewired player in Start, so this check is what stops
            // animation control there.
            if (PlatformHelper.IsVR)
            {
                return;
            }

            // Crouch mechanic

            if (RewiredPlayer.GetButtonDown("DUCK"))
            {
                // Crouch follows the button hold: a press sets it true and the release sets it
                // back to false.
                networkAnimator.animator.SetBool("Crouch", true);
            }
            if (RewiredPlayer.GetButtonUp("DUCK"))
            {
                networkAnimator.animator.SetBool("Crouch", false);
            }
            // Wink input button

            if (RewiredPlayer.GetButtonDown("WAVE"))
            {
                networkAnimator.SetTrigger("wink");
            }

            // Dance input button

            if (RewiredPlayer.GetButtonDown("DANCE"))
            {
                networkAnimator.SetTrigger("dance");
            }

            // Thumb stick to turn left and right, eventually, when Mouselook is turned off

            if (Cursor.lockState == CursorLockMode.Locked)
            {
                // Turn follows the horizontal view axis only while the cursor is locked. Otherwise
                // it is forced to 0, so the avatar does not keep turning from a stale value.
                networkAnimator.animator.SetFloat("Turn", RewiredPlayer.GetAxis("HORIZONTALVIEW"));
            }
            else
            {
                networkAnimator.animator.SetFloat("Turn", 0);
            }

            // Jump trigger ONLY ONCE when button down

            if (player.PlayerIsGrounded && RewiredPlayer.GetButtonDown("JUMP"))
            {
                networkAnimator.SetTrigger("jump");
            }

            // Both jump checks read the same press. A grounded press fires jump, and an airborne
            // press fires doubleJump only if no double jump has happened yet, so one press fires
            // at most one trigger.
            if (!player.PlayerIsGrounded && RewiredPlayer.GetButtonDown("JUMP") && !player.PlayerDoublejumped)
            {
                networkAnimator.SetTrigger("doubleJump");
            }

            // Walking speed and direction of mouse move as blend tree

            networkAnimator.animator.SetFloat("WalkSpeed", player.PlayerSpeed);
            // Running doubles both blend inputs, so a vertical move of 0.5 is sent as 1.0 while
            // running.
            networkAnimator.animator.SetFloat("BlendVertical", player.PlayerIsRunning ? player.PlayerVertivalMove * 2 : player.PlayerVertivalMove);
            networkAnimator.animator.SetFloat("BlendHorizontal", player.PlayerIsRunning ? player.PlayerHorizontalMove * 2 : player.PlayerHorizontalMove);
            networkAnimator.animator.SetBool("running", player.PlayerIsRunning);
            // Parameter names must match the animator controller's spelling exactly, or the value
            // no longer reaches the animator.
            networkAnimator.animator.SetBool("isGournded", player.PlayerIsGrounded);
        }
    }
}
