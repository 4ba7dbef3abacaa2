/*
 * Static event hub: the start, stop and send-message calls raise matching static events for any
 * registered listeners, and each RemoveAllListeners method detaches every listener from its event.
 * Because the events are static, listeners stay attached until they are removed.
 */
using System;

namespace RENDABEX.i4MEETING.ServerEvents
{
    public static class RENDABEXNetworkEvents
    {
        
        #region Exposed Server Uses
        
        
        public static event Action OnStartServer;
        public static void StartServer()
        {
            // With no listeners the event is null and the call does nothing.
            OnStartServer?.Invoke();

        }

        public static void StartServerRemoveAllListeners()
        {
            // GetInvocationList returns a copy, so removing delegates inside the loop is allowed;
            // afterwards the event is null.
            if (OnStartServer != null)
                foreach (Delegate d in OnStartServer.GetInvocationList())
                {
                    OnStartServer -= (Action) d;
                }
        }

        public static event Action OnStopServer;
        public static void StopServer()
        {
            OnStopServer?.Invoke();
            
        }
        
        public static void StopServerRemoveAllListeners()
        {
            if (OnStopServer != null)
                foreach (Delegate d in OnStopServer.GetInvocationList())
                {
                    OnStopServer -= (Action) d;
                }
        }

        public static event Action<string> OnServerSendWrappedMessage;
        public static void ServerSendWrappedMessage(string Message)
        {
            // Listeners get the same string in subscription order; if one throws, later ones are
            // not called.
            OnServerSendWrappedMessage?.Invoke(Message);
            
        }
        public static void ServerSendWrappedMessageRemoveAllListeners()
        {
            if (OnServerSendWrappedMessage != null)
                foreach (Delegate d in OnServerSendWrappedMessage.GetInvocationList())
                {
                    OnServerSendWrappedMessage -= (Action<string>) d;
                }
        }

        
        #endregion
    }
}
