// Stand-in for Unity's Collider, BoxCollider and Rigidbody (engine not rebuilt): boxes as axis-aligned world bounds, bodies as velocity holders.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        // Every collider built; destroyed ones are dropped when Physics reads the list.
        internal static readonly List<Collider> all = new List<Collider>();

        public bool enabled = true;
        public bool isTrigger;

        public Collider() { all.Add(this); }

        // A collider that is not a box has no extent: a point at its object's position.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Enabled, on an active object, not destroyed.
        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // The box scaled by the object's world scale and centred on its world position; rotation of
        // the box itself is ignored (axis-aligned).
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = Vector3.one;
                for (Transform p = t; p != null; p = p.parent)
                    scale = new Vector3(scale.x * p.localScale.x, scale.y * p.localScale.y, scale.z * p.localScale.z);
                Vector3 c = t.position + t.rotation * new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);
                Vector3 s = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z));
                return new Bounds(c, s);
            }
        }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        public Vector3 velocity;
        public float drag;
        public float mass = 1f;
        public bool freezeRotation;
        public bool isKinematic;

        public Rigidbody() { all.Add(this); }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        // Changes velocity at once, one fixed step's worth for Force/Acceleration.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        // Force in the body's own axes.
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        internal bool Live { get { return this != null && gameObject.activeInHierarchy; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }
}
