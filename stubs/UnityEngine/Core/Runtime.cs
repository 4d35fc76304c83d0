// Stand-in for the Unity engine (not Unity's code): the runtime behind the object model. It keeps the
// loaded scenes and their object trees, runs the life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines and Invoke, Instantiate's deep copy and the
// end-of-frame Destroy. Host drives it one fixed frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>A loaded scene: its roots in order.</summary>
    internal class SceneData
    {
        public string Name;
        public int BuildIndex;
        public bool Loaded = true;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public SceneData(string name, int index) { Name = name; BuildIndex = index; }
    }

    internal static class Runtime
    {
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1);
        internal static SceneData Active;
        internal static SceneData Building;
        /// <summary>While above zero, new components wait for the end of a scene build or a copy.</summary>
        internal static int Suspend;
        /// <summary>While above zero, new objects are prefab templates (assets).</summary>
        internal static int AssetBuild;
        internal static int Frame;

        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        /// <summary>Behaviours waiting for Start, in the order they woke (as Unity calls Start).</summary>
        static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<Object> PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> DelayedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, MethodInfo> MethodCache = new Dictionary<string, MethodInfo>();

        class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; public float Repeat; }

        internal static void Reset()
        {
            Loaded.Clear(); DontDestroy.Roots.Clear(); Active = null; Building = null; Suspend = 0; AssetBuild = 0; Frame = 0;
            Coroutines.Clear(); Invokes.Clear(); PendingDestroy.Clear(); DelayedDestroy.Clear(); PendingStart.Clear();
        }

        #region tree

        internal static void Created(GameObject go)
        {
            if (AssetBuild > 0) { go._Asset = true; return; }
            var scene = Building ?? Active;
            if (scene == null)
            {
                scene = Active = new SceneData("Untitled", -1);
                Loaded.Add(scene);
            }
            go._Scene = scene;
            scene.Roots.Add(go);
        }

        internal static GameObject GrowChild(GameObject parent, string name)
        {
            if (parent._Asset) AssetBuild++;
            GameObject child;
            try { child = new GameObject(name, true); }
            finally { if (parent._Asset) AssetBuild--; }
            Reparent(child._Transform, parent._Transform);
            return child;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            var go = t.gameObject;
            bool was = go.activeInHierarchy;
            if (t._Parent != null) t._Parent._Children.Remove(t);
            else if (go._Scene != null) go._Scene.Roots.Remove(go);
            t._Parent = parent;
            if (parent != null)
            {
                parent._Children.Add(t);
                SetScene(go, parent.gameObject._Scene);
                if (parent.gameObject._Asset) SetAsset(go);
            }
            else if (go._Scene != null) go._Scene.Roots.Add(go);
            else if (!go._Asset) Created(go);
            ActiveChanged(go, was);
        }

        static void SetScene(GameObject go, SceneData scene)
        {
            go._Scene = scene;
            foreach (var c in go._Transform._Children) SetScene(c.gameObject, scene);
        }

        static void SetAsset(GameObject go)
        {
            go._Asset = true;
            foreach (var c in go._Transform._Children) SetAsset(c.gameObject);
        }

        internal static void MakeRectTransform(GameObject go)
        {
            if (go._Transform is RectTransform) return;
            var old = go._Transform;
            var rt = new RectTransform { _GameObject = go };
            rt.CopyLocal(old);
            rt._Parent = old._Parent;
            rt._Children.AddRange(old._Children);
            foreach (var c in old._Children) c._Parent = rt;
            if (old._Parent != null) old._Parent._Children[old._Parent._Children.IndexOf(old)] = rt;
            go._Components[go._Components.IndexOf(old)] = rt;
            go._Transform = rt;
        }

        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var c in go._Transform._Children.ToArray())
                foreach (var d in Descendants(c.gameObject, includeInactive)) yield return d;
        }

        internal static IEnumerable<SceneData> Scenes()
        {
            foreach (var s in Loaded.ToArray()) yield return s;
            yield return DontDestroy;
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (var s in Scenes())
                foreach (var r in s.Roots.ToArray())
                    foreach (var g in Descendants(r, true)) yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in AllSceneObjects())
            {
                if (g._Destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                else foreach (var c in g._Components.ToArray()) if (!c._Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindByPath(string path)
        {
            if (path.Contains("/"))
            {
                var parts = path.TrimStart('/').Split('/');
                foreach (var r in Scenes().SelectMany(s => s.Roots.ToArray()))
                {
                    if (r.name != parts[0] || !r.activeInHierarchy) continue;
                    var t = r._Transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                        t = t._Children.FirstOrDefault(c => !c._Destroyed && c.gameObject.name == parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllSceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == path);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go._Asset) return;
            if (go._Transform._Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            var root = go;
            if (root._Scene == DontDestroy) return;
            root._Scene?.Roots.Remove(root);
            root._Scene = null;
            DontDestroy.Roots.Add(root);
            SetScene(root, DontDestroy);
        }

        #endregion

        #region components and life cycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform)) { MakeRectTransform(go); return go._Transform; }
            if (typeof(Transform).IsAssignableFrom(type)) return go._Transform;
            // [DisallowMultipleComponent] is not checked, so a second copy of such a component is
            // added, unlike Unity, which refuses to add it.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && go.FindComponent(r) == null) AddComponent(go, r);
            var c = (Component)Activator.CreateInstance(type, true);
            FillSerialized(c);
            c._GameObject = go;
            go._Components.Add(c);
            if (!go._Asset && Suspend == 0 && go.activeInHierarchy && c is MonoBehaviour mb) Wake(mb);
            return c;
        }

        static bool Live(GameObject go) { return !go._Asset && Suspend == 0 && !go._Destroyed; }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb._Awoken)
            {
                mb._Awoken = true;
                Message(mb, "Awake");
            }
            if (!mb._Destroyed && mb.enabled && !mb._OnEnabled && mb.gameObject.activeInHierarchy)
            {
                mb._OnEnabled = true;
                if (!mb._Started && !PendingStart.Contains(mb)) PendingStart.Add(mb);
                Message(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!Live(go)) return;
            bool now = go.activeInHierarchy;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go._Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._Destroyed) Wake(mb);
                if (!go.activeInHierarchy) return;
            }
            foreach (var t in go._Transform._Children.ToArray()) ActivateTree(t.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go._Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopAllCoroutines(mb);
                if (mb._OnEnabled) { mb._OnEnabled = false; Message(mb, "OnDisable"); }
            }
            foreach (var t in go._Transform._Children.ToArray())
                if (t.gameObject._ActiveSelf) DeactivateTree(t.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !Live(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else if (mb._OnEnabled) { mb._OnEnabled = false; Message(mb, "OnDisable"); }
        }

        /// <summary>Activates what a scene build or a copy held back.</summary>
        internal static void Release(IEnumerable<GameObject> roots)
        {
            foreach (var r in roots.ToArray()) if (!r._Destroyed && Live(r)) ActivateTree(r);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = type.FullName + "." + name + "/" + args;
            if (MethodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
            MethodCache[key] = m;
            return m;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Sends a life-cycle message; an IEnumerator that it returns runs as a coroutine.</summary>
        internal static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            var r = Call(mb, m, null);
            if (r is IEnumerator e && mb.gameObject != null && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var g in AllSceneObjects().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g._Components.ToArray())
                    if (c is MonoBehaviour mb && !mb._Destroyed && mb.enabled && mb._Awoken) yield return mb;
            }
        }

        #endregion

        #region frame

        /// <summary>One fixed frame of the engine's loop.</summary>
        internal static void Step(Action betweenUpdates = null)
        {
            // No FixedUpdate message is sent in the frame, unlike Unity, which calls FixedUpdate
            // on its fixed timestep.
            Frame++;
            Time.Advance();
            SceneManager.ProcessRequests();
            foreach (var d in DelayedDestroy.Where(d => d.Key <= Time.time).ToList()) { DelayedDestroy.Remove(d); Destroy(d.Value, 0f); }
            RunStarts();
            foreach (var mb in Behaviours().ToList()) if (mb._Started && mb.isActiveAndEnabled) Message(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in Behaviours().ToList()) if (mb._Started && mb.isActiveAndEnabled) Message(mb, "LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame here, unlike Unity, which calls it at least twice per
            // frame (layout and repaint) and again for each input event.
            foreach (var mb in Behaviours().ToList()) if (mb.isActiveAndEnabled) { GUI.BeginBehaviour(mb); Message(mb, "OnGUI"); }
            GUI.EndFrame();
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 16; guard++)
            {
                PendingStart.RemoveAll(mb => mb._Destroyed || mb._Started);
                var ready = PendingStart.Where(mb => mb.isActiveAndEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (var mb in ready)
                {
                    PendingStart.Remove(mb);
                    if (mb._Started || mb._Destroyed || !mb.isActiveAndEnabled) continue;
                    mb._Started = true;
                    Message(mb, "Start");
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var e in Invokes.ToList())
            {
                if (e.Target == null) { Invokes.Remove(e); continue; }
                if (Time.time < e.Time) continue;
                if (e.Repeat > 0) e.Time += e.Repeat; else Invokes.Remove(e);
                Call(e.Target, FindMethod(e.Target.GetType(), e.Method, 0), null);
            }
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            Invokes.RemoveAll(e => ReferenceEquals(e.Target, mb) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return Invokes.Any(e => ReferenceEquals(e.Target, mb) && (method == null || e.Method == method));
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Root = routine };
            co.Stack.Push(routine);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Stack.Count == 0) { Finish(co); return; }
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.Done) return;
                if (!moved) { co.Stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Wait = cur;
                co.WaitFrame = Frame;
                if (cur is WaitForSeconds w) co.WaitUntil = Time.time + w.m_Seconds;
                else if (cur is WaitForSecondsRealtime wr) co.WaitUntil = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= co.WaitUntil - 1e-5f;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= co.WaitUntil - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.Done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                // WaitForFixedUpdate lands in this case and resumes on the next frame after
                // Update, unlike Unity, which resumes it after FixedUpdate.
                default: return Frame > co.WaitFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.Done) continue;
                if (co.Owner == null || co.Owner.gameObject == null || !co.Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string method)
        {
            foreach (var c in Coroutines.ToList())
                if (ReferenceEquals(c.Owner, owner) && (c == co || (routine != null && c.Root == routine) || (method != null && c._MethodName == method)))
                    Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.Owner, owner)).ToList()) Finish(c);
        }

        #endregion

        #region destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj._Destroyed) return;
            if (delay > 0) { DelayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); return; }
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (PendingDestroy.Count > 0)
            {
                var list = PendingDestroy.ToList();
                PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._Destroyed) return;
            // Destroying a Transform takes its whole GameObject tree with it, unlike Unity, which
            // refuses to destroy a Transform component and logs an error.
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform t) DestroyTree(t.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Kill(mb, c.gameObject != null && Live(c.gameObject) && c.gameObject.activeInHierarchy);
                // The component is removed even when another component on the object requires it,
                // unlike Unity, which refuses to remove a component that a RequireComponent
                // depends on.
                c.gameObject?._Components.Remove(c);
                c._Destroyed = true;
            }
            else obj._Destroyed = true;
        }

        static void Kill(MonoBehaviour mb, bool live)
        {
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
            if (live && mb._OnEnabled) { mb._OnEnabled = false; Message(mb, "OnDisable"); }
            if (mb._Awoken && !mb._Destroyed) Message(mb, "OnDestroy");
            mb._Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go._Destroyed) return;
            bool live = Live(go) && go.activeInHierarchy;
            var all = Descendants(go, true).ToList();
            if (live) DeactivateTree(go);
            foreach (var g in all)
                foreach (var c in g._Components.ToArray())
                {
                    if (c is MonoBehaviour mb) Kill(mb, false);
                    c._Destroyed = true;
                }
            var t = go._Transform;
            if (t._Parent != null) t._Parent._Children.Remove(t);
            else go._Scene?.Roots.Remove(go);
            foreach (var g in all) g._Destroyed = true;
        }

        #endregion

        #region instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var asset = original.CloneAsset();
                asset._Destroyed = false;
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Suspend++;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                clone.name = srcGo.name + "(Clone)";
                if (parent != null) clone._Transform.SetParent(parent, worldStays);
                if (pos.HasValue) clone._Transform.position = pos.Value;
                if (rot.HasValue) clone._Transform.rotation = rot.Value;
            }
            finally { Suspend--; }
            if (Suspend == 0) Release(new[] { clone });
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src._Placeholder);
            if (src._Transform is RectTransform srt)
            {
                MakeRectTransform(dst);
                var drt = (RectTransform)dst._Transform;
                drt.anchorMin = srt.anchorMin; drt.anchorMax = srt.anchorMax; drt.pivot = srt.pivot; drt.sizeDelta = srt.sizeDelta;
            }
            dst._Transform.CopyLocal(src._Transform);
            dst._ActiveSelf = src._ActiveSelf;
            dst.tag = src.tag; dst.layer = src.layer;
            map[src] = dst; map[src._Transform] = dst._Transform;
            foreach (var c in src._Components)
            {
                if (c is Transform || c._Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                FillSerialized(nc);
                nc._GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledQuiet(b.enabled);
                dst._Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ct in src._Transform._Children.ToArray())
            {
                var child = CloneTree(ct.gameObject, map);
                Reparent(child._Transform, dst._Transform);
            }
            return dst;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.Name.Contains("<")) return f.IsDefined(typeof(SerializeField), false);
            var ft = f.FieldType;
            if (typeof(Delegate).IsAssignableFrom(ft)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return !typeof(Events.UnityEventBase).IsAssignableFrom(ft);
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        /// <summary>
        /// As Unity's serializer, leaves no serialized field of the game's null: a string is empty,
        /// an array or list is empty, a [Serializable] class gets a new instance.
        /// </summary>
        static void FillSerialized(object target)
        {
            if (target.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, string.Empty);
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                         && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    f.SetValue(target, Activator.CreateInstance(t, true));
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, out bool ok);
                if (ok) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsValueType) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, out _), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map, out _));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(v is IDictionary))
            {
                // A [Serializable] instance reached from several fields is copied once and stays
                // shared in the clone, unlike Unity's serializer, which gives each field its own
                // copy.
                if (map.TryGetValue(v, out var done)) return done;
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            ok = false;
            return null;
        }

        #endregion
    }
}
