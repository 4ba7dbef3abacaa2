/*
 * Connects the local chat UI to the synced message list. While this component is enabled, each
 * outgoing message becomes a command, but only on a client with chat on whose registered manager
 * for the current meeting is this instance. With several chat objects present, one send therefore
 * yields one command. The server checks m_ChatEnabled again before it appends. Each synced add,
 * insert or set is raised as a received message, and a clear empties the chat view.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// The chat's network ends: a message the local user sends goes to the server through the
    /// meeting's chat manager, and each change of the synced list is announced.
    /// </summary>
    public partial class RENDABEXNetworkChat
    {
        private void OnEnable()
        {
            RENDABEXChatSystemEvents.OnSendNewTextMessge += SendTextChatMessage;
        }

        private void OnDisable()
        {
            RENDABEXChatSystemEvents.OnSendNewTextMessge -= SendTextChatMessage;
        }

        private void SendTextChatMessage(string username, string message, long utcTimeStamp)
        {
            if (isClient && m_ChatEnabled && ManagerService<RENDABEXNetworkChat>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out var manager) && manager == this)
            {
                CmdAddTextChatMessage(username, message, utcTimeStamp);
            }
        }

        /// <summary>
        /// Any client may call this because requiresAuthority is false; the name and timestamp are
        /// used as the client sent them.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdAddTextChatMessage(string username, string message, long utcTimeStamp)
        {
            if (m_ChatEnabled)
            {
                AddTextChatMessage(username, message, utcTimeStamp);
            }
        }

        private void ChatMessageList_Callback(SyncList<RENDABEXNetworkChatMessage>.Operation op, int index, RENDABEXNetworkChatMessage oldItem, RENDABEXNetworkChatMessage newItem)
        {
            switch (op)
            {
                case SyncList<RENDABEXNetworkChatMessage>.Operation.OP_ADD:
                case SyncList<RENDABEXNetworkChatMessage>.Operation.OP_INSERT:
                case SyncList<RENDABEXNetworkChatMessage>.Operation.OP_SET:
                    RENDABEXChatSystemEvents.ReceivedNewTextMessge(newItem.Name, newItem.Message, newItem.UtcTimeStamp);
                    break;
                case SyncList<RENDABEXNetworkChatMessage>.Operation.OP_CLEAR:
                    RENDABEXChatSystemEvents.ClearTextChat();
                    break;
            }
        }
    }
}
