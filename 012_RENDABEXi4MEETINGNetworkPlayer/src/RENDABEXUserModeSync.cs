using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Manager;
using Mirror;
using System;

namespace RENDABEX.i4MEETING.Network.Player
{
    /// <summary>
    /// The user's role in the meeting ("user", "presenter" or "admin"), as the meeting service
    /// gave it at the look-up and sets it through the server; on the local player it becomes the
    /// user's presenter and admin rights.
    /// </summary>
    public class RENDABEXUserModeSync : NetworkBehaviour
    {
        [SyncVar(hook = nameof(UsermodeChanged))]
        private string usermode = "";

        public string Usermode
        {
            get => usermode;
            set => usermode = value;
        }

        public bool IsAdmin => string.Equals(usermode, "admin", StringComparison.OrdinalIgnoreCase);

        public bool IsPresenter => IsAdmin || string.Equals(usermode, "presenter", StringComparison.OrdinalIgnoreCase);

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            CmdSetUsermode(RENDABEXNetworkManager.RENDABEXSingelton.userMode);
        }

        [Command]
        private void CmdSetUsermode(string mode)
        {
            usermode = mode ?? "";
        }

        private void UsermodeChanged(string oldValue, string newValue)
        {
            if (isLocalPlayer && RENDABEXUserRightsManager.Instance != null)
            {
                RENDABEXUserRightsManager.Instance.Admin = IsAdmin;
                RENDABEXUserRightsManager.Instance.Presenter = IsPresenter;
            }
        }
    }
}
