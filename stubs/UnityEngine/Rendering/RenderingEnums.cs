// Stand-in for the game engine's UnityEngine.Rendering: the render queues, blend factors and shadow
// modes the scripts set on materials and renderers (plain values; nothing is drawn).
namespace UnityEngine.Rendering
{
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }

    public enum BlendMode
    {
        Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7,
        OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10
    }

    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
