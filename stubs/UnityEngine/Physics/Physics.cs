// Stand-in for the Unity engine (not Unity's code): Collider, RaycastHit and the Physics ray casts.
// A ray is tested against every enabled collider on an active object of the loaded scenes, each by
// its own shape. The game's files name no collider kind (their colliders come with scene and prefab
// content, which is not written); the start program's scene builders place SphereColliders.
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

    /// <summary>A sphere around the object's position; the radius follows the object's largest scale.</summary>
    public sealed class SphereCollider : Collider
    {
        float _Radius = 0.5f;
        public float radius { get { return _Radius; } set { _Radius = value; } }

        internal override bool Intersect(Ray ray, out float distance)
        {
            var s = transform.lossyScale;
            float r = _Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            var dir = ray.direction.normalized;
            var oc = ray.origin - transform.position;
            float b = Vector3.Dot(oc, dir);
            float c = oc.sqrMagnitude - r * r;
            float disc = b * b - c;
            distance = 0f;
            if (disc < 0f) return false;
            float sq = Mathf.Sqrt(disc);
            distance = -b - sq >= 0f ? -b - sq : -b + sq;
            return distance >= 0f;
        }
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
