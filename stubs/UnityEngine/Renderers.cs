// Stand-in for the game engine's rendering objects: renderers, meshes, materials, shaders, lights,
// line renderers, gradients, level-of-detail groups, render textures and gizmos. They hold what is
// set (materials and their properties, mesh data, light settings, line points); nothing is drawn.
// As in the engine, a renderer's `material(s)` gives this renderer's own copies of the shared
// materials, a MeshFilter's `mesh` its own copy of the shared mesh, and a mesh's bounds follow its
// vertices.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    #region Renderers

    public class Renderer : Component
    {
        [SerializeField] private Material[] slots = new Material[0];
        /// <summary>The copies this renderer made of its materials (not carried over by Instantiate, as in the engine).</summary>
        private readonly HashSet<Material> copies = new HashSet<Material>();

        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set
            {
                if (slots.Length == 0)
                    slots = new Material[1];
                slots[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set => slots = value == null ? new Material[0] : (Material[])value.Clone();
        }

        /// <summary>This renderer's own copy of the first material (made on first use).</summary>
        public Material material
        {
            get
            {
                if (slots.Length == 0)
                    return null;
                Own(0);
                return slots[0];
            }
            set => sharedMaterial = value;
        }

        /// <summary>This renderer's own copies of all its materials (made on first use).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                    Own(i);
                return (Material[])slots.Clone();
            }
            set => sharedMaterials = value;
        }

        /// <summary>The world-space box around what the renderer shows.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        private void Own(int i)
        {
            if (slots[i] == null || copies.Contains(slots[i]))
                return;
            slots[i] = new Material(slots[i]) { name = slots[i].name + " (Instance)" };
            copies.Add(slots[i]);
        }

        internal static Bounds MeshWorldBounds(Transform t, Mesh mesh)
            => mesh != null ? PhysicsMath.WorldBounds(t, mesh.bounds.center, mesh.bounds.size) : new Bounds(t.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds => MeshWorldBounds(transform, GetComponent<MeshFilter>()?.sharedMesh);
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }

        public override Bounds bounds => MeshWorldBounds(transform, sharedMesh);
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh meshValue;
        /// <summary>Whether meshValue is this filter's own copy (not carried over by Instantiate, as in the engine).</summary>
        private bool owned;

        public Mesh sharedMesh
        {
            get => meshValue;
            set
            {
                meshValue = value;
                owned = false;
            }
        }

        /// <summary>This filter's own copy of the shared mesh (made on first use; a new empty mesh when there is none).</summary>
        public Mesh mesh
        {
            get
            {
                if (meshValue == null || !owned)
                {
                    meshValue = meshValue == null ? new Mesh() : meshValue.Copy(meshValue.name + " Instance");
                    owned = true;
                }
                return meshValue;
            }
            set
            {
                meshValue = value;
                owned = true;
            }
        }
    }

    #endregion

    #region Mesh

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        /// <summary>Setting the vertices recalculates the bounds, as in the engine.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Any index list is stored as given in this stub, unlike Unity, which refuses triangles
        /// whose count is not a multiple of three or that point past the vertex array;
        /// RecalculateNormals skips such triangles instead.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
                b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex's normal is the mean of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            int[] tris = triangles ?? new int[0];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length)
                    continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            normals = n;
        }

        /// <summary>The engine reorders the data for drawing; nothing to do here.</summary>
        public void Optimize() { }

        internal Mesh Copy(string copyName) => new Mesh
        {
            name = copyName,
            m_Vertices = (Vector3[])m_Vertices.Clone(),
            triangles = (int[])triangles.Clone(),
            uv = (Vector2[])uv.Clone(),
            normals = (Vector3[])normals.Clone(),
            bounds = bounds
        };

        /// <summary>The stand-in's primitive meshes: a box of the primitive's size (a plane and a quad are flat).</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            Vector3 size = type switch
            {
                PrimitiveType.Capsule => new Vector3(1f, 2f, 1f),
                PrimitiveType.Cylinder => new Vector3(1f, 2f, 1f),
                PrimitiveType.Plane => new Vector3(10f, 0f, 10f),
                PrimitiveType.Quad => new Vector3(1f, 1f, 0f),
                _ => Vector3.one
            };
            Vector3 e = size * 0.5f;
            var v = new Vector3[8];
            for (int i = 0; i < 8; i++)
                v[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
            return new Mesh
            {
                name = type.ToString(),
                vertices = v,
                triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }
            };
        }
    }

    #endregion

    #region Materials and shaders

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name); every name is known here.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (known)
            {
                // A name that was never seen makes a new Shader here, so no name ever gives null,
                // unlike Unity, whose Shader.Find returns null for a shader it cannot find.
                if (!known.TryGetValue(name, out Shader s) || s == null)
                    known[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class ShaderVariantCollection : Object
    {
        /// <summary>Nothing to compile here.</summary>
        public void WarmUp() { }
    }

    /// <summary>A shader, a render queue, keywords, enabled passes and named properties (colours, numbers, textures).</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();
        private readonly HashSet<string> disabledPasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int queue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.properties)
                properties[pair.Key] = pair.Value;
            keywords.UnionWith(source.keywords);
            disabledPasses.UnionWith(source.disabledPasses);
            queue = source.queue;
        }

        public Shader shader { get; set; }

        /// <summary>The queue set, else the shader's (Geometry here).</summary>
        public int renderQueue
        {
            get => queue >= 0 ? queue : (int)RenderQueue.Geometry;
            set => queue = value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Vector2 mainTextureScale
        {
            get => properties.TryGetValue("_MainTex_ST", out object v) ? (Vector2)v : Vector2.one;
            set => properties["_MainTex_ST"] = value;
        }

        /// <summary>True once the property has a value (the stand-in's shaders have no property list of their own).</summary>
        public bool HasProperty(string name) => properties.ContainsKey(name);

        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInt(string name, int value) => properties[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out object v) ? v as Texture : null;

        public void SetShaderPassEnabled(string passName, bool enabled)
        {
            if (enabled)
                disabledPasses.Remove(passName);
            else
                disabledPasses.Add(passName);
        }

        public bool GetShaderPassEnabled(string passName) => !disabledPasses.Contains(passName);

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(RenderTexture source) : this(source.width, source.height, source.depth) { }

        public int depth { get; set; }

        /// <summary>Nothing to allocate here.</summary>
        public bool Create() => true;
    }

    #endregion

    #region Lights

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Rectangle = 3, Disc = 4 }

    public enum LightShadows { None, Hard, Soft }

    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public class Light : Behaviour
    {
        [field: SerializeField] public LightType type { get; set; } = LightType.Point;
        [field: SerializeField] public LightShadows shadows { get; set; } = LightShadows.None;
        [field: SerializeField] public LightRenderMode renderMode { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float intensity { get; set; } = 1f;
        [field: SerializeField] public float range { get; set; } = 10f;
        [field: SerializeField] public float spotAngle { get; set; } = 30f;
    }

    #endregion

    #region Lines and gradients

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys, blended linearly between neighbouring keys.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (colorKeys ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray();
            m_AlphaKeys = (alphaKeys ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Select(k => (k.time, k.color)).ToArray(), time);
            Color a = Sample(m_AlphaKeys.Select(k => (k.time, new Color(0f, 0f, 0f, k.alpha))).ToArray(), time);
            return new Color(c.r, c.g, c.b, a.a);
        }

        private static Color Sample((float time, Color value)[] keys, float t)
        {
            if (keys.Length == 0)
                return Color.white;
            if (t <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Color.Lerp(keys[i - 1].value, keys[i].value, span <= 0f ? 1f : (t - keys[i - 1].time) / span);
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] points = new Vector3[2];

        [field: SerializeField] public float startWidth { get; set; } = 1f;
        [field: SerializeField] public float endWidth { get; set; } = 1f;
        [field: SerializeField] public Gradient colorGradient { get; set; } = new Gradient();

        public Color startColor
        {
            get => colorGradient.Evaluate(0f);
            set => SetEnds(value, endColor);
        }

        public Color endColor
        {
            get => colorGradient.Evaluate(1f);
            set => SetEnds(startColor, value);
        }

        private void SetEnds(Color start, Color end)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                      new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            colorGradient = g;
        }

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];

        /// <summary>Copies as many points as both the line and the array have.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++)
                points[i] = positions[i];
        }
    }

    #endregion

    #region Level of detail

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        [SerializeField] private LOD[] lods = new LOD[0];

        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] value) => lods = value == null ? new LOD[0] : (LOD[])value.Clone();
    }

    #endregion

    /// <summary>Editor drawing helpers: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
