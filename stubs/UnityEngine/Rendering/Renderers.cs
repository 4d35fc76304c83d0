// Stand-in for the Unity engine (not Unity's code): the drawing components. Nothing is drawn, so they
// keep the state the game sets on them: Renderer and its kinds, Light, ParticleSystem, and the
// Graphics and Gizmos calls that would draw. State sits in plain fields so that Instantiate copies it.
namespace UnityEngine
{
    /// <summary>Concrete here, so that placeholder content can grow the renderer the code asks for.</summary>
    public class Renderer : Component
    {
        bool _Enabled = true;
        public bool enabled { get { return _Enabled; } set { _Enabled = value; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        bool _UpdateWhenOffscreen;
        public bool updateWhenOffscreen { get { return _UpdateWhenOffscreen; } set { _UpdateWhenOffscreen = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        Color _Color = Color.white;
        public Color color { get { return _Color; } set { _Color = value; } }
    }

    public class Light : Behaviour
    {
        Color _Color = Color.white;
        float _Intensity = 1f, _Range = 10f;
        public Color color { get { return _Color; } set { _Color = value; } }
        public float intensity { get { return _Intensity; } set { _Intensity = value; } }
        public float range { get { return _Range; } set { _Range = value; } }
    }

    public class ParticleSystem : Component
    {
        /// <summary>Emits nothing: particles are only drawn.</summary>
        public void Play() { }
    }

    public static class Graphics
    {
        /// <summary>Copies a texture through a material's shader on the GPU; no pixels exist here.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        /// <summary>Gizmos are drawn only in the editor's scene view; the colour is kept for the next line.</summary>
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
