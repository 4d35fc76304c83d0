// Stand-in for the Unity engine (not Unity's code): scenes by build index or name. The content of a
// scene comes from the builder that the start program registers for its index (Host.RegisterScene).
// Loads requested during a frame happen at the start of the next one, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData _Data;
        internal Scene(SceneData data) { _Data = data; }

        public string name { get { return _Data == null ? null : _Data.Name; } }
        public int buildIndex { get { return _Data == null ? -1 : _Data.BuildIndex; } }
        public bool isLoaded { get { return _Data != null && _Data.Loaded; } }
        /// <summary>
        /// The path is always built from the scene's name under a fixed Assets/Scenes folder,
        /// whereas Unity returns the scene asset's real project path.
        /// </summary>
        public string path { get { return _Data == null ? null : "Assets/Scenes/" + _Data.Name + ".unity"; } }
        public int rootCount { get { return _Data == null ? 0 : _Data.Roots.Count; } }
        public bool IsValid() { return _Data != null; }
        public GameObject[] GetRootGameObjects() { return _Data == null ? new GameObject[0] : _Data.Roots.ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a._Data == b._Data; }
        public static bool operator !=(Scene a, Scene b) { return a._Data != b._Data; }
        public override bool Equals(object o) { return o is Scene s && s._Data == _Data; }
        public override int GetHashCode() { return _Data == null ? 0 : _Data.GetHashCode(); }
    }

    public static class SceneManager
    {
        class Request { public int Index; public LoadSceneMode Mode; public AsyncOperation Op; }

        internal static readonly Dictionary<int, KeyValuePair<string, Action>> Builders = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly List<Request> Requests = new List<Request>();

        public static int sceneCount { get { return Runtime.Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return Builders.Count == 0 ? 0 : Builders.Keys.Max() + 1; } }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(Runtime.Active); }
        public static Scene GetSceneAt(int index) { return new Scene(Runtime.Loaded[index]); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(Runtime.Loaded.FirstOrDefault(s => s.BuildIndex == index)); }
        public static Scene GetSceneByName(string name) { return new Scene(Runtime.Loaded.FirstOrDefault(s => s.Name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene._Data == null || !scene._Data.Loaded) return false;
            var old = GetActiveScene();
            Runtime.Active = scene._Data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        static int IndexOf(string name)
        {
            foreach (var b in Builders) if (b.Value.Key == name) return b.Key;
            throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(IndexOf(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Requests.Add(new Request { Index = sceneBuildIndex, Mode = mode }); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Requests.Add(new Request { Index = sceneBuildIndex, Mode = mode, Op = op });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex) { return Unload(Runtime.Loaded.FirstOrDefault(s => s.BuildIndex == sceneBuildIndex)); }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) { return Unload(Runtime.Loaded.FirstOrDefault(s => s.Name == sceneName)); }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) { return Unload(scene._Data); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            // The unload runs at once and the operation is already complete on return, unlike
            // Unity, which unloads over later frames.
            if (Unload(Runtime.Loaded.FirstOrDefault(s => s.BuildIndex == sceneBuildIndex))) op.Complete();
            return op;
        }

        static bool Unload(SceneData data)
        {
            // The last loaded scene can be unloaded here, unlike Unity, which refuses to unload
            // it.
            if (data == null || !Runtime.Loaded.Contains(data)) return false;
            foreach (var r in data.Roots.ToArray()) Runtime.DestroyNow(r);
            data.Loaded = false;
            Runtime.Loaded.Remove(data);
            if (Runtime.Active == data) Runtime.Active = Runtime.Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
            return true;
        }

        /// <summary>Runs the loads requested during the last frame (the runtime calls it at frame start).</summary>
        internal static void ProcessRequests()
        {
            foreach (var r in Requests.ToList())
            {
                if (r.Op != null && !r.Op.allowSceneActivation) { r.Op._Progress = 0.9f; continue; }
                Requests.Remove(r);
                Load(r.Index, r.Mode);
                r.Op?.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in Runtime.Loaded.ToList()) Unload(s);
            KeyValuePair<string, Action> builder;
            if (!Builders.TryGetValue(index, out builder))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: no builder is registered");
                // An index with no builder still loads an empty scene named after the index,
                // unlike Unity, which logs an error and loads nothing.
                builder = new KeyValuePair<string, Action>("Scene" + index, () => { });
            }
            var data = new SceneData(builder.Key, index);
            Runtime.Loaded.Add(data);
            if (mode == LoadSceneMode.Single || Runtime.Active == null) Runtime.Active = data;
            var outer = Runtime.Building;
            Runtime.Building = data;
            Runtime.Suspend++;
            try { builder.Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Runtime.Suspend--; Runtime.Building = outer; }
            Time.LevelLoaded();
            Runtime.Release(data.Roots);
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        internal static void Reset() { Requests.Clear(); }
    }
}
