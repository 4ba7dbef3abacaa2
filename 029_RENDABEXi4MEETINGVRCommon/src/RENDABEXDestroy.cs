/*
 * Destroys any GameObject passed to DestroyThis, not only its own.
 */
using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXDestroy : MonoBehaviour
    {
        public void DestroyThis(GameObject game)
        {
            Destroy(game);
        }
    }
}
