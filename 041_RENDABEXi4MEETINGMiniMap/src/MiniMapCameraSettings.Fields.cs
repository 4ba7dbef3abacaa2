using UnityEngine;

namespace RENDABEX.i4MEETING.MiniMap
{
    public partial class MiniMapCameraSettings : MonoBehaviour
    {
        #region Inspector

        // The replacement shader the minimap camera draws the scene with (set on the prefab).
        [SerializeField]
        private Shader shader;

        #endregion
    }
}
