// Stand-in for the Unity engine (not Unity's code): the namespaces that UI scripts import and use
// nothing from (UnityEngine.Internal, UnityEngine.Sprites, UnityEngine.Rendering). Each holds one
// internal marker so that it exists.
namespace UnityEngine.Internal { internal static class NamespaceMarker { } }
namespace UnityEngine.Sprites { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
