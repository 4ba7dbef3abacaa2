/*
 * Keeps the meeting's visit points in a list synced to clients and lets the server register spawn
 * positions. The server adds or clears points; clients read them by 1-based number, all at once,
 * or round-robin through GetNextVisitPosition. Teleporting is not done here: VisitSpawnPoint only
 * raises an event. Clients register the instance with ManagerService under the global meeting ID
 * while they run.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager {

    public partial class RENDABEXSpawnPositionManager : MeetingManager {
        #region Mirror SyncVar

        private readonly SyncList<RENDABEXSpawnTransform> VisitPosition = new SyncList<RENDABEXSpawnTransform>();

        #endregion Mirror SyncVar

        /// <summary>
        /// The round-robin index is per instance and is not synced; it is reset to 0 whenever the
        /// client starts.
        /// </summary>
        private int lastPositon;

        private string LogTag => LoggingTag + "Position Manager ";

        public override void OnStartClient() {
            base.OnStartClient();
            lastPositon = 0;
            VisitPosition.Callback += VisitPosition_Callback;
            ManagerService<RENDABEXSpawnPositionManager>.RegisterManager(Core.RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient() {
            base.OnStopClient();
            VisitPosition.Callback -= VisitPosition_Callback;
            ManagerService<RENDABEXSpawnPositionManager>.UnregiserManager(Core.RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartServer() {
            base.OnStartServer();
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopServer() {
            base.OnStopServer();
            Debug.Log(LogTag + "Stop");
        }

        public void VisitSpawnPoint(Vector3 Position, Vector3 Rotation) {
            RENDABEXVisitPointsEvents.TeleportToVisitPoint(Position, Rotation);
        }

        public RENDABEXSpawnTransform[] GetVisitPoints() {
            var Array = new RENDABEXSpawnTransform[VisitPosition.Count];
            // Returns a copy, so changing the returned array does not change the synced list.
            VisitPosition.CopyTo(Array, 0);
            return Array;
        }

        public RENDABEXSpawnTransform GetVisitPointByNumber(int number) {
            // The number is 1-based: with 3 points, number 3 reads index 2 and number 4 returns a
            // zero position and rotation.
            if (VisitPosition.Count < number) {
                return new RENDABEXSpawnTransform { Position = Vector3.zero, Rotation = Vector3.zero };
            }
            else {
                return VisitPosition[number - 1];
            }
        }

        public RENDABEXSpawnTransform GetNextVisitPosition() {
            if (VisitPosition.Count == 0) {
                return new RENDABEXSpawnTransform { Position = Vector3.zero, Rotation = Vector3.zero };
            }
            var pos = VisitPosition[lastPositon];
            // Wraps around: with 3 points, successive calls return indices 0, 1, 2, 0 and so on.
            lastPositon = (lastPositon + 1) % VisitPosition.Count;
            return pos;
        }

        [Server]
        public void SetSpawnPosition(Vector3 Position, Vector3 Rotation) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXSpawnPositionManager::SetSpawnPosition(UnityEngine.Vector3,UnityEngine.Vector3)' called when server was not active");
                return;
            }
            Debug.Log($"{LogTag}- Set Spawnpoint - Position: {Position} Rotation: {Rotation}");

            // A plain GameObject is created on the server only and is not spawned over the
            // network.
            var NewSpawnPoint = new GameObject("SpawnPoint_Gop");
            NewSpawnPoint.transform.position = Position;
            // Only the Y rotation is kept, so a rotation of (30, 90, 10) becomes (0, 90, 0) and
            // the spawn point stays level.
            NewSpawnPoint.transform.rotation = Quaternion.Euler(new Vector3(0, Rotation.y, 0));
            Core.RENDABEXNetworkManager.RegisterStartPosition(NewSpawnPoint.transform);
        }

        [Server]
        public void AddVisitPoint(Vector3 position, Vector3 rotation, string name) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXSpawnPositionManager::AddVisitPoint(UnityEngine.Vector3,UnityEngine.Vector3,System.String)' called when server was not active");
                return;
            }
            Debug.Log($"{LogTag}- Add point {name} - Position: {position} Rotation: {rotation}");
            var transform = new RENDABEXSpawnTransform { Name = name, Position = position, Rotation = rotation };
            // Adding to the SyncList sends the new point to clients; duplicate names are allowed.
            VisitPosition.Add(transform);
        }

        [Server]
        public void ClearVisitPoint() {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.RENDABEXSpawnPositionManager::ClearVisitPoint()' called when server was not active");
                return;
            }
            Debug.Log(LogTag + "- Clear points");
            VisitPosition.Clear();
        }
    }
}
