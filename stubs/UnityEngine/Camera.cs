// Stand-in for Unity's Camera (engine not rebuilt; draws nothing): screen/world mapping with a simple perspective model.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // Every camera built; destroyed ones are dropped when the list is read.
        static readonly List<Camera> all = new List<Camera>();

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public Camera() { all.Add(this); }

        // Enabled cameras on active objects, in creation order.
        public static Camera[] allCameras
        {
            get
            {
                all.RemoveAll(c => c == null);
                return all.FindAll(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            }
        }

        // The first enabled camera tagged "MainCamera"; failing that, the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cams = allCameras;
                foreach (Camera c in cams)
                    if (c.gameObject.tag == "MainCamera") return c;
                return cams.Length > 0 ? cams[0] : null;
            }
        }

        float Aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }

        // Half extents of the view at distance z in camera space (z ignored when orthographic).
        Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * Aspect, h);
        }

        // Screen pixels → camera-space point at distance z (x right, y up, z forward).
        Vector3 ScreenToLocal(Vector3 p, float z)
        {
            Vector2 half = HalfExtents(z);
            float nx = Screen.width == 0 ? 0f : p.x / Screen.width * 2f - 1f;
            float ny = Screen.height == 0 ? 0f : p.y / Screen.height * 2f - 1f;
            return new Vector3(nx * half.x, ny * half.y, z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            if (orthographic)
                return new Ray(t.position + t.rotation * ScreenToLocal(position, 0f), t.rotation * Vector3.forward);
            return new Ray(t.position, t.rotation * ScreenToLocal(position, 1f));
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            return t.position + t.rotation * ScreenToLocal(position, position.z);
        }

        // Returns pixels with z = distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            Vector2 half = HalfExtents(Mathf.Abs(z) < 1e-6f ? 1e-6f : z);
            float nx = half.x == 0f ? 0f : local.x / half.x;
            float ny = half.y == 0f ? 0f : local.y / half.y;
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, z);
        }
    }
}
