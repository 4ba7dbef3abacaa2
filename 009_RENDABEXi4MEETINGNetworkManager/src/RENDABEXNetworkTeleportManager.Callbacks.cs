/*
 * Maps each change of the synced teleport-request dictionary to a single teleport event for that
 * connection id. A removed entry or a cleared dictionary is reported as the Nothing state. Any
 * value other than Waiting, Accepted or rejected also falls through to the Nothing event.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// Announces each user's teleport request state as it changes.
    /// </summary>
    public partial class RENDABEXNetworkTeleportManager
    {
        private void TeleportRequestDict_Callback(SyncDictionary<int, TeleportRequest>.Operation op, int connectionID, TeleportRequest state)
        {
            if (op == SyncDictionary<int, TeleportRequest>.Operation.OP_REMOVE || op == SyncDictionary<int, TeleportRequest>.Operation.OP_CLEAR)
            {
                // Overwriting state means a removed entry is never reported with its last stored
                // value.
                state = TeleportRequest.Nothing;
            }
            switch (state)
            {
                case TeleportRequest.Waiting:
                    RENDABEXTeleportEvents.UserWaitForTeleport(connectionID);
                    break;
                case TeleportRequest.Accepted:
                    RENDABEXTeleportEvents.UserAcceptForTeleport(connectionID);
                    break;
                case TeleportRequest.rejected:
                    RENDABEXTeleportEvents.UserRejectForTeleport(connectionID);
                    break;
                default:
                    RENDABEXTeleportEvents.NothingStateForTeleport(connectionID);
                    break;
            }
        }
    }
}
