using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Utility
{
    /// <summary>
    /// The versions shown in the lobby and the options: the game server's own version and the
    /// meeting service's, which the server learns from the service; both reach the clients.
    /// </summary>
    public class VersionManager : RENDABEXNetworkSingelton<VersionManager>
    {
        [SyncVar]
        private string mirrorServerVersion = "";

        [SyncVar]
        private string vpcServiceVersion = "";

        public string MirrorServerVersion => mirrorServerVersion;

        public string VPCServiceVersion
        {
            get => vpcServiceVersion;
            set => vpcServiceVersion = value;
        }

        public override void OnStartServer()
        {
            mirrorServerVersion = Application.version;
        }
    }
}
