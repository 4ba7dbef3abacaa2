using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;

namespace RENDABEX.i4MEETING.Player.Common
{
    public class SpawnQuarerexPlayerStuff : MonoBehaviour
    {
        [SerializeField] private GameObject ObjectToSpawnOnQuarerex;
        private void Awake()
        {
            // The extra object is added only on the IsQuarerex deployment, parented to this
            // transform.
            if (RENDABEXPlatformHelper.IsQuarerex)
            {
                Instantiate(ObjectToSpawnOnQuarerex, transform);
            }
        }
    }
}
