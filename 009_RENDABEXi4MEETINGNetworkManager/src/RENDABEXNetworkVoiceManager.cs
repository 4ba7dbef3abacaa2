/*
 * Holds the meeting's voice state and syncs it from server to clients: a voice mode, a blend value
 * and a per-connection can-talk flag. Server-only setters write these values, and the SyncVar
 * hooks turn client-side changes into voice events. While the server runs, every connecting client
 * gets a can-talk entry based on the current mode, and the entry is removed again when that client
 * disconnects. On clients the instance registers itself with ManagerService under the global
 * meeting ID and unregisters when it stops.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager {

    public partial class RENDABEXNetworkVoiceManager : MeetingManager {
        #region Mirror SyncVar

        /// <summary>
        /// Stored as an int and cast to the VoiceMode enum when read; it starts in Moderation.
        /// </summary>
        [SyncVar(hook = nameof(VoiceModeChanged))]
        private int SyncVoiceMode = (int)Globals.VoiceMode.Moderation;

        [SyncVar(hook = nameof(SpecialBlendChanged))]
        private float SyncSpecialBlend;

        /// <summary>
        /// Keyed by connection ID. Only the server writes to it, and clients receive its changes
        /// through the callback.
        /// </summary>
        private readonly SyncDictionary<int, bool> PlayerCanTalkDict = new SyncDictionary<int, bool>();
        #endregion Mirror SyncVar

        private string LogTag => LoggingTag + "Voice Manager ";
        public Globals.VoiceMode MeetingVoiceMode => (Globals.VoiceMode)SyncVoiceMode;

        public float SpecialBlend => SyncSpecialBlend;

        private void SpecialBlendChanged(float oldValue, float newValue) {
            // Events are raised only when the value really changes.
            if (oldValue != newValue) {
                RENDABEXVoiceEvents.SpecialBlendVoiceChanged(newValue);
            }
        }

        private void VoiceModeChanged(int oldValue, int newValue) {
            if (oldValue != newValue) {
                RENDABEXVoiceEvents.MeetingVoiceModeChanged(newValue);
            }
        }

        [Server]
        public void SetMeetingVoiceMode(Globals.VoiceMode mode) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXNetworkVoiceManager::SetMeetingVoiceMode(RENDABEX.i4MEETING.Globals.VoiceMode)' called when server was not active");
                return;
            }
            SyncVoiceMode = (int)mode;
        }

        [Server]
        public void SetSpecialBlend(float blend) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXNetworkVoiceManager::SetSpecialBlend(System.Single)' called when server was not active");
                return;
            }
            SyncSpecialBlend = blend;
        }

        [Server]
        public void SetPlayerCanTalk(int ConnectionID, bool canTalk) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXNetworkVoiceManager::SetPlayerCanTalk(System.Int32,System.Boolean)' called when server was not active");
                return;
            }

            // Inserts a new entry or overwrites an existing one, so it works for unknown
            // connection IDs too.
            if (PlayerCanTalkDict.ContainsKey(ConnectionID)) {
                PlayerCanTalkDict[ConnectionID] = canTalk;
            }
            else {
                PlayerCanTalkDict.Add(ConnectionID, canTalk);
            }
        }

        public override void OnStartClient() {
            base.OnStartClient();
            PlayerCanTalkDict.Callback += PlayerCanTalk_Callback;
            // Registered under the network manager's meeting ID rather than this object's team ID,
            // and unregistered with the same key in OnStopClient.
            ManagerService<RENDABEXNetworkVoiceManager>.RegisterManager(Core.RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient() {
            base.OnStopClient();
            PlayerCanTalkDict.Callback -= PlayerCanTalk_Callback;
            ManagerService<RENDABEXNetworkVoiceManager>.UnregiserManager(Core.RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartServer() {
            base.OnStartServer();
            // These events are unsubscribed in OnStopServer, so a restarted server does not add a
            // second handler.
            NetworkServer.OnConnectedEvent += ClientConncted;
            NetworkServer.OnDisconnectedEvent += ClientDisconncted;
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopServer() {
            base.OnStopServer();
            NetworkServer.OnConnectedEvent -= ClientConncted;
            NetworkServer.OnDisconnectedEvent -= ClientDisconncted;
            Debug.Log(LogTag + "Stop");
        }

        private void ClientConncted(NetworkConnectionToClient obj) {
            // Only FreeSpeak lets new clients talk; NoMeeting, Moderation and any unknown mode
            // start them muted. For example, a client joining during Moderation gets false until
            // SetPlayerCanTalk changes it.
            var canSpeak = MeetingVoiceMode switch {
                Globals.VoiceMode.NoMeeting => false,
                Globals.VoiceMode.Moderation => false,
                Globals.VoiceMode.FreeSpeak => true,
                _ => false,
            };
            PlayerCanTalkDict.Add(obj.connectionId, canSpeak);
        }

        private void ClientDisconncted(NetworkConnectionToClient obj) {
            PlayerCanTalkDict.Remove(obj.connectionId);
        }

        /// <summary>
        /// Unknown connection IDs return false.
        /// </summary>
        public bool GetPlayerCanTalk(int ConnectionID) {
            bool CanTalk = false;
            if (PlayerCanTalkDict.ContainsKey(ConnectionID)) {
                CanTalk = PlayerCanTalkDict[ConnectionID];
            }
            return CanTalk;
        }
    }
}
