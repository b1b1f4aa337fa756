// Stand-in for Unity's GameObject (engine not rebuilt): hierarchy, components, active state, tags, layers, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        // A prefab template (Resources): outside every scene, never active, woken only in its copies.
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which rejects values outside
        /// 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)AddComponentInternal(typeof(Transform));
            EngineLoop.RegisterObject(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted as the tag in this stub and null becomes "Untagged", unlike
            // Unity, which throws for a tag that is not defined in its tag list.
            set { m_Tag = value ?? "Untagged"; }
        }

        /// <summary>
        /// Comparing against an undefined tag just gives false in this stub, while Unity reports an
        /// error for it.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!IsAlive) return false;
                for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                {
                    GameObject go = t.m_GameObject;
                    if (!go.m_ActiveSelf || go.m_IsAsset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || !IsAlive) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after) EngineLoop.ActiveChanged(this, after);
        }

        // Adds the component; components named by [RequireComponent] come first. On an active object
        // Awake and OnEnable run now (deferred while a scene builder or EngineLoop.Build runs).
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                Debug.LogError("AddComponent: a GameObject has one Transform already");
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type required = rc.m_Type0;
                // Only the first type named by each RequireComponent attribute is added in this
                // stub, whereas Unity also adds the second and third types the attribute can name.
                if (required != null && required != typeof(Transform) && GetComponent(required) == null)
                    AddComponent(required);
            }
            return AddComponentInternal(componentType);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponentInternal(Type componentType)
        {
            if (componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add abstract " + componentType.Name);
                return null;
            }
            Component c;
            GameObject previous = Component.s_Constructing;
            Component.s_Constructing = this;
            try { c = (Component)Activator.CreateInstance(componentType, true); }
            catch (System.Reflection.TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally { Component.s_Constructing = previous; }
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EngineLoop.ComponentAdded(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        // By class name (simple or full).
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.IsAlive && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T && c.IsAlive) list.Add((T)(object)c);
            return list.ToArray();
        }

        // This object first, then children depth-first; inactive objects only when includeInactive.
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] found = GetComponentsInChildren(type, includeInactive);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(m_Transform, type, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            Component[] found = GetComponentsInChildren(typeof(T), includeInactive);
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
            return result;
        }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> into)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (type.IsInstanceOfType(c) && c.IsAlive) into.Add(c);
            foreach (Transform child in t.m_Children.ToArray()) CollectInChildren(child, type, includeInactive, into);
        }

        // Unity 4 shortcuts.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // Calls the named method on every MonoBehaviour of this object (enabled or not); not on inactive objects.
        public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options); }

        void Send(string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = activeInHierarchy && EngineLoop.SendMessageTo(this, methodName, value, hasArg);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // An active object by name, or by path "a/b" ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in EngineLoop.LiveObjects())
                    if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.name != first || (fromRoot && !ReferenceEquals(go.m_Transform.m_Parent, null))) continue;
                Transform found = rest == null ? go.m_Transform : go.m_Transform.Find(rest);
                if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.LiveObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
