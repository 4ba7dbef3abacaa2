using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// Announces each user's right to talk as it changes; a user who leaves can no longer talk.
    /// </summary>
    public partial class RENDABEXNetworkVoiceManager
    {
        private void PlayerCanTalk_Callback(SyncDictionary<int, bool>.Operation op, int connectionID, bool canTalk)
        {
            bool removed = op == SyncDictionary<int, bool>.Operation.OP_REMOVE || op == SyncDictionary<int, bool>.Operation.OP_CLEAR;
            RENDABEXVoiceEvents.PlayerCanTalkChanged(connectionID, !removed && canTalk);
        }
    }
}
