/*
 * Raises one visit-point list change event for every operation on the synced list, without saying
 * which item changed.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;

namespace RENDABEX.i4MEETING.Network.Manager
{
    public partial class RENDABEXSpawnPositionManager
    {
        private void VisitPosition_Callback(SyncList<RENDABEXSpawnTransform>.Operation op, int index, RENDABEXSpawnTransform oldItem, RENDABEXSpawnTransform newItem)
        {
            RENDABEXVisitPointsEvents.VisitPointListChanged();
        }
    }
}
