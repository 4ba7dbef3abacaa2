using RENDABEX.i4MEETING.Globals;
using System;
using System.Linq;

namespace RENDABEX.i4MEETING.Network.Manager
{
    /// <summary>
    /// A call to the presenter's place lasts ResetTeleportRequestSec; then every user's request
    /// state goes back to Stop.
    /// </summary>
    public partial class RENDABEXNetworkTeleportManager
    {
        private void Update()
        {
            if (!isServer || (DateTime.Now - lastTeleportRequest).TotalSeconds < ResetTeleportRequestSec)
            {
                return;
            }
            foreach (int connectionID in TeleportRequestDict.Keys.ToArray())
            {
                if (TeleportRequestDict[connectionID] != TeleportRequest.Stop)
                {
                    TeleportRequestDict[connectionID] = TeleportRequest.Stop;
                }
            }
        }
    }
}
