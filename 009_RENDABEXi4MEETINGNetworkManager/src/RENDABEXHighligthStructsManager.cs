/*
 * Keeps a networked list of highlighted objects and, on each client, a plain list of their names.
 * When a client starts, the name list is rebuilt from the synced contents before the change
 * callback is attached. The manager is then registered under the current meeting ID so other code
 * can find it, and stopping the client unregisters it.
 */
using RENDABEX.i4MEETING.Convert;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using System.Collections.Generic;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager
{
    public partial class RENDABEXHighligthStructsManager : MeetingManager
    {
        public readonly SyncList<hightlightedObj> markedObjects = new SyncList<hightlightedObj>();
        public List<string> localListe = new List<string>();

        private string LogTag { get { return LoggingTag + "Highlight Manager "; } }

        #region Unity Callbacks

        public override void OnStartClient()
        {
            base.OnStartClient();

            // Cleared first so a restarted client does not keep names from an earlier session.
            // Entries already in the synced list are copied here because the callback is attached
            // only afterwards, so it sees only later changes.
            localListe.Clear();
            foreach (hightlightedObj obj in markedObjects)
            {
                localListe.Add(obj.Name);
            }
            markedObjects.Callback += markedObjects_Callback;

            ManagerService<RENDABEXHighligthStructsManager>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient()
        {
            base.OnStopClient();

            ManagerService<RENDABEXHighligthStructsManager>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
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
        #endregion
    }
}
