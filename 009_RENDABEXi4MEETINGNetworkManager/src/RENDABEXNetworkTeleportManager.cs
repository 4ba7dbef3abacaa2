/*
 * Tracks a teleport request state for each client connection in a synced dictionary keyed by
 * connection ID. A starting client sends a command so the server adds it with Stop, and the server
 * drops the entry when that connection disconnects. When one client asks to teleport the others,
 * every other entry becomes Ask. Each of those clients then answers with an accept or reject
 * command that overwrites its own entry. Clients watch the dictionary through a change callback
 * and can read any connection's state.
 */
using RENDABEX.i4MEETING.Convert;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager
{
    public partial class RENDABEXNetworkTeleportManager : MeetingManager
    {
        private string LogTag { get { return LoggingTag + "Teleport Manager "; } }

        private readonly SyncDictionary<int, TeleportRequest> TeleportRequestDict = new SyncDictionary<int, TeleportRequest>();
        /// <summary>
        /// Set when the server starts and again at each teleport request.
        /// </summary>
        private DateTime lastTeleportRequest;
        private readonly int ResetTeleportRequestSec = 60;

        

        #region Unity Callbacks

        public override void OnStartClient()
        {
            base.OnStartClient();

            TeleportRequestDict.Callback += TeleportRequestDict_Callback;
            ManagerService<RENDABEXNetworkTeleportManager>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");

            // The command is sent after registering; a failure here is only logged, so the client
            // still starts.
            try
            {
                CmdClientConnctedToMeeting();
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at send 'Client is starting' to Teleport Service: " + ex.Message);
            }
        }

        public override void OnStopClient()
        {
            base.OnStopClient();

            TeleportRequestDict.Callback -= TeleportRequestDict_Callback;
            ManagerService<RENDABEXNetworkTeleportManager>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            lastTeleportRequest = DateTime.Now;
            // Server-wide disconnect event; it is removed again in OnStopServer so a stopped
            // manager no longer edits the dictionary.
            NetworkServer.OnDisconnectedEvent += ClientDisconnctedToMeeting;

            Debug.Log(LogTag + "Start");
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            
            NetworkServer.OnDisconnectedEvent -= ClientDisconnctedToMeeting;
            Debug.Log(LogTag + "Stop");
        }

        /// <summary>
        /// Connections with no entry, such as ones not yet announced or already removed, report
        /// Stop.
        /// </summary>
        public TeleportRequest getStatusByConnectionID(int ConnectionID)
        {
            if (TeleportRequestDict.ContainsKey(ConnectionID))
            {
                return TeleportRequestDict[ConnectionID];
            }

            return TeleportRequest.Stop;
        }

        #endregion

        #region Server/Client
        /// <summary>
        /// With requiresAuthority false any client may call it, and Mirror fills sender with the
        /// calling connection on the server. A repeat call keeps the existing state instead of
        /// resetting it.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdClientConnctedToMeeting(NetworkConnectionToClient sender = null)
        {
            if (!TeleportRequestDict.ContainsKey(sender.connectionId))
            {
                TeleportRequestDict.Add(sender.connectionId, TeleportRequest.Stop);
            }
        }

        private void ClientDisconnctedToMeeting(NetworkConnectionToClient sender = null)
        {
            if (TeleportRequestDict.ContainsKey(sender.connectionId))
            {
                TeleportRequestDict.Remove(sender.connectionId);
            }
        }
        #endregion

        #region Server
        [Command(requiresAuthority = false)]
        public void CmdTeleportOtherPlayer(NetworkConnectionToClient sender = null)
        {
            // Keys are collected first and written afterwards because changing a dictionary while
            // enumerating it throws. Example: entries 1, 2 and 3 with sender 2 give an array of
            // size 2 holding 1 and 3; both are then set to Ask, while 2 keeps its state.
            int[] keysToExclude = new int[TeleportRequestDict.Count - 1];
            if(sender != null)
            {
                int i = 0;
                foreach (var pair in TeleportRequestDict)
                {
                    if(pair.Key != sender.connectionId)
                    {
                        keysToExclude[i++] = pair.Key;
                    }
                }

                foreach (int key in keysToExclude)
                {
                    TeleportRequestDict[key] = TeleportRequest.Ask;
                }
            }
            lastTeleportRequest = DateTime.Now;
        }

        [Command(requiresAuthority = false)]
        public void CmdTeleportAccept(NetworkConnectionToClient sender = null)
        {
            if (sender != null)
            {
                // The key comes from the connection Mirror reports, so each client can set only
                // its own entry.
                TeleportRequestDict[sender.connectionId] = TeleportRequest.Accept;
            }
        }

        [Command(requiresAuthority = false)]
        public void CmdTeleportReject(NetworkConnectionToClient sender = null)
        {
            if (sender != null)
            {
                TeleportRequestDict[sender.connectionId] = TeleportRequest.Reject;
            }
        }
        #endregion
    }
}
