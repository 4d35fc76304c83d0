// Stand-in for the Unity engine (not Unity's code): Resources reads the game's data files from the
// Resources folder beside the build (copied from src/Resources); text becomes a TextAsset. What has
// no file is a blank placeholder named after its path: a prefab is an empty placeholder GameObject
// (or what the start program's builder for that path makes), a sprite or texture is blank, an audio
// clip is silent and one second long.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { _Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes) { _Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = _Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_Bytes, skip, _Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return _Bytes; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".csv", ".bytes", ".json", ".xml", ".tsv", ".dat", ".html", ".yaml" };
        static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();

        internal static string FindFile(string path)
        {
            var basePath = Path.Combine(Host.ResourcesRoot, path.Replace('\\', '/'));
            if (File.Exists(basePath) && Path.HasExtension(basePath)) return basePath;
            return TextExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/');
            var type = systemTypeInstance ?? typeof(Object);
            bool wantsText = type.IsAssignableFrom(typeof(TextAsset));
            var file = FindFile(path);
            if (file != null && wantsText && !Prefabs.ContainsKey(path)) return Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)));
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Cached(path, typeof(GameObject), () => BuildPrefab(path));
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (type == typeof(TextAsset)) return null;
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            return Cached(path, type, () => (Object)Activator.CreateInstance(type));
        }

        static Object Cached(string path, Type type, Func<Object> make)
        {
            var key = type.FullName + ":" + path;
            if (Cache.TryGetValue(key, out var o) && o) return o;
            o = make();
            if (string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
            Cache[key] = o;
            return o;
        }

        /// <summary>A prefab template: the start program's builder for the path, or an empty placeholder.</summary>
        static GameObject BuildPrefab(string path)
        {
            Runtime.AssetBuild++;
            try
            {
                var root = new GameObject(Path.GetFileName(path), true);
                if (Prefabs.TryGetValue(path, out var build)) build(root);
                return root;
            }
            finally { Runtime.AssetBuild--; }
        }

        /// <summary>
        /// At most the one object at that exact path is returned, unlike Unity, which loads every
        /// asset in the folder the path names.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { var o = Load<T>(path); return o == null ? new T[0] : new[] { o }; }
        public static Object[] LoadAll(string path) { var o = Load(path); return o == null ? new Object[0] : new[] { o }; }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs synchronously and the request is complete on return, unlike Unity,
            // where the request finishes over later frames.
            var r = new ResourceRequest { _Asset = Load(path, type) };
            r.Complete();
            return r;
        }

        /// <summary>
        /// Nothing is unloaded and the cache keeps the asset, unlike Unity, which frees it from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Runtime.FindObjects(type, true).Concat(Cache.Values.Where(o => o && type.IsInstanceOfType(o))).Distinct().ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

        internal static void Reset() { Cache.Clear(); }
    }
}
