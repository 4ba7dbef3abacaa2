using System.Collections.Generic;
using UnityEngine;

namespace RENDABEX.i4MEETING.Player.Common
{
    /// <summary>
    /// Sits on the main camera and keeps the cameras stacked on top of it (the UI cameras), so
    /// that a change of the main camera (e.g. the zoom fov) can be passed on to them.
    /// </summary>
    public class CSGUICamera : MonoBehaviour
    {
        #region Inspector

        /// <summary>
        /// The stacked cameras drawn after the main camera (set on the camera prefab).
        /// </summary>
        public List<Camera> cameraStack = new List<Camera>();

        #endregion
    }
}
