/*
 * On start, makes the attached camera draw the scene through a replacement shader.
 */
using UnityEngine;

namespace RENDABEX.i4MEETING.MiniMap
{
    public partial class MiniMapCameraSettings : MonoBehaviour
    {
        private void Start()
        {
            var camera = GetComponent<Camera>();

            if (camera != null)
            {
                // Objects whose RenderType tag matches no subshader in the replacement shader are
                // skipped by this camera.
                camera.SetReplacementShader(shader, "RenderType");
            }
        }
    }
}
