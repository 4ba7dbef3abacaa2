/*
 * Static events for the text chat. Outgoing messages go through SendNewTextMessage and incoming
 * ones through ReceivedNewTextMessge, while ClearTextChat and ChatStatusChanged carry signals for
 * the chat view. Both message events share the same signature of username, message text and a long
 * timestamp, and the timestamp is relayed without conversion. Each event can be emptied with its
 * RemoveAllListeners method.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXChatSystemEvents
    {
        public static event Action<string, string, long> OnSendNewTextMessge;
        /// <summary>
        /// The method name and the event name are spelled differently, so subscribers attach to
        /// OnSendNewTextMessge. Arguments go through in username, message, timestamp order.
        /// </summary>
        public static void SendNewTextMessage(string username, string message, long utcTimeStamp) { OnSendNewTextMessge?.Invoke(username, message, utcTimeStamp); }
        public static void SendNewTextMessageRemoveAllListeners()
        {
            if (OnSendNewTextMessge != null)
            {
                foreach (Action<string, string, long> action in OnSendNewTextMessge.GetInvocationList())
                {
                    OnSendNewTextMessge -= action;
                }
            }
        }

        public static event Action<string, string, long> OnReceivedNewTextMessge;
        public static void ReceivedNewTextMessge(string username, string message, long utcTimeStamp) { OnReceivedNewTextMessge?.Invoke(username, message, utcTimeStamp); }
        public static void ReceivedNewTextMessgeRemoveAllListeners()
        {
            if (OnReceivedNewTextMessge != null)
            {
                foreach (Action<string, string, long> action in OnReceivedNewTextMessge.GetInvocationList())
                {
                    OnReceivedNewTextMessge -= action;
                }
            }
        }

        public static event Action OnClearTextChat;
        public static void ClearTextChat() { OnClearTextChat?.Invoke(); }
        public static void ClearTextChatRemoveAllListeners()
        {
            if (OnClearTextChat != null)
            {
                foreach (Action i in OnClearTextChat.GetInvocationList())
                {
                    OnClearTextChat -= i;
                }
            }
        }

        public static event Action<bool> OnChatStatusChanged;
        /// <summary>
        /// The bool is forwarded unchanged. This class keeps no copy of the current status, so a
        /// handler attached late only learns it at the next raise.
        /// </summary>
        public static void ChatStatusChanged(bool value) { OnChatStatusChanged?.Invoke(value); }
        public static void ChatStatusChangedRemoveAllListeners()
        {
            if (OnChatStatusChanged != null)
            {
                foreach (Action<bool> i in OnChatStatusChanged.GetInvocationList())
                {
                    OnChatStatusChanged -= i;
                }
            }
        }
    }
}
