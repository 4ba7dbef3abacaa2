/*
 * Static relay of login, logout and meeting-join notifications. Code that detects one of these
 * outcomes calls the matching raise method, and every handler subscribed to the paired event then
 * runs at once on the caller's thread, in subscription order. Each raise method does nothing when
 * no handler is attached. Each RemoveAllListeners method detaches every handler of its event.
 * Because the events are static, subscriptions outlive any one object until they are removed or
 * cleared here. Only JoinMeetingError carries data, an error string passed through unchanged.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class PrireToInfoEvents
    {
        public static event Action OnLoggedInWithCredientialsSuccess;
        public static void LoggedInWithCredientialsSuccess() { OnLoggedInWithCredientialsSuccess?.Invoke(); }
        /// <summary>
        /// Walks a snapshot taken by GetInvocationList, so removing entries inside the loop is
        /// allowed. A handler added twice appears twice and is removed twice, leaving the event
        /// null.
        /// </summary>
        public static void LoggedInWithCredientialsSuccessRemoveAllListeners()
        {
            if (OnLoggedInWithCredientialsSuccess != null)
            {
                foreach (Action action in OnLoggedInWithCredientialsSuccess.GetInvocationList())
                {
                    OnLoggedInWithCredientialsSuccess -= action;
                }
            }
        }

        public static event Action OnLoggedInWithCredientalsError;
        /// <summary>
        /// As with the other raise methods, an exception thrown by one handler stops the remaining
        /// handlers and reaches the caller.
        /// </summary>
        public static void LoggedInWithCredientalsError() { OnLoggedInWithCredientalsError?.Invoke(); }
        public static void LoggedInWithCredientalsErrorRemoveAllListeners()
        {
            if (OnLoggedInWithCredientalsError != null)
            {
                foreach (Action action in OnLoggedInWithCredientalsError.GetInvocationList())
                {
                    OnLoggedInWithCredientalsError -= action;
                }
            }
        }

        public static event Action OnLoggedOutWithCredientalsSuccess;
        public static void LoggedOutWithCredientalsSuccess() { OnLoggedOutWithCredientalsSuccess?.Invoke(); }
        public static void LoggedOutWithCredientalsSuccessRemoveAllListeners()
        {
            if (OnLoggedOutWithCredientalsSuccess != null)
            {
                foreach (Action action in OnLoggedOutWithCredientalsSuccess.GetInvocationList())
                {
                    OnLoggedOutWithCredientalsSuccess -= action;
                }
            }
        }

        public static event Action OnLoggedOutWithCredientalsError;
        public static void LoggedOutWithCredientalsError() { OnLoggedOutWithCredientalsError?.Invoke(); }
        public static void LoggedOutWithCredientalsErrorRemoveAllListeners()
        {
            if (OnLoggedOutWithCredientalsError != null)
            {
                foreach (Action action in OnLoggedOutWithCredientalsError.GetInvocationList())
                {
                    OnLoggedOutWithCredientalsError -= action;
                }
            }
        }

        public static event Action<string> OnJoinMeetingError;
        /// <summary>
        /// The string is forwarded as given, including null or empty, and every handler receives
        /// the same string.
        /// </summary>
        public static void JoinMeetingError(string Error) { OnJoinMeetingError?.Invoke(Error); }
        public static void JoinMeetingErrorRemoveAllListeners()
        {
            if (OnJoinMeetingError != null)
            {
                foreach (Action<string> action in OnJoinMeetingError.GetInvocationList())
                {
                    OnJoinMeetingError -= action;
                }
            }
        }

        public static event Action OnJoinMeeting;
        public static void JoinMeeting() { OnJoinMeeting?.Invoke(); }
        public static void JoinMeetingRemoveAllListeners()
        {
            if (OnJoinMeeting != null)
            {
                foreach (Action action in OnJoinMeeting.GetInvocationList())
                {
                    OnJoinMeeting -= action;
                }
            }
        }        
    }
}
