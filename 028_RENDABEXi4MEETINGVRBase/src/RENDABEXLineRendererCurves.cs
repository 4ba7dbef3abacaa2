using UnityEngine;

namespace RENDABEX.i4MEETING.VR.Base
{
    /// <summary>
    /// Sits on the controller ray's LineRenderer. While a teleport is aimed, RENDABEXControllerActions
    /// switches the curve to the teleport gradient (the end point lies on a teleport surface) and
    /// back to the ray's own gradient.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]
    public class RENDABEXLineRendererCurves : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Gradient teleportGradient = new Gradient();

        private LineRenderer lineRenderer;
        private Gradient defaultGradient;
        private bool teleportGradientSet;

        #endregion

        #region Gradient

        /// <summary>
        /// Shows the teleport gradient; the ray's own gradient is kept to be restored.
        /// </summary>
        public void SetGradientToTeleport()
        {
            if (lineRenderer == null)
            {
                lineRenderer = GetComponent<LineRenderer>();
            }

            if (!teleportGradientSet)
            {
                defaultGradient = lineRenderer.colorGradient;
                teleportGradientSet = true;
            }

            lineRenderer.colorGradient = teleportGradient;
        }

        /// <summary>
        /// Gives the ray its own gradient back.
        /// </summary>
        public void DisableTeleportGradient()
        {
            if (!teleportGradientSet)
            {
                return;
            }

            lineRenderer.colorGradient = defaultGradient;
            teleportGradientSet = false;
        }

        #endregion
    }
}
