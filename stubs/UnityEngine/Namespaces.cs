// Stand-in for the Unity engine (UnityEngine): namespaces the game imports without using anything from them.
namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder { }
}
