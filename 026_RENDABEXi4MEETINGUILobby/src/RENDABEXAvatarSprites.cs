/*
 * Sets a mipmap bias of -1 on each avatar sprite's texture at start and ignores any exception
 * raised on the way.
 */
using UnityEngine;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    public class RENDABEXAvatarSprites : MonoBehaviour
    {
        public Sprite[] AvatarSprites;
        void Start()
        {
            try
            {
                foreach (Sprite tmp in AvatarSprites)
                {
                    tmp.texture.mipMapBias = -1f;
                }
            }
            catch
            {

            }
        }

    }
}
