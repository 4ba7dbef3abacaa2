// Stand-in for the XR Interaction Toolkit's ray interactor: a holder of the ray's line type
// (nothing is cast or drawn).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRayInteractor : MonoBehaviour
    {
        public enum LineType
        {
            StraightLine,
            ProjectileCurve,
            BezierCurve
        }

        public LineType lineType { get; set; } = LineType.StraightLine;
    }
}
