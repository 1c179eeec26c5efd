// Stand-in for Unity's Camera (orthographic, looking down +z, rotation ignored), colliders and
// Physics.Raycast against BoxCollider bounds.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).tag == "MainCamera"); }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>A screen pixel unprojected through the orthographic view: the ray starts on the
        /// near plane at that point and looks along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            float x = eye.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            float y = eye.y + (position.y / Screen.height * 2f - 1f) * orthographicSize;
            return new Ray(new Vector3(x, y, eye.z + nearClipPlane), Vector3.forward);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = distance };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>World bounds: the box placed at the transform and scaled by it.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 worldSize = Vector3.Scale(scale, size);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z)));
            }
        }
    }

    public static class Physics
    {
        /// <summary>The nearest collider of an active object that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
            {
                RaycastHit hit;
                if (collider.Raycast(ray, out hit, maxDistance) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            }
            return any;
        }
    }
}
