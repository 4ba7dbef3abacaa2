// Stand-in for the Bezier Path Creator package: a PathCreator component holds a BezierPath (its
// anchor points, closed or open) and gives a VertexPath sampled from it, along which a point and a
// rotation can be asked at a distance. The curve runs through every anchor; the control points
// between them are set automatically from the neighbouring anchors (Catmull-Rom tangents).
using System;
using System.Collections.Generic;
using System.Linq;
using PathCreation.Utility;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }

    public class BezierPath
    {
        public enum ControlMode
        {
            Aligned,
            Mirrored,
            Free,
            Automatic
        }

        private readonly List<Vector3> anchors;
        private bool isClosed;
        private ControlMode controlMode = ControlMode.Automatic;
        private float globalNormalsAngle;

        /// <summary>A path through the given points (at least two).</summary>
        public BezierPath(IEnumerable<Vector3> points, bool isClosed = false)
        {
            anchors = points.ToList();
            if (anchors.Count < 2)
                throw new ArgumentException("A path needs at least two points", nameof(points));
            this.isClosed = isClosed;
        }

        internal event Action Modified;

        public bool IsClosed
        {
            get => isClosed;
            set { isClosed = value; Modified?.Invoke(); }
        }

        /// <summary>Kept for the callers; the control points are always set automatically here.</summary>
        public ControlMode ControlPointMode
        {
            get => controlMode;
            set { controlMode = value; Modified?.Invoke(); }
        }

        /// <summary>Turns the path's normals (the "up" of its rotations) about the path, in degrees.</summary>
        public float GlobalNormalsAngle
        {
            get => globalNormalsAngle;
            set { globalNormalsAngle = value; Modified?.Invoke(); }
        }

        public int NumSegments => isClosed ? anchors.Count : anchors.Count - 1;

        /// <summary>The segment's anchor, two control points and next anchor.</summary>
        internal Vector3[] GetPointsInSegment(int segment)
        {
            Vector3 p0 = Anchor(segment), p1 = Anchor(segment + 1);
            Vector3 before = isClosed || segment > 0 ? Anchor(segment - 1) : p0;
            Vector3 after = isClosed || segment + 2 < anchors.Count ? Anchor(segment + 2) : p1;
            return new[] { p0, p0 + (p1 - before) / 6f, p1 - (after - p0) / 6f, p1 };
        }

        private Vector3 Anchor(int i) => anchors[((i % anchors.Count) + anchors.Count) % anchors.Count];
    }

    /// <summary>The path as a polyline of sampled points, in the PathCreator's local space.</summary>
    public class VertexPath
    {
        private const int StepsPerSegment = 24;

        private readonly Transform transform;
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> distances = new List<float>();
        private readonly float normalsAngle;

        public VertexPath(BezierPath bezierPath, Transform transform)
        {
            this.transform = transform;
            normalsAngle = bezierPath.GlobalNormalsAngle;
            for (int s = 0; s < bezierPath.NumSegments; s++)
            {
                Vector3[] p = bezierPath.GetPointsInSegment(s);
                for (int i = s == 0 ? 0 : 1; i <= StepsPerSegment; i++)
                {
                    Vector3 point = CubicBezierUtility.EvaluateCurve(p[0], p[1], p[2], p[3], i / (float)StepsPerSegment);
                    distances.Add(points.Count == 0 ? 0f : distances[distances.Count - 1] + Vector3.Distance(points[points.Count - 1], point));
                    points.Add(point);
                }
            }
        }

        /// <summary>The path's length in local units.</summary>
        public float length => distances[distances.Count - 1];

        /// <summary>The world point at that distance along the path; past the end it loops, turns back or stops.</summary>
        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            (int i, float f) = Locate(dst, endOfPathInstruction);
            Vector3 local = i + 1 < points.Count ? Vector3.Lerp(points[i], points[i + 1], f) : points[i];
            return transform != null ? transform.TransformPoint(local) : local;
        }

        /// <summary>The rotation facing along the path at that distance.</summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            (int i, float _) = Locate(dst, endOfPathInstruction);
            int a = Math.Min(i, points.Count - 2);
            Vector3 direction = (points[a + 1] - points[a]).normalized;
            if (transform != null)
                direction = transform.TransformDirection(direction);
            if (direction == Vector3.zero)
                return transform != null ? transform.rotation : Quaternion.identity;
            return Quaternion.LookRotation(direction, Quaternion.AngleAxis(normalsAngle, direction) * Vector3.up);
        }

        /// <summary>The sample index and the fraction toward the next sample at that distance.</summary>
        private (int, float) Locate(float dst, EndOfPathInstruction end)
        {
            float total = length;
            if (total <= 0f)
                return (0, 0f);
            float t = dst / total;
            t = end == EndOfPathInstruction.Loop ? Mathf.Repeat(t, 1f)
                : end == EndOfPathInstruction.Reverse ? Mathf.PingPong(t, 1f)
                : Mathf.Clamp01(t);
            float d = t * total;
            int i = distances.BinarySearch(d);
            if (i >= 0)
                return (i, 0f);
            i = Math.Max(0, ~i - 1);
            if (i + 1 >= points.Count)
                return (points.Count - 1, 0f);
            return (i, (d - distances[i]) / (distances[i + 1] - distances[i]));
        }
    }

    public class PathCreator : MonoBehaviour
    {
        private BezierPath bezier;
        private VertexPath vertexPath;

        /// <summary>Raised when the path is replaced or its settings change.</summary>
        public event Action pathUpdated;

        public BezierPath bezierPath
        {
            get => bezier;
            set
            {
                if (bezier != null)
                    bezier.Modified -= OnModified;
                bezier = value;
                if (bezier != null)
                    bezier.Modified += OnModified;
                OnModified();
            }
        }

        /// <summary>The sampled path (null while no BezierPath is set).</summary>
        public VertexPath path
        {
            get
            {
                if (vertexPath == null && bezier != null)
                    vertexPath = new VertexPath(bezier, transform);
                return vertexPath;
            }
        }

        private void OnModified()
        {
            vertexPath = null;
            pathUpdated?.Invoke();
        }
    }
}

namespace PathCreation.Utility
{
    public static class CubicBezierUtility
    {
        /// <summary>The point at t (0..1) on the cubic curve from a1 to a2 with control points c1, c2.</summary>
        public static Vector3 EvaluateCurve(Vector3 a1, Vector3 c1, Vector3 c2, Vector3 a2, float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1f - t;
            return a1 * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + a2 * (t * t * t);
        }
    }
}
