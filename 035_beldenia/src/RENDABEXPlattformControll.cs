/*
 * On Android or iOS, raises the platform screen event with true once at start, but only for the
 * local player's own object; remote copies and other platforms do nothing.
 */
using Mirror;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

public class RENDABEXPlattformControll : NetworkBehaviour
{
   private void Start()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            RENDABEXPlatformEvents.AndroidScreen(true);
        }
    }
}
