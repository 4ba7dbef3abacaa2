// Stand-in for the networking library Mirror's NetworkTransform component: keeps an object's
// local position, rotation and scale the same on the server and the clients. The server sends
// its values; with clientAuthority the owning client sends its own instead (through a command
// written here by hand, as the weaver would have made it) and ignores the server's.
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool clientAuthority;

        [SyncVar] private Vector3 syncedPosition;
        [SyncVar] private Quaternion syncedRotation = Quaternion.identity;
        [SyncVar] private Vector3 syncedScale = Vector3.one;

        private Vector3 lastPosition;
        private Quaternion lastRotation;
        private Vector3 lastScale;

        private bool OwnerMoves => clientAuthority && isOwned;

        public override void OnStartServer()
        {
            syncedPosition = transform.localPosition;
            syncedRotation = transform.localRotation;
            syncedScale = transform.localScale;
        }

        private void Update()
        {
            Transform t = transform;
            if (isServer && !(clientAuthority && connectionToClient != null))
            {
                syncedPosition = t.localPosition;
                syncedRotation = t.localRotation;
                syncedScale = t.localScale;
            }
            else if (isClient && OwnerMoves)
            {
                if (t.localPosition != lastPosition || t.localRotation != lastRotation || t.localScale != lastScale)
                {
                    lastPosition = t.localPosition;
                    lastRotation = t.localRotation;
                    lastScale = t.localScale;
                    SendCommandInternal(typeof(NetworkTransform).FullName + ":UserCode_CmdMove", new object[] { lastPosition, lastRotation, lastScale }, true, Channels.Reliable);
                }
            }
            else if (isClient && !isServer)
            {
                t.localPosition = syncedPosition;
                t.localRotation = syncedRotation;
                t.localScale = syncedScale;
            }
        }

        [Command]
        private void UserCode_CmdMove(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            transform.localPosition = syncedPosition = position;
            transform.localRotation = syncedRotation = rotation;
            transform.localScale = syncedScale = scale;
        }
    }
}
