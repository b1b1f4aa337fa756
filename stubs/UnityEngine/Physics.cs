// Stand-in for Unity's physics queries and trigger events (engine not rebuilt): rays against box bounds, overlaps of colliders.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        // Layer numbers of this project ("2DLayer" is the UI layer 11 that the NGUI camera draws).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "2DLayer", 11 },
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        // -1 for a name not in the table.
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // ---- Queries: enabled colliders on active objects in the layer mask, triggers included ----
        // A ray starting inside a box does not hit that box.

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
        }

        // True if any collider lies between start and end.
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            Vector3 d = end - start;
            return Cast(start, d, d.magnitude, layerMask, out hit);
        }

        // The nearest hit along the ray within maxDistance.
        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f) return false;
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t;
                Vector3 n;
                if (!HitBox(origin, d, c.bounds, out t, out n) || t > maxDistance) continue;
                if (found && t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
                found = true;
            }
            return found;
        }

        // Slab test: distance t >= 0 where the ray enters the box, and the normal of the face entered.
        static bool HitBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), lo = Axis(b.min, i), hi = Axis(b.max, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = di > 0 ? -1f : 1f; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            t = tMin;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        static List<Collider> LiveColliders()
        {
            Collider.all.RemoveAll(c => c == null);
            return Collider.all.FindAll(c => c.Live);
        }

        // ---- Simulation step ----

        sealed class PairComparer : IEqualityComparer<KeyValuePair<Collider, Collider>>
        {
            public bool Equals(KeyValuePair<Collider, Collider> x, KeyValuePair<Collider, Collider> y)
            {
                return (ReferenceEquals(x.Key, y.Key) && ReferenceEquals(x.Value, y.Value))
                    || (ReferenceEquals(x.Key, y.Value) && ReferenceEquals(x.Value, y.Key));
            }

            public int GetHashCode(KeyValuePair<Collider, Collider> p)
            {
                return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
            }
        }

        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
        static HashSet<KeyValuePair<Collider, Collider>> colliding = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> handlers = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // Called by EngineLoop after FixedUpdate: moves non-kinematic bodies by velocity (with drag,
        // no gravity, no collision response), then sends OnTriggerEnter/Stay/Exit for pairs of colliders,
        // at least one a trigger, whose world bounds overlap. A pair that ends because a collider was
        // disabled, deactivated or destroyed gets no Exit. Two solid colliders, one on a moving body,
        // that start to overlap get OnCollisionEnter(Collision) (the bodies go on as they were).
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            Rigidbody.all.RemoveAll(r => r == null);
            foreach (Rigidbody r in Rigidbody.all.ToArray())
            {
                if (!r.Live || r.isKinematic) continue;
                if (r.drag > 0f) r.velocity *= 1f / (1f + r.drag * dt);
                if (r.velocity.sqrMagnitude > 0f) r.transform.position += r.velocity * dt;
            }

            List<Collider> live = LiveColliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
            var solidNow = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !Overlap(a.bounds, b.bounds)) continue;
                    if (a.isTrigger || b.isTrigger) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                    else if (Moving(a) || Moving(b)) solidNow.Add(new KeyValuePair<Collider, Collider>(a, b));
                }

            var solidBefore = colliding;
            colliding = solidNow;
            foreach (var p in solidNow)
            {
                if (solidBefore.Contains(p)) continue;
                Send(p.Key, "OnCollisionEnter", new Collision { collider = p.Value });
                Send(p.Value, "OnCollisionEnter", new Collision { collider = p.Key });
            }

            var previous = touching;
            touching = now;
            foreach (var p in now)
            {
                string message = previous.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(p.Key, message, p.Value);
                Send(p.Value, message, p.Key);
            }
            foreach (var p in previous)
            {
                if (now.Contains(p) || !p.Key.Live || !p.Value.Live) continue;
                Send(p.Key, "OnTriggerExit", p.Value);
                Send(p.Value, "OnTriggerExit", p.Key);
            }
        }

        static bool Moving(Collider c)
        {
            Rigidbody r = c.GetComponent<Rigidbody>();
            return r != null && !r.isKinematic;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // Calls the message on every MonoBehaviour of self's object (enabled or not, as Unity does),
        // with the other collider (or the Collision), or with no argument where the script declares it so.
        // An exception in a handler is logged and the step goes on.
        static void Send(Collider self, string message, object other)
        {
            if (self == null) return;
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                MethodInfo m = Handler(mb.GetType(), message, other.GetType());
                if (m == null) continue;
                try
                {
                    m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { other });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        static MethodInfo Handler(Type type, string message, Type argType)
        {
            var key = new KeyValuePair<Type, string>(type, message);
            MethodInfo found;
            if (handlers.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != message) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        found = m;
                        break;
                    }
                }
            handlers[key] = found;
            return found;
        }
    }
}
