// Stand-in for the Unity engine (not Unity's code): Collider, RaycastHit and the Physics ray casts.
// A ray is tested against every enabled collider on an active object of the loaded scenes, each by
// its own shape. The game's files name no collider kind (their colliders come with scene and prefab
// content, which is not written), so none is defined and a cast finds what the scenes hold.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider _Collider;
        internal float _Distance;

        public Collider collider { get { return _Collider; } }
    }

    public abstract class Collider : Component
    {
        bool _Enabled = true;
        public bool enabled { get { return _Enabled; } set { _Enabled = value; } }

        /// <summary>The distance along the ray to this collider's surface, when the ray meets it.</summary>
        internal abstract bool Intersect(Ray ray, out float distance);
    }

    public static class Physics
    {
        /// <summary>All the colliders the ray meets, in no particular order (as in Unity).</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Runtime.FindObjects(typeof(Collider), false))
                if (c.enabled && c.Intersect(ray, out float d)) hits.Add(new RaycastHit { _Collider = c, _Distance = d });
            return hits.ToArray();
        }

        /// <summary>The nearest collider the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            var hits = RaycastAll(ray);
            hitInfo = hits.OrderBy(h => h._Distance).FirstOrDefault();
            return hits.Length > 0;
        }
    }
}
