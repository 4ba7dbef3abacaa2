// Stand-in for the game engine's physics: colliders (with world-space bounds from their transform
// and shape), Rigidbody as a holder, CharacterController moving onto the colliders below it, layer
// masks with a small name table, Bounds, and Physics.Raycast doing real ray tests against the
// enabled colliders of active objects in the layers asked (boxes, meshes and capsules as boxes in
// the collider's own space, spheres as spheres; not those the ray starts in), nearest first.
// Trigger messages come from a plain overlap test once per physics step (the frame loop's, after
// FixedUpdate): OnTriggerEnter / Stay / Exit between a trigger and another enabled collider of an
// active object whose world bounds overlap it, where one of the two has a Rigidbody or is a
// CharacterController. Nothing else is simulated: no forces, no other contacts, no collision
// messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    [Serializable]
    public struct LayerMask
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Stand-in: names a layer (0..31), as the project's layer settings would.</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31)
                throw new ArgumentOutOfRangeException(nameof(layer));
            lock (names)
            {
                if (string.IsNullOrEmpty(name))
                    names.Remove(layer);
                else
                    names[layer] = name;
            }
        }

        public static int NameToLayer(string layerName)
        {
            lock (names)
                foreach (var pair in names)
                    if (pair.Value == layerName)
                        return pair.Key;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            lock (names)
                return names.TryGetValue(layer, out string n) ? n : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }

    [Serializable]
    public struct Bounds
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center => m_Center;
        public Vector3 size => m_Extents * 2f;
        public Vector3 extents => m_Extents;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            m_Extents = (hi - lo) * 0.5f;
            m_Center = lo + m_Extents;
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

        public bool IntersectRay(Ray ray, out float distance)
            => PhysicsMath.RaySlab(ray.origin, ray.direction, min, max, out distance);

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }

    internal static class PhysicsMath
    {
        /// <summary>Ray against an axis-aligned box; distance 0 when the origin is inside.</summary>
        internal static bool RaySlab(Vector3 origin, Vector3 dir, Vector3 lo, Vector3 hi, out float distance)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis];
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < lo[axis] || o > hi[axis])
                        return false;
                    continue;
                }
                float t1 = (lo[axis] - o) / d, t2 = (hi[axis] - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            distance = tMin;
            return true;
        }

        /// <summary>Whether two world-space boxes overlap (touching counts).</summary>
        internal static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aLo = a.min, aHi = a.max, bLo = b.min, bHi = b.max;
            return aLo.x <= bHi.x && bLo.x <= aHi.x && aLo.y <= bHi.y && bLo.y <= aHi.y && aLo.z <= bHi.z && bLo.z <= aHi.z;
        }

        /// <summary>The world-space axis-aligned box around a box in a transform's local space.</summary>
        internal static Bounds WorldBounds(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 e = localSize * 0.5f;
            var b = new Bounds(t.TransformPoint(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    /// <summary>What a collision message carries (the stand-in sends none: nothing is simulated).</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }

        /// <summary>The world-space axis-aligned box around the collider.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>World-space ray test (the direction normalized): the distance to the first point hit.</summary>
        internal virtual bool TestRay(Vector3 origin, Vector3 dir, out float distance)
            => TestLocalBox(origin, dir, Vector3.zero, Vector3.zero, out distance);

        /// <summary>Ray against a box in the collider's local space (the transform's rotation and scale).</summary>
        internal bool TestLocalBox(Vector3 origin, Vector3 dir, Vector3 localCenter, Vector3 localSize, out float distance)
        {
            Transform t = transform;
            Vector3 e = localSize * 0.5f;
            // The local ray runs along the mapped direction with the same parameter as the world ray.
            return PhysicsMath.RaySlab(t.InverseTransformPoint(origin), t.InverseTransformVector(dir), localCenter - e, localCenter + e, out distance);
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => PhysicsMath.WorldBounds(transform, center, size);

        internal override bool TestRay(Vector3 origin, Vector3 dir, out float distance)
            => TestLocalBox(origin, dir, center, size, out distance);
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius));

        internal override bool TestRay(Vector3 origin, Vector3 dir, out float distance)
        {
            Vector3 oc = origin - transform.TransformPoint(center);
            float r = WorldRadius;
            float b = Vector3.Dot(oc, dir);
            float q = oc.sqrMagnitude - r * r;
            distance = 0f;
            if (q <= 0f)
                return true;
            float disc = b * b - q;
            if (b > 0f || disc < 0f)
                return false;
            distance = -b - Mathf.Sqrt(disc);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 = x, 1 = y, 2 = z.</summary>
        [field: SerializeField] public int direction { get; set; } = 1;

        private Vector3 LocalSize
        {
            get
            {
                Vector3 s = Vector3.one * (2f * radius);
                s[direction] = Mathf.Max(height, 2f * radius);
                return s;
            }
        }

        public override Bounds bounds => PhysicsMath.WorldBounds(transform, center, LocalSize);

        internal override bool TestRay(Vector3 origin, Vector3 dir, out float distance)
            => TestLocalBox(origin, dir, center, LocalSize, out distance);
    }

    public class MeshCollider : Collider
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        [field: SerializeField] public bool convex { get; set; }

        public override Bounds bounds
            => sharedMesh != null ? PhysicsMath.WorldBounds(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds;

        /// <summary>Against the mesh's box.</summary>
        internal override bool TestRay(Vector3 origin, Vector3 dir, out float distance)
        {
            distance = 0f;
            return sharedMesh != null && TestLocalBox(origin, dir, sharedMesh.bounds.center, sharedMesh.bounds.size, out distance);
        }
    }

    /// <summary>A holder of the body's velocity; nothing moves by itself. The colliders on its object and below it are its own.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    /// <summary>Move changes the position by the motion asked and stops on the ground under the controller.</summary>
    public class CharacterController : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public float slopeLimit { get; set; } = 45f;
        [field: SerializeField] public float stepOffset { get; set; } = 0.3f;
        [field: SerializeField] public float skinWidth { get; set; } = 0.08f;
        [field: SerializeField] public float minMoveDistance { get; set; } = 0.001f;

        /// <summary>Whether the last move ended on the ground.</summary>
        public bool isGrounded { get; private set; }

        /// <summary>
        /// The ground is the highest enabled, non-trigger collider of an active object (not of the
        /// controller's own object or its children) whose bounds reach under the moved controller
        /// and whose top is at most stepOffset above the controller's bottom before the move. A
        /// move that would end below that top ends on it.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            float bottom = bounds.min.y;
            transform.position += motion;
            Bounds moved = bounds;
            float? top = null;
            foreach (Collider c in Physics.EnabledColliders())
            {
                if (c.isTrigger || c.transform.IsChildOf(transform))
                    continue;
                Bounds b = c.bounds;
                if (b.max.y <= bottom + stepOffset && b.min.x <= moved.max.x && moved.min.x <= b.max.x && b.min.z <= moved.max.z && moved.min.z <= b.max.z)
                    top = Mathf.Max(top ?? b.max.y, b.max.y);
            }
            isGrounded = top.HasValue && moved.min.y <= top.Value;
            if (isGrounded)
                transform.position += Vector3.up * (top.Value - moved.min.y);
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        private Vector3 LocalSize => new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius);

        public override Bounds bounds => PhysicsMath.WorldBounds(transform, center, LocalSize);

        internal override bool TestRay(Vector3 origin, Vector3 dir, out float distance)
            => TestLocalBox(origin, dir, center, LocalSize, out distance);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Off: no physics step, so no trigger messages (nothing else is simulated either way).</summary>
        public static bool autoSimulation { get; set; } = true;

        /// <summary>The pairs of colliders (lower instance id first) that touched at the last physics step.</summary>
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest hit of an enabled collider (triggers included) on an active object in the layers asked.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Hits(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        /// <summary>The enabled colliders of the active objects.</summary>
        internal static IEnumerable<Collider> EnabledColliders()
            => EngineLoop.AllGameObjects(false).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        /// <summary>All hits along the ray, nearest first; as in the engine, a collider the ray starts in is not hit.</summary>
        private static RaycastHit[] Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
                return hits.ToArray();
            Vector3 dir = direction.normalized;
            foreach (Collider c in EnabledColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.TestRay(origin, dir, out float d) && d > 0f && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = origin + dir * d });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        #region Trigger messages

        /// <summary>
        /// The physics step's trigger messages (the frame loop calls it once a frame, after
        /// FixedUpdate). A trigger and another enabled collider of an active object touch while
        /// their world bounds overlap, if one of the two has a Rigidbody (on its object or above,
        /// not the same one) or is a CharacterController. The behaviours of both objects get
        /// OnTriggerEnter when they start touching, OnTriggerStay at each later step, and
        /// OnTriggerExit once when they stop, also because one was disabled, deactivated or
        /// destroyed (then the side still active gets it).
        /// </summary>
        internal static void TriggerStep()
        {
            if (!autoSimulation)
                return;
            var colliders = EnabledColliders().ToList();
            var bodies = new Dictionary<Collider, Object>();
            foreach (Collider c in colliders)
            {
                Object body = c is CharacterController ? c : c.GetComponentInParent<Rigidbody>();
                if (body != null)
                    bodies[c] = body;
            }
            var bounds = new Dictionary<Collider, Bounds>();
            Bounds BoundsOf(Collider c) => bounds.TryGetValue(c, out Bounds b) ? b : bounds[c] = c.bounds;

            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in bodies.ContainsKey(trigger) ? colliders : (IEnumerable<Collider>)bodies.Keys)
                {
                    if (other.gameObject == trigger.gameObject
                        || (bodies.TryGetValue(trigger, out Object triggerBody) && bodies.TryGetValue(other, out Object otherBody) && triggerBody == otherBody))
                        continue;
                    var pair = trigger.GetInstanceID() < other.GetInstanceID() ? (trigger, other) : (other, trigger);
                    if (!now.Contains(pair) && PhysicsMath.Overlap(BoundsOf(trigger), BoundsOf(other)))
                        now.Add(pair);
                }

            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach (var pair in before)
                if (!now.Contains(pair))
                    SendTrigger("OnTriggerExit", pair);
            foreach (var pair in now)
                SendTrigger(before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
        }

        /// <summary>To the behaviours (enabled or not, as the engine does) of each side's object that is still active.</summary>
        private static void SendTrigger(string message, (Collider first, Collider second) pair)
        {
            foreach (var (to, other) in new[] { (pair.first, pair.second), (pair.second, pair.first) })
                if (!to.isDestroyed && to.gameObject != null && to.gameObject.activeInHierarchy)
                    to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        #endregion
    }
}
