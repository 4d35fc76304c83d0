// Stand-in for the Unity engine (not Unity's code): namespaces that the game's files import but
// whose members they do not use. Each holds one type of its engine namespace so that the import
// resolves; none carries behaviour.
namespace UniLinq
{
    /// <summary>Unity's own copy of LINQ; the files that import it call none of its operators.</summary>
    public static class Enumerable { }
}

namespace AOT
{
    /// <summary>Marks a static method that native code calls back (ahead-of-time compiled builds).</summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : System.Attribute { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Internal
{
    public sealed class ExcludeFromDocsAttribute : System.Attribute { }
}

namespace UnityEngine.Collections
{
    public sealed class ReadOnlyAttribute : System.Attribute { }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility { }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public class CommandBuffer { }
}
