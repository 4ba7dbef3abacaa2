// Stand-in for the game engine's UnityEngine.Assertions: the namespace is imported by the scripts,
// none of its checks is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
