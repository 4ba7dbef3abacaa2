using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using Rewired;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Player
{
    /// <summary>
    /// A user in a meeting. The local user's character walks, strafes, runs and jumps under
    /// gravity and is taken to the places the HUD, the radial menu and the visit points ask for;
    /// every copy carries what the others see of the user (name, colour, meeting, connection),
    /// and the local one makes the handshake with the server.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public partial class RENDABEXPlayerController : NetworkBehaviour, IPlayer
    {
        #region Fields

        [Header("Components")]
        [SerializeField] private Transform head;
        public CharacterController characterController;

        [Header("Movement Settings")]
        public float moveSpeed = 3f;
        public float jumpheight = 1f;
        public float gravity = -9.81f;

        [Header("Diagnostics")]
        public bool doublejumped = true;
        public float horizontal;
        public float vertical;
        public bool running;
        public Vector3 velocity;

        [SyncVar(hook = nameof(PlayerNameChanged))]
        private string playerName = "";

        [SyncVar(hook = nameof(SkinColorChanged))]
        private Color skinColor = Color.white;

        [SyncVar]
        private string meetingID = "";

        [SyncVar]
        private int connectionID = -1;

        [SyncVar]
        private Vector3 headRotationEuler;

        private Rewired.Player input;

        /// <summary>In VR: the XR rig, which the local player carries.</summary>
        private Transform rig;

        #endregion

        #region IPlayer

        public string PlayerName => playerName;
        public int PlayerConnectionID => connectionID;
        public uint PlayerUnetID => netId;
        public string PlayerMeetingID => meetingID;
        public Color PlayerSkinColor => skinColor;
        public bool IsPresenter => GetComponent<RENDABEXUserModeSync>() != null && GetComponent<RENDABEXUserModeSync>().IsPresenter;
        public bool PlayerIsLocalPlayer => isLocalPlayer;
        public float PlayerSpeed { get => moveSpeed; set => moveSpeed = value; }
        public bool PlayerIsGrounded => characterController != null && characterController.isGrounded;
        public bool PlayerDoublejumped => doublejumped;
        public bool PlayerIsRunning => running;
        public float PlayerVertivalMove => vertical;
        public float PlayerHorizontalMove => horizontal;
        public Vector3 PlayerHeadRotationEuler => headRotationEuler;

        #endregion

        public Transform GetHeadTransform()
        {
            return head != null ? head : transform;
        }

        public bool CheckIsLocalPlayer()
        {
            return isLocalPlayer;
        }

        #region Mirror Callbacks

        public override void OnStartServer()
        {
            base.OnStartServer();
            connectionID = connectionToClient != null ? connectionToClient.connectionId : -1;
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
            if (!isLocalPlayer)
            {
                RENDABEXCharacterEvents.NewUserJoined();
            }
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            if (!isLocalPlayer)
            {
                RENDABEXCharacterEvents.UserLeave();
            }
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            if (characterController == null)
            {
                characterController = GetComponent<CharacterController>();
            }
            input = ReInput.players.GetPlayer(0);
            jumpheight = PlayerPrefs.GetInt("JumpStrength", (int)jumpheight);
            if (PlayerPrefs.HasKey("MoveSpeed"))
            {
                moveSpeed = RENDABEXPlayerMoveSpeed.SpeedFromStep(PlayerPrefs.GetFloat("MoveSpeed"));
            }

            RENDABEXNetworkManager manager = RENDABEXNetworkManager.RENDABEXSingelton;
            manager.localPlayer = gameObject;
            Color color = new Color(PlayerPrefs.GetFloat("PlayerColorRed", 0.887f), PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f), PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f));
            CmdSetPlayer(manager.playername, manager.MeetingID, color);
            manager.sendClientConnectMessage(true);

            RENDABEXCharacterEvents.OnTeleportToPosition += TeleportToPosition;
            RENDABEXVisitPointsEvents.OnTeleportToVisitPoint += TeleportToVisitPoint;
            RENDABEXCharacterEvents.OnShowMyName += ShowMyName;
            RENDABEXCharacterEvents.OnChangeCharColor += ChangeCharColor;
            RENDABEXCharacterEvents.OnReloadModel += ReloadModel;
            StartMeeting();

            // The user's eyes: the main camera at the head. In VR the player carries the XR rig
            // that holds it, and RENDABEXGetCameraSetup puts the camera on the player.
            Transform view = Camera.main.transform;
            if (RENDABEXPlatformHelper.IsVR)
            {
                rig = view.root;
                rig.SetParent(transform, false);
            }
            view.SetParent(GetHeadTransform(), false);
        }

        public override void OnStopLocalPlayer()
        {
            base.OnStopLocalPlayer();
            RENDABEXCharacterEvents.OnTeleportToPosition -= TeleportToPosition;
            RENDABEXVisitPointsEvents.OnTeleportToVisitPoint -= TeleportToVisitPoint;
            RENDABEXCharacterEvents.OnShowMyName -= ShowMyName;
            RENDABEXCharacterEvents.OnChangeCharColor -= ChangeCharColor;
            RENDABEXCharacterEvents.OnReloadModel -= ReloadModel;
            StopMeeting();

            // The camera and the rig stay in the scene when the player goes.
            Camera.main.transform.SetParent(null);
            if (rig != null)
            {
                rig.SetParent(null);
            }
        }

        #endregion

        #region Server

        /// <summary>
        /// The user's name, colour and meeting; the meeting is also the player's team, so that the
        /// server finds the meeting's users.
        /// </summary>
        [Command]
        private void CmdSetPlayer(string name, string meeting, Color color)
        {
            playerName = name;
            meetingID = meeting.ToUpper();
            skinColor = color;
            NetworkTeam team = GetComponent<NetworkTeam>();
            if (team != null)
            {
                team.teamId = meetingID;
            }
            SetNameOnServer(name);
        }

        [Command]
        private void CmdSetName(string name)
        {
            SetNameOnServer(name);
        }

        private void SetNameOnServer(string name)
        {
            playerName = name;
            if (ManagerService<PlayerNameManager>.TryGetManager(meetingID, out var names))
            {
                names.SetPlayerName(netId, name);
            }
        }

        [Command]
        private void CmdSetColor(Color color)
        {
            skinColor = color;
        }

        [Command]
        private void CmdSetHeadRotation(Vector3 euler)
        {
            headRotationEuler = euler;
        }

        #endregion

        #region Client

        private void PlayerNameChanged(string oldValue, string newValue)
        {
            RENDABEXCharacterEvents.NameChanged(netId, newValue);
            if (!isLocalPlayer)
            {
                RENDABEXCharacterEvents.OtherUserChangedName();
            }
        }

        private void SkinColorChanged(Color oldValue, Color newValue)
        {
            if (!isLocalPlayer)
            {
                RENDABEXCharacterEvents.OtherUserChangedColor();
            }
        }

        /// <summary>After a factory reset: the saved (default) colour again.</summary>
        private void ReloadModel()
        {
            CmdSetColor(new Color(PlayerPrefs.GetFloat("PlayerColorRed", 0.887f), PlayerPrefs.GetFloat("PlayerColorGreen", 0.615f), PlayerPrefs.GetFloat("PlayerColorBlue", 0.213f)));
        }

        private void ShowMyName(string name)
        {
            CmdSetName(name);
        }

        private void ChangeCharColor(float red, float green, float blue)
        {
            CmdSetColor(new Color(red, green, blue));
        }

        /// <summary>
        /// Puts the character at the place given; the character controller is off meanwhile, so
        /// that it does not push the character back.
        /// </summary>
        public void TeleportToPosition(Vector3 position, Quaternion rotation)
        {
            bool controllerWasOn = characterController != null && characterController.enabled;
            if (characterController != null)
            {
                characterController.enabled = false;
            }
            transform.SetPositionAndRotation(position, rotation);
            velocity = Vector3.zero;
            if (characterController != null)
            {
                characterController.enabled = controllerWasOn;
            }
        }

        private void TeleportToVisitPoint(Vector3 position, Vector3 rotation)
        {
            TeleportToPosition(position, Quaternion.Euler(0f, rotation.y, 0f));
        }

        /// <summary>
        /// Goes to the meeting's visit point with that number (1 is the first).
        /// </summary>
        public void visitPointByNumber(int number)
        {
            if (ManagerService<RENDABEXSpawnPositionManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager))
            {
                var point = manager.GetVisitPointByNumber(number);
                TeleportToVisitPoint(point.Position, point.Rotation);
            }
        }

        private void Update()
        {
            if (isLocalPlayer && input != null)
            {
                UpdateTools();
            }
            if (isLocalPlayer && rig != null)
            {
                // In VR the rig's moves (teleport, snap turn) are the player's and the headset turns
                // the head; the character controller does not walk it.
                transform.SetPositionAndRotation(rig.position, rig.rotation);
                rig.localPosition = Vector3.zero;
                rig.localRotation = Quaternion.identity;
                GetHeadTransform().SetPositionAndRotation(Camera.main.transform.position, Camera.main.transform.rotation);
                return;
            }
            if (!isLocalPlayer || input == null || characterController == null)
            {
                return;
            }

            // Read also while the character controller is off (free flight steers by them).
            horizontal = input.GetAxis("SHIFT");
            vertical = input.GetAxis("WALK");
            running = input.GetButton("SPRINT");

            // The view (the mouse by default; its sensitivity is the input's): the player turns
            // about its up axis, the head looks up and down, at most straight up or down.
            transform.Rotate(0f, input.GetAxis("HORIZONTALVIEW"), 0f);
            if (head != null)
            {
                Vector3 look = head.localEulerAngles;
                look.x = Mathf.Clamp(Mathf.DeltaAngle(0f, look.x) - input.GetAxis("VERTICALVIEW"), -90f, 90f);
                head.localEulerAngles = look;
            }

            // Fallen out of the world: whoever handles it puts the player back.
            if (transform.position.y < -10f)
            {
                RENDABEXCharacterEvents.FallingInfinite();
            }

            if (!characterController.enabled)
            {
                return;
            }

            // The eye height chosen in the options menu (metres above the player's feet).
            if (head != null)
            {
                Vector3 eyes = head.localPosition;
                eyes.y = PlayerPrefs.GetFloat("PlayerHight", eyes.y);
                head.localPosition = eyes;
            }

            bool isGrounded = characterController.isGrounded;
            Vector3 direction = transform.forward * vertical * moveSpeed * (running ? 3f : 1f) + transform.right * horizontal * moveSpeed;

            if (input.GetButtonDown("JUMP") && (isGrounded || !doublejumped))
            {
                doublejumped = !isGrounded;
                jumpheight = PlayerPrefs.GetInt("JumpStrength", (int)jumpheight);
                velocity.y = Mathf.Sqrt(jumpheight * -2f * gravity);
            }
            if (isGrounded && velocity.y < 0f)
            {
                velocity.y = -2f;
            }
            else
            {
                velocity.y += gravity * Time.deltaTime;
            }
            characterController.Move((direction + velocity) * Time.deltaTime);

            Vector3 euler = GetHeadTransform().eulerAngles;
            if (euler != headRotationEuler)
            {
                CmdSetHeadRotation(euler);
            }
        }

        #endregion
    }
}
