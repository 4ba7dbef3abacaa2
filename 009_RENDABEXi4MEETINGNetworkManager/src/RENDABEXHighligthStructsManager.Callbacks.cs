/*
 * Turns each operation on the synced marked-object list into local mark or unmark calls. A
 * replaced entry unmarks the old item before it marks the new one, and a clear unmarks every name
 * still in localListe. Mark updates localListe, finds the part by name in the scene and raises
 * either the info event or the plain highlight event.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// Keeps the local list of marked parts in step with the synced one and announces each part
    /// that is marked or unmarked by someone.
    /// </summary>
    public partial class RENDABEXHighligthStructsManager
    {
        private void markedObjects_Callback(SyncList<hightlightedObj>.Operation op, int index, hightlightedObj oldItem, hightlightedObj newItem)
        {
            switch (op)
            {
                case SyncList<hightlightedObj>.Operation.OP_ADD:
                case SyncList<hightlightedObj>.Operation.OP_INSERT:
                    Mark(newItem, true);
                    break;
                case SyncList<hightlightedObj>.Operation.OP_SET:
                    Mark(oldItem, false);
                    Mark(newItem, true);
                    break;
                case SyncList<hightlightedObj>.Operation.OP_REMOVEAT:
                    Mark(oldItem, false);
                    break;
                case SyncList<hightlightedObj>.Operation.OP_CLEAR:
                    // Loops over a copy because Mark removes names from localListe during the
                    // loop; the rebuilt items carry only the name, so showInfo is false and the
                    // plain event is raised.
                    foreach (string name in localListe.ToArray())
                    {
                        Mark(new hightlightedObj { Name = name }, false);
                    }
                    break;
            }
        }

        private void Mark(hightlightedObj obj, bool marked)
        {
            if (marked)
            {
                localListe.Add(obj.Name);
            }
            else
            {
                localListe.Remove(obj.Name);
            }
            // A null or empty name gives a null part without a scene search, and a name with no
            // match also yields null.
            GameObject part = string.IsNullOrEmpty(obj.Name) ? null : GameObject.Find(obj.Name);
            if (obj.showInfo)
            {
                RENDABEXHighligthStructsEvents.HighligthInfoManager_Mark(part, new Vector3(obj.hitX, obj.hitY, obj.hitZ), marked, false);
            }
            else
            {
                RENDABEXHighligthStructsEvents.HighligthManager_Mark(part, marked, false);
            }
        }
    }
}
