using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using Lean.Localization;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Player
{
    /// <summary>
    /// The local user's part in the meeting: entering makes the HUD; the presenter calls the
    /// others to his place and each of them is asked and answers; the select button works the
    /// tool chosen in the radial menu or the HUD.
    /// </summary>
    public partial class RENDABEXPlayerController
    {
        #region Meeting

        /// <summary>
        /// The last call to a place that a user of this meeting sent.
        /// </summary>
        private TeleportMessage teleportCall;
        private bool hasTeleportCall;

        private void StartMeeting()
        {
            if (RENDABEXUserRightsManager.Instance != null)
            {
                RENDABEXUserRightsManager.Instance.playerTransform = transform;
                RENDABEXUserRightsManager.Instance.isClientStarted = true;
            }

            NetworkClient.ReplaceHandler<TeleportMessage>(OnTeleportMessage);
            RENDABEXCharacterEvents.OnCallAllPlayers += CallAllPlayers;
            RENDABEXTeleportEvents.OnUserWaitForTeleport += UserWaitForTeleport;
            RENDABEXRadialEvents.onGetAskedForPort += AnswerTeleportCall;

            RENDABEXUiEvents.InitPlayerUI();
        }

        private void StopMeeting()
        {
            NetworkClient.UnregisterHandler<TeleportMessage>();
            RENDABEXCharacterEvents.OnCallAllPlayers -= CallAllPlayers;
            RENDABEXTeleportEvents.OnUserWaitForTeleport -= UserWaitForTeleport;
            RENDABEXRadialEvents.onGetAskedForPort -= AnswerTeleportCall;

            if (RENDABEXUserRightsManager.Instance != null)
            {
                RENDABEXUserRightsManager.Instance.isClientStarted = false;
            }
        }

        #endregion

        #region Teleport requests

        /// <summary>
        /// The presenter's call: his place goes to everyone, and the meeting's teleport manager
        /// asks the other users.
        /// </summary>
        private void CallAllPlayers()
        {
            if (ManagerService<RENDABEXNetworkTeleportManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var teleportManager))
            {
                NetworkClient.Send(new TeleportMessage { location = transform.position, rotation = transform.rotation, id = netId });
                teleportManager.CmdTeleportOtherPlayer();
            }
        }

        /// <summary>
        /// The server passes each call on to every user; only the call of another user of this
        /// meeting is kept.
        /// </summary>
        private void OnTeleportMessage(TeleportMessage message)
        {
            if (message.id != netId && NetworkClient.spawned.TryGetValue(message.id, out NetworkIdentity caller)
                && caller.TryGetComponent(out RENDABEXPlayerController callerPlayer) && callerPlayer.PlayerMeetingID == meetingID)
            {
                teleportCall = message;
                hasTeleportCall = true;
            }
        }

        /// <summary>
        /// This user is asked to go to the caller; the answer comes back through GetAskedForPort.
        /// </summary>
        private void UserWaitForTeleport(int connection)
        {
            if (connection != connectionID || RENDABEXDialogManager.Instance == null)
            {
                return;
            }
            RENDABEXDialogManager.Instance.ShowOkCancelDialog(
                LeanLocalization.GetTranslationText("CONTROLL/CALLALLPLAYER", "Call all players"),
                LeanLocalization.GetTranslationText("INGAME/TELEPORT/REQUEST", "The presenter calls all players to his place. Go there?"),
                LeanLocalization.GetTranslationText("INGAME/TELEPORT/ACCEPT", "Yes"),
                LeanLocalization.GetTranslationText("INGAME/TELEPORT/REJECT", "No"),
                () => RENDABEXRadialEvents.GetAskedForPort(true),
                () => RENDABEXRadialEvents.GetAskedForPort(false));
        }

        /// <summary>
        /// The answer goes to the teleport manager; a yes also takes the user to the caller.
        /// </summary>
        private void AnswerTeleportCall(bool answer)
        {
            if (!ManagerService<RENDABEXNetworkTeleportManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var teleportManager))
            {
                return;
            }
            if (answer)
            {
                teleportManager.CmdTeleportAccept();
                if (hasTeleportCall)
                {
                    TeleportToPosition(teleportCall.location, teleportCall.rotation);
                }
            }
            else
            {
                teleportManager.CmdTeleportReject();
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// The select button works as the VR controllers do (held: preview, released: final): while
        /// it is held the laser shows and the info tool previews what the view points at; on release
        /// the info tool marks it.
        /// </summary>
        private void UpdateTools()
        {
            RENDABEXLineRenderer tools = GetComponent<RENDABEXLineRenderer>();
            if (tools == null || RENDABEXRadialMenuManager.Instance == null || RENDABEXPlatformHelper.IsVR)
            {
                return;
            }

            Transform view = GetHeadTransform();
            bool laser = RENDABEXRadialMenuManager.Instance.currentMode == RENDABEXRadialElementFunktion.laserPointer;
            tools.SetRenderer(laser && input.GetButton("SELECT"));
            if (input.GetButton("SELECT"))
            {
                tools.CheckForObject(view.position, view.forward, MarkingMode.Preview);
            }
            else if (input.GetButtonUp("SELECT"))
            {
                tools.CheckForObject(view.position, view.forward, MarkingMode.Final);
            }
        }

        #endregion
    }
}
