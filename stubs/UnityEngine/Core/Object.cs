// Stand-in for the Unity engine (not Unity's code): UnityEngine.Object, the base of every engine
// object, with Unity's "== null" for destroyed objects, Instantiate, Destroy and the Find family.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        readonly int _InstanceId = ++s_NextId;
        string _Name = string.Empty;

        /// <summary>Set when the object is really gone (after the end of the frame of a Destroy).</summary>
        internal bool _Destroyed;

        public virtual string name { get { return _Name; } set { _Name = value ?? string.Empty; } }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _InstanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }

        public override int GetHashCode() { return _InstanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Runtime.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Runtime.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored and the object is destroyed at once, unlike Unity, which refuses to
        /// destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Runtime.DontDestroyOnLoad(target); }

        /// <summary>Copies an asset that is not a GameObject or Component: a field-by-field clone.</summary>
        internal virtual Object CloneAsset() { var c = (Object)MemberwiseClone(); return c; }

        public static Object Instantiate(Object original) { return Runtime.Instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Runtime.Instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Runtime.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Instantiate(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Runtime.Instantiate(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static Object FindObjectOfType(Type type) { return Runtime.FindObjects(type, false).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return Runtime.FindObjects(type, false).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Runtime.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
    }
}
