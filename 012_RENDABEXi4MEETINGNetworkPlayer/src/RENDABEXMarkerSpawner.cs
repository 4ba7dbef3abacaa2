using UnityEngine;
using Mirror;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace RENDABEX.i4MEETING.Network.Player
{
    public class RENDABEXMarkerSpawner : NetworkBehaviour
    {
        [SerializeField] GameObject marker;

        private GameObject _game;

        public void SpawnNewMarker(Vector3 posi, Quaternion rotation)
        {
            CmdSpawnNewMarker(posi, rotation);
        }

        [Command]
        void CmdSpawnNewMarker(Vector3 posi, Quaternion rotation)
        {
            _game = Instantiate(marker, posi, rotation);
            NetworkServer.Spawn(_game);
        }
    }
}
