using UnityEngine;
using Mirror;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Messages;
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

        #region Marker events

        /// <summary>
        /// The arrow marker shown from the last create-marker message, and the object it points at.
        /// </summary>
        private GameObject pfeil;
        private Transform pfeilHit;

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            NetworkClient.ReplaceHandler<RENDABEXCreateMarkerMessage>(OnCreateMarkerMessage);
            NetworkClient.ReplaceHandler<RENDABEXMarkerParentMessage>(OnMarkerParentMessage);
            RENDABEXRadialEvents.onTriggerMarker += TriggerMarker;
            RENDABEXRadialEvents.onTriggerPfeilMarker += TriggerPfeilMarker;
            RENDABEXRadialEvents.onMarkerMarkParentEnter += MarkerMarkParentEnter;
        }

        public override void OnStopLocalPlayer()
        {
            base.OnStopLocalPlayer();
            NetworkClient.UnregisterHandler<RENDABEXCreateMarkerMessage>();
            NetworkClient.UnregisterHandler<RENDABEXMarkerParentMessage>();
            RENDABEXRadialEvents.onTriggerMarker -= TriggerMarker;
            RENDABEXRadialEvents.onTriggerPfeilMarker -= TriggerPfeilMarker;
            RENDABEXRadialEvents.onMarkerMarkParentEnter -= MarkerMarkParentEnter;
        }

        private Transform View
        {
            get { return GetComponent<RENDABEXPlayerController>().GetHeadTransform(); }
        }

        /// <summary>
        /// A marker for everyone where the view points; the world-space canvases before the eyes
        /// (VR) are passed through.
        /// </summary>
        private void TriggerMarker()
        {
            if (UnityEngine.Physics.Raycast(View.position, View.forward, out var hit, 20f, ~LayerMask.GetMask("UI")))
            {
                SpawnNewMarker(hit.point, Quaternion.LookRotation(View.forward));
            }
        }

        /// <summary>
        /// Sets (true) or deletes (false) the arrow marker along the view; the server passes it on
        /// to every user.
        /// </summary>
        private void TriggerPfeilMarker(bool setDelete)
        {
            NetworkClient.Send(new RENDABEXCreateMarkerMessage { state = setDelete, posi = View.position, richtung = View.forward });
        }

        private void OnCreateMarkerMessage(RENDABEXCreateMarkerMessage message)
        {
            if (pfeil != null)
            {
                Destroy(pfeil);
                pfeil = null;
            }
            if (message.state && UnityEngine.Physics.Raycast(message.posi, message.richtung, out var hit, 20f))
            {
                pfeilHit = hit.transform;
                pfeil = Instantiate(marker, hit.point, Quaternion.LookRotation(message.richtung), pfeilHit);
            }
        }

        /// <summary>
        /// Moves the arrow marker's parent one step up (positive) or back down (negative) the
        /// hierarchy of the object it points at; the server passes it on to every user.
        /// </summary>
        private void MarkerMarkParentEnter(int direction)
        {
            NetworkClient.Send(new RENDABEXMarkerParentMessage { whichway = direction });
        }

        private void OnMarkerParentMessage(RENDABEXMarkerParentMessage message)
        {
            if (pfeil == null)
            {
                return;
            }
            Transform parent = pfeil.transform.parent;
            if (message.whichway > 0 && parent != null && parent.parent != null)
            {
                pfeil.transform.SetParent(parent.parent, true);
            }
            else if (message.whichway < 0 && parent != null && parent != pfeilHit)
            {
                Transform child = pfeilHit;
                while (child.parent != parent)
                {
                    child = child.parent;
                }
                pfeil.transform.SetParent(child, true);
            }
        }

        #endregion
    }
}
