// Stand-in for the Unity engine (not Unity's code): the asset types. Nothing is rendered or heard:
// a texture or sprite is a blank placeholder with a size, an audio clip is silent with a length.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void SetPixel(int x, int y, Color color) { }
        /// <summary>
        /// GetPixel always gives Color.clear and SetPixel stores nothing in this stub, unlike
        /// Unity, where a pixel that is set and applied reads back.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.clear; }
        public void Apply() { }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        /// <summary>
        /// This stub gives an empty array, unlike Unity, which returns the texture's PNG-encoded
        /// bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "whiteTexture" }; } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4) { name = "blackTexture" }; } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name }; }
        /// <summary>
        /// pixelsPerUnit is dropped here, so bounds always use 100 pixels per unit, unlike Unity,
        /// which sizes the sprite by the value passed.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> _Props = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var p in source._Props) _Props[p.Key] = p.Value; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetFloat(string name, float value) { _Props[name] = value; }
        /// <summary>
        /// The value is kept under the id's decimal digits, so GetFloat by name does not find it in
        /// this stub, unlike Unity, where an id from PropertyToID and its name reach the same
        /// property.
        /// </summary>
        public void SetFloat(int id, float value) { _Props[id.ToString()] = value; }
        public float GetFloat(string name) { return _Props.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { _Props[name] = value; }
        public int GetInt(string name) { return _Props.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void SetColor(string name, Color value) { _Props[name] = value; }
        public Color GetColor(string name) { return _Props.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) { _Props[name] = value; }
        public void SetTexture(int id, Texture value) { _Props[id.ToString()] = value; }
        public Texture GetTexture(string name) { return _Props.TryGetValue(name, out var v) ? v as Texture : null; }
        public void SetVector(string name, Vector4 value) { _Props[name] = value; }
        public Vector4 GetVector(string name) { return _Props.TryGetValue(name, out var v) && v is Vector4 x ? x : Vector4.zero; }
        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false for a property the material's
        /// shader does not have.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void EnableKeyword(string keyword) { _Props["#" + keyword] = true; }
        public void DisableKeyword(string keyword) { _Props.Remove("#" + keyword); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
    }

    public class AudioClip : Object
    {
        float[] _Data;
        public float length { get; private set; } = 1f;
        public int samples { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool preloadAudioData { get { return true; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency, _Data = new float[lengthSamples * channels] };
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (_Data == null) _Data = new float[samples * channels];
            Array.Copy(_Data, Math.Min(offsetSamples * channels, _Data.Length), data, 0, Math.Min(data.Length, Math.Max(0, _Data.Length - offsetSamples * channels)));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_Data == null) _Data = new float[samples * channels];
            Array.Copy(data, 0, _Data, Math.Min(offsetSamples * channels, _Data.Length), Math.Min(data.Length, Math.Max(0, _Data.Length - offsetSamples * channels)));
            return true;
        }
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
