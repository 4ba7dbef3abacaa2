/*
 * Holds a synced map from network id to player name. The server writes it through SetPlayerName
 * and removes a player's entry when that connection drops, while each client registers this
 * manager under its meeting id and reacts to changes. The start and stop overrides pair each
 * subscription and registration with its removal, so a restarted server or client does not get
 * callbacks twice.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// The names of a meeting's players by their network id, kept by the server as the players
    /// give them and announced on the clients as they change.
    /// </summary>
    public class PlayerNameManager : MeetingManager
    {
        public readonly SyncDictionaryNameNetID PlayerNames = new SyncDictionaryNameNetID();

        private string LogTag { get { return LoggingTag + "Player Name Manager "; } }

        public override void OnStartServer()
        {
            base.OnStartServer();
            NetworkServer.OnDisconnectedEvent += ClientDisconnected;
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            NetworkServer.OnDisconnectedEvent -= ClientDisconnected;
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
            PlayerNames.Callback += PlayerNames_Callback;
            ManagerService<PlayerNameManager>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            PlayerNames.Callback -= PlayerNames_Callback;
            ManagerService<PlayerNameManager>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            Debug.Log(LogTag + "Stop");
        }

        public string GetPlayerName(uint netID)
        {
            // An unknown id yields an empty string rather than null.
            return PlayerNames.TryGetValue(netID, out string name) ? name : "";
        }

        [Server]
        public void SetPlayerName(uint netID, string name)
        {
            PlayerNames[netID] = name;
        }

        private void ClientDisconnected(NetworkConnectionToClient conn)
        {
            // A connection that never got a player object has no identity, so there is no entry to
            // remove.
            if (conn.identity != null)
            {
                PlayerNames.Remove(conn.identity.netId);
            }
        }

        private void PlayerNames_Callback(SyncDictionaryNameNetID.Operation op, uint netID, string name)
        {
            // A change to the local player's own entry is not announced; while there is no local
            // player yet, every change counts as another user's.
            if (NetworkClient.localPlayer == null || NetworkClient.localPlayer.netId != netID)
            {
                RENDABEXCharacterEvents.OtherUserChangedName();
            }
        }
    }
}
