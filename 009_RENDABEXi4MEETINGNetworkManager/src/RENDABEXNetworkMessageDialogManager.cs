/*
 * Lets the server show an info message dialog on every client. The server-only
 * SendMessageDialogToAll invokes a client RPC, and each client passes the text, with the title
 * "Info", to the radial message event. Clients register the manager under the meeting ID on start
 * and unregister it on stop.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Utility;
using Mirror;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace RENDABEX.i4MEETING.Network.Manager
{
    public class RENDABEXNetworkMessageDialogManager : MeetingManager
    {
        private string LogTag { get { return LoggingTag + "Network Message Dialog Manager "; } }

        public override void OnStartClient()
        {
            base.OnStartClient();
            
            ManagerService<RENDABEXNetworkMessageDialogManager>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient()
        {
            base.OnStopClient();

            ManagerService<RENDABEXNetworkMessageDialogManager>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            Debug.Log(LogTag + "Stop");
        }

        [Server]
        public void SendMessageDialogToAll(string MessageText)
        {
            RPC_GotMessageFromServer(MessageText);
        }

        /// <summary>
        /// Called on the server, this runs on the clients; the text arrives unchanged and the title
        /// is fixed.
        /// </summary>
        [ClientRpc]
        private void RPC_GotMessageFromServer(string MessageText)
        {
            RENDABEXRadialEvents.MessageReceive("Info", MessageText);
        }
    }
}
