// Stand-in for the Unity engine (not Unity's code): Camera and Ray. Nothing is rendered; a camera
// is a perspective projection from its transform (looking along its forward axis) onto the whole
// screen, so the conversions between world points, screen points and rays are plain math.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 _Origin, _Direction;

        public Ray(Vector3 origin, Vector3 direction) { _Origin = origin; _Direction = direction.normalized; }

        public Vector3 origin { get { return _Origin; } set { _Origin = value; } }
        public Vector3 direction { get { return _Direction; } set { _Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return _Origin + _Direction * distance; }
    }

    public class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        float _FieldOfView = 60f;
        public float fieldOfView { get { return _FieldOfView; } set { _FieldOfView = value; } }

        /// <summary>The camera rendering at the moment: none, since nothing is rendered here.</summary>
        public static Camera current { get { return null; } }

        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float w = local.z * TanHalfFov;
            float x = local.x / (w * Aspect), y = local.y / w;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The ray from the near plane through a screen point (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = transform;
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            var local = new Vector3(x * TanHalfFov * Aspect, y * TanHalfFov, 1f);
            var dir = t.rotation * local;
            return new Ray(t.position + dir * NearClipPlane, dir);
        }
    }
}
