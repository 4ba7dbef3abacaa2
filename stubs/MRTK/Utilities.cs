// Stand-in for the Mixed Reality Toolkit's utility types: handedness, poses, axis kinds and the
// playspace (the tracking space's place in the world, a plain holder here).
using System;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum Handedness : byte
    {
        None = 0,
        Left = 1,
        Right = 2,
        Both = Left | Right,
        Other = 4,
        Any = Other | Left | Right
    }

    public enum AxisType
    {
        None = 0,
        Raw,
        Digital,
        SingleAxis,
        DualAxis,
        ThreeDofPosition,
        ThreeDofRotation,
        SixDof
    }

    public struct MixedRealityPose
    {
        public MixedRealityPose(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public static MixedRealityPose ZeroIdentity { get; } = new MixedRealityPose(Vector3.zero, Quaternion.identity);

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }

        public static bool operator ==(MixedRealityPose a, MixedRealityPose b) => a.Position == b.Position && a.Rotation == b.Rotation;
        public static bool operator !=(MixedRealityPose a, MixedRealityPose b) => !(a == b);
        public override bool Equals(object obj) => obj is MixedRealityPose p && this == p;
        public override int GetHashCode() => Position.GetHashCode() ^ Rotation.GetHashCode();
    }

    /// <summary>Where the tracking space sits in the world (settable stand-in holders).</summary>
    public static class MixedRealityPlayspace
    {
        public static Vector3 Position { get; set; } = Vector3.zero;
        public static Quaternion Rotation { get; set; } = Quaternion.identity;

        /// <summary>A point from tracking space into the world.</summary>
        public static Vector3 TransformPoint(Vector3 localPosition) => Position + Rotation * localPosition;
    }
}
