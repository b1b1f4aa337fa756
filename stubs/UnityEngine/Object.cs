// Stand-in for Unity's Object (engine not rebuilt): names, Instantiate, Destroy, finding, and Unity's null semantics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        // Alive: not destroyed (a component also needs an object: one made with `new` counts as null, as in Unity).
        internal virtual bool IsAlive { get { return !m_Destroyed; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null) return ReferenceEquals(c.m_GameObject, null) ? "" : c.m_GameObject.m_Name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null)
                {
                    if (!ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value;
                    return;
                }
                m_Name = value;
            }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsNull(this)); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // Copies a GameObject with its components (fields included, references inside the copy remapped)
        // and children; a component copies its whole object and gives back the copy's component.
        public static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            return EngineLoop.CloneObject(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            return EngineLoop.CloneObject(original, true, position, rotation);
        }

        // Done at the end of the frame (or t seconds later): OnDisable and OnDestroy are sent then.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        // Keeps the object's root (and all under it) through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.m_GameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        // First live object of the type on an active object (components or GameObjects).
        public static Object FindObjectOfType(Type type)
        {
            Object[] found = EngineLoop.FindAll(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }
}
