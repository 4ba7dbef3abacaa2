using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Player
{
	public class RENDABEXPlatformControll : NetworkBehaviour
	{
		void Start()
		{
            if (!isLocalPlayer) return;
#if UNITY_EDITOR
            return;
#endif
            if (RENDABEXPlatformHelper.IsMobilePlatform)
                RENDABEXPlatformEvents.AndroidScreen(true);

        }
	}
}
