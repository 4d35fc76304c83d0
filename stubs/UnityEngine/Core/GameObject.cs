// Stand-in for the Unity engine (not Unity's code): GameObject, the node of the object tree that
// holds components. A placeholder object (a scene root of the start program's builders, a prefab or
// scene content that is not written) grows what the code asks of it: GetComponent<T> adds a missing
// T (but for an empty marker) and Transform.Find makes a missing child.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal Transform _Transform;
        internal bool _ActiveSelf = true;
        /// <summary>Grows children and components on demand (content that is not written).</summary>
        internal bool _Placeholder;
        /// <summary>A prefab template: it lives in no scene and runs no life cycle.</summary>
        internal bool _Asset;
        internal SceneData _Scene;
        string _Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool placeholder)
        {
            this.name = name;
            _Placeholder = placeholder;
            _Transform = placeholder ? new RectTransform() : new Transform();
            _Transform._GameObject = this;
            _Components.Add(_Transform);
            Runtime.Created(this);
        }

        public Transform transform { get { return _Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _ActiveSelf; } }
        public bool activeInHierarchy { get { return !_Destroyed && _ActiveSelf && (_Transform._Parent == null || _Transform._Parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, where setting a tag that is not defined in
        /// the project throws.
        /// </summary>
        public string tag { get { return _Tag; } set { _Tag = value; } }
        public Scene scene { get { return new Scene(_Scene); } }

        public bool CompareTag(string tag) { return _Tag == tag; }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            _ActiveSelf = value;
            Runtime.ActiveChanged(this, was);
        }

        public Component AddComponent(Type componentType) { return Runtime.AddComponent(this, componentType); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component FindComponent(Type type)
        {
            foreach (var c in _Components) if (!c._Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            if (c == null && _Placeholder) c = Grow(type);
            return c;
        }

        /// <summary>A placeholder adds the component that the code asks for when it is absent.</summary>
        Component Grow(Type type)
        {
            if (type == typeof(RectTransform))
            {
                Runtime.MakeRectTransform(this);
                return _Transform;
            }
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            // An empty MonoBehaviour only marks its object (NonPauseObject): grown, it would only
            // change what its presence decides, so a query for one finds nothing, as in Unity.
            if (type.BaseType == typeof(MonoBehaviour) && type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance
                | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).All(m => m is ConstructorInfo)) return null;
            return AddComponent(type);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return _Components.FirstOrDefault(c => !c._Destroyed && c.GetType().Name == type); }

        public Component[] GetComponents(Type type) { return _Components.Where(c => !c._Destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return _Components.Where(c => !c._Destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var c = Runtime.Descendants(this, includeInactive).Select(g => g.FindComponent(type)).FirstOrDefault(x => x != null);
            if (c == null && _Placeholder) c = Grow(type);
            return c;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Runtime.Descendants(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component GetComponentInParent(Type type)
        {
            for (var t = _Transform; t != null; t = t._Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _Transform; t != null; t = t._Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>Calls the method of that name on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in _Components.ToArray())
            {
                if (c._Destroyed || !(c is MonoBehaviour)) continue;
                var m = Runtime.FindMethod(c.GetType(), methodName, value == null ? 0 : 1);
                if (m == null) continue;
                any = true;
                Runtime.Call(c, m, value == null ? null : new[] { value });
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The options argument is ignored and every object is sent the message with
        /// DontRequireReceiver, so nothing is logged when no behaviour answers, unlike Unity, which
        /// logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var g in Runtime.Descendants(this, false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name) { return Runtime.FindByPath(name); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Runtime.AllSceneObjects().Where(g => g.activeInHierarchy && g._Tag == tag).ToArray();
        }

        /// <summary>
        /// Only a bare object named after the primitive type is made, unlike Unity, which also adds
        /// a mesh filter, a mesh renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
