// Stand-in for Unity's player loop (engine not rebuilt): the host's hooks (scenes, prefabs, frames) and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // ---------------------------------------------------------------- host hooks

        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> s_SceneNames = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_PrefabTemplates = new Dictionary<string, GameObject>();

        // Set by Application.Quit(); the host reads it, calls Quit() and ends the run.
        public static bool QuitRequested { get; internal set; }

        // The builder of a scene name (Application.LoadLevel(name); indexes follow registration order).
        // While it runs, Awake/OnEnable of what it adds wait until it returns, so it can set fields first.
        public static void RegisterScene(string name, Action build)
        {
            s_SceneBuilders[name] = build;
            if (!s_SceneNames.Contains(name)) s_SceneNames.Add(name);
        }

        // Ad-hoc construction with the same deferral of Awake/OnEnable.
        public static void Build(Action a)
        {
            BeginDefer();
            try { a(); }
            finally { EndDefer(); }
        }

        // What Resources.Load(path) gives for a GameObject: built once, kept as an inactive template
        // (no Awake, not in the scene); Instantiate copies it.
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            s_PrefabBuilders[resourcesPath] = build;
            s_PrefabTemplates.Remove(resourcesPath);
        }

        // One frame: time advances; pending Awake/OnEnable; Start; FixedUpdate steps (+ triggers);
        // Update; coroutines; LateUpdate; Invoke timers; end-of-frame coroutines; Destroy; scene loads.
        public static void Frame(float dt = 1f / 30f)
        {
            if (s_InFrame) throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.Advance(dt);
                Input.NextFrame();
                if (s_DeferDepth == 0) FlushPending();
                RunStarts();

                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-5f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixedStep = true;
                    try
                    {
                        CallAll("FixedUpdate", true);
                        Physics.Simulate();
                    }
                    finally { Time.s_InFixedStep = false; }
                }

                CallAll("Update", true);
                ResumeCoroutines(Coroutine.Wait.NextFrame);
                CallAll("LateUpdate", true);
                RunInvokes();
                ResumeCoroutines(Coroutine.Wait.EndOfFrame);
                RunDestroys();
                RunLoads();
                RunDestroys();
            }
            finally { s_InFrame = false; }
        }

        public static void RunFor(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1E-6f; t += dt) Frame(dt);
        }

        // Sends OnApplicationPause(paused) to the scripts of active objects.
        public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused, true); }

        // Sends OnApplicationQuit to the scripts of active objects and saves PlayerPrefs.
        public static void Quit()
        {
            SendToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        // Destroys every object (DontDestroyOnLoad ones too; OnDisable/OnDestroy sent), drops pending
        // work and prefab templates, Time back to 0, no current scene. Builders stay registered.
        public static void Reset()
        {
            // OnDestroy handlers may make new objects: a few passes, then whatever is left is dropped.
            for (int pass = 0; pass < 3 && LiveObjects().Count > 0; pass++)
            {
                s_DeferDepth = 0;
                foreach (GameObject go in LiveObjects())
                    if (!go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null)) DestroyNow(go);
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_DeferDepth = 0;
            s_Pending.Clear();
            s_Loads.Clear();
            s_Destroys.Clear();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PrefabTemplates.Clear();
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            s_LoadedLevelName = "";
            QuitRequested = false;
        }

        // ---------------------------------------------------------------- registries

        static bool s_InFrame;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

        internal static void RegisterObject(GameObject go) { s_Objects.Add(go); }

        // Live (not destroyed) objects in creation order, prefab templates included.
        internal static List<GameObject> LiveObjects()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            return new List<GameObject>(s_Objects);
        }

        internal static Object[] FindAll(Type type, bool firstOnly)
        {
            var found = new List<Object>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                else
                    foreach (Component c in go.m_Components)
                        if (type.IsInstanceOfType(c) && c.IsAlive) found.Add(c);
                if (firstOnly && found.Count > 0) break;
            }
            return found.ToArray();
        }

        // The object and everything under it, parents before children.
        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject>();
            AddHierarchy(root.m_Transform, list);
            return list;
        }

        static void AddHierarchy(Transform t, List<GameObject> into)
        {
            into.Add(t.m_GameObject);
            foreach (Transform c in t.m_Children.ToArray()) AddHierarchy(c, into);
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            s_Behaviours.RemoveAll(b => !b.IsAlive);
            return new List<MonoBehaviour>(s_Behaviours);
        }

        // ---------------------------------------------------------------- Awake / OnEnable / Start / OnDisable

        static int s_DeferDepth;
        static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();

        static void BeginDefer() { s_DeferDepth++; }

        static void EndDefer()
        {
            if (--s_DeferDepth == 0) FlushPending();
        }

        // Awake/OnEnable of components queued while construction was deferred, in the order added.
        static void FlushPending()
        {
            while (s_Pending.Count > 0 && s_DeferDepth == 0)
            {
                MonoBehaviour mb = s_Pending[0];
                s_Pending.RemoveAt(0);
                mb.m_Queued = false;
                if (mb.IsAlive && mb.m_GameObject.activeInHierarchy) Wake(mb);
            }
        }

        internal static void ComponentAdded(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
            // Under BeginDefer (Build, a scene or prefab builder, Instantiate), Wake only queues
            // the script, so AddComponent can return before Awake and OnEnable have run. Unity's
            // AddComponent runs them before it returns when the object is active.
            if (mb.m_GameObject.activeInHierarchy) Wake(mb);
        }

        // The object is (now) active: Awake once, then OnEnable if enabled; queued while deferred.
        static void Wake(MonoBehaviour mb)
        {
            if (s_DeferDepth > 0)
            {
                if (!mb.m_Queued)
                {
                    mb.m_Queued = true;
                    s_Pending.Add(mb);
                }
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null, false);
                if (!mb.IsAlive || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                CallMessage(mb, "OnEnable", null, false);
            }
        }

        // The object is no longer active: OnDisable if OnEnable was sent; its coroutines stop.
        static void Sleep(MonoBehaviour mb)
        {
            if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                CallMessage(mb, "OnDisable", null, false);
            }
            StopCoroutines(mb, c => true);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in Hierarchy(go))
            {
                if (g.activeInHierarchy != nowActive) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || g.activeInHierarchy != nowActive) continue;
                    if (nowActive) Wake(mb);
                    else Sleep(mb);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.IsAlive || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                CallMessage(mb, "OnDisable", null, false);
            }
        }

        // Start for scripts awake, enabled, active and not started yet (again for any that Start creates).
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb.m_Started || !mb.m_Awoken || !mb.enabled || !mb.IsAlive || !mb.m_GameObject.activeInHierarchy) continue;
                    mb.m_Started = true;
                    any = true;
                    CallMessage(mb, "Start", null, false);
                }
                if (!any) return;
            }
        }

        // Update-style message on started, enabled scripts of active objects.
        static void CallAll(string message, bool needsStart)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (needsStart && !mb.m_Started) continue;
                if (!mb.enabled || !mb.IsAlive || !mb.m_GameObject.activeInHierarchy) continue;
                CallMessage(mb, message, null, false);
            }
        }

        static void SendToAll(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.IsAlive && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) CallMessage(mb, message, arg, hasArg);
        }

        // ---------------------------------------------------------------- messages by reflection

        static readonly Dictionary<(Type, string, bool, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, bool, Type), MethodInfo>();

        // The most-derived method of that name (any access, base classes included) taking no argument,
        // or, when an argument is given, one parameter (preferred: the overload whose parameter takes the
        // argument's type) or none.
        static MethodInfo FindMethod(Type type, string name, bool withArg, Type argType = null)
        {
            var key = (type, name, withArg, argType);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && none == null) none = m;
                    else if (ps.Length == 1 && (one == null || (argType != null && !one.GetParameters()[0].ParameterType.IsAssignableFrom(argType)
                        && ps[0].ParameterType.IsAssignableFrom(argType)))) one = m;
                }
                // As Unity: a value the one-parameter form cannot take goes to the parameterless form, if there is one.
                if (withArg && one != null && argType != null && none != null && !one.GetParameters()[0].ParameterType.IsAssignableFrom(argType)) one = null;
                found = withArg ? (one ?? none) : none;
            }
            s_Methods[key] = found;
            return found;
        }

        // Calls the message if the script has it; an exception is logged, as Unity does. A method that
        // returns IEnumerator runs as a coroutine. Returns whether a method was found.
        static bool CallMessage(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, hasArg, arg == null ? null : arg.GetType());
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call " + mb.GetType().Name + "." + name + ": " + e.Message);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            // Any message whose method returns an IEnumerator is started as a coroutine here,
            // Awake and Update included, so an Update written that way starts a new coroutine
            // every frame. Unity accepts a coroutine only for some messages, such as Start, and
            // reports an error for Awake or Update written as one.
            if (routine != null && mb.IsAlive && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine, name);
            return true;
        }

        // SendMessage to one object: every MonoBehaviour (enabled or not). Returns whether any had it.
        internal static bool SendMessageTo(GameObject go, string name, object value, bool hasArg)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.IsAlive && CallMessage(mb, name, value, hasArg)) received = true;
            }
            return received;
        }

        // ---------------------------------------------------------------- coroutines

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static long s_Step;

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (!mb.IsAlive || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine: '" + mb.name + "' is inactive, the coroutine does not start");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static IEnumerator CallForRoutine(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            try { return (IEnumerator)m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, mb) && !co.m_Finished && which(co))
                {
                    co.m_Finished = true;
                    s_Coroutines.Remove(co);
                }
        }

        // Advances the routine (nested IEnumerators first) to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.m_Finished)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Finished) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_YieldFrame = Time.frameCount;
                co.m_YieldStep = ++s_Step;
                co.m_WaitOn = null;
                if (y is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame) co.m_Wait = Coroutine.Wait.EndOfFrame;
                else if (y is Coroutine || y is WWW || y is AsyncOperation)
                {
                    co.m_Wait = Coroutine.Wait.Done;
                    co.m_WaitOn = y;
                }
                else co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Finished = true;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, Coroutine.Wait phase, long phaseStart)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.EndOfFrame:
                    return phase == Coroutine.Wait.EndOfFrame && co.m_YieldStep <= phaseStart;
                case Coroutine.Wait.NextFrame:
                    return phase == Coroutine.Wait.NextFrame && co.m_YieldFrame < Time.frameCount;
                case Coroutine.Wait.Seconds:
                    return phase == Coroutine.Wait.NextFrame && co.m_YieldFrame < Time.frameCount && Time.time >= co.m_Until;
                default:
                    if (phase != Coroutine.Wait.NextFrame || co.m_YieldFrame >= Time.frameCount) return false;
                    Coroutine other = co.m_WaitOn as Coroutine;
                    if (other != null) return other.m_Finished;
                    WWW www = co.m_WaitOn as WWW;
                    if (www != null) return www.isDone;
                    return ((AsyncOperation)co.m_WaitOn).isDone;
            }
        }

        // Resumes coroutines waiting for this phase; a coroutine on an inactive or destroyed object stops.
        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            long phaseStart = s_Step;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Finished) continue;
                if (!co.m_Owner.IsAlive || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase, phaseStart)) Step(co);
            }
        }

        // ---------------------------------------------------------------- Invoke

        sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            s_Invokes.Add(new PendingInvoke { owner = mb, method = method, due = Time.time + time });
        }

        static void CancelInvokes(MonoBehaviour mb)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
        }

        // Due invokes in the order due; they fire even on disabled scripts, not on destroyed ones.
        static void RunInvokes()
        {
            var due = s_Invokes.FindAll(i => i.due <= Time.time);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (PendingInvoke i in due)
            {
                if (!s_Invokes.Contains(i)) continue;
                s_Invokes.Remove(i);
                if (!i.owner.IsAlive) continue;
                if (!CallMessage(i.owner, i.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- Destroy

        sealed class PendingDestroy
        {
            public Object target;
            public float due;
        }

        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new PendingDestroy { target = obj, due = Time.time + delay });
        }

        static void RunDestroys()
        {
            foreach (PendingDestroy d in s_Destroys.FindAll(p => p.due <= Time.time))
            {
                s_Destroys.Remove(d);
                if (!Object.IsNull(d.target)) DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyObject(go);
                return;
            }
            Component c = obj as Component;
            if (c == null)
            {
                obj.m_Destroyed = true;
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EndBehaviour(mb, true);
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void DestroyObject(GameObject root)
        {
            List<GameObject> all = Hierarchy(root);
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour && !c.m_Destroyed) behaviours.Add((MonoBehaviour)c);
            foreach (MonoBehaviour mb in behaviours) EndBehaviour(mb, false);
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null, false);
            Transform parent = root.m_Transform.m_Parent;
            if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(root.m_Transform);
            root.m_Transform.m_Parent = null;
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
        }

        // OnDisable (if enabled), coroutines and invokes dropped; OnDestroy too when asked.
        static void EndBehaviour(MonoBehaviour mb, bool sendDestroy)
        {
            if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                CallMessage(mb, "OnDisable", null, false);
            }
            StopCoroutines(mb, c => true);
            CancelInvokes(mb);
            if (sendDestroy && mb.m_Awoken) CallMessage(mb, "OnDestroy", null, false);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object CloneObject(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (comp != null) go = comp.m_GameObject;

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            // With the defer open, Awake and OnEnable of the copy run at the matching EndDefer.
            // That is before this returns when nothing else is deferring, but only after the
            // enclosing builder returns when Instantiate is called inside Build, a scene builder
            // or a prefab builder. Unity's Instantiate has already woken an active copy when it
            // returns.
            BeginDefer();
            try
            {
                clone = CloneHierarchy(go, map);
                clone.name = go.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                Transform t = clone.m_Transform;
                if (place)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else
                {
                    t.position = go.m_Transform.position;
                    t.rotation = go.m_Transform.rotation;
                }
            }
            finally { EndDefer(); }
            return comp != null ? (Object)map[comp] : clone;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            dst.m_Transform.localPosition = src.m_Transform.localPosition;
            dst.m_Transform.localRotation = src.m_Transform.localRotation;
            dst.m_Transform.localScale = src.m_Transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = dst.AddComponentInternal(c.GetType());
                map[c] = copy;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject childCopy = CloneHierarchy(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return dst;
        }

        // Copies what Unity serializes: values, strings, references (remapped into the copy), arrays and
        // lists of those, [Serializable] classes (deep). Delegates, dictionaries and other objects keep the
        // fresh instance's value. Fields of the engine's own base classes are not copied.
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field not marked [NonSerialized] is copied, private and
                    // readonly ones and property backing fields included. Unity copies only fields
                    // it serializes, public ones or those marked [SerializeField], so private
                    // state that a Unity clone would start fresh with is carried over here.
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    object value;
                    if (TryCopyValue(f.GetValue(src), f.FieldType, map, depth, out value)) f.SetValue(dst, value);
                }
        }

        static bool Copyable(Type t)
        {
            // Any value type counts as copyable and is copied whole, a struct without
            // [Serializable] included. Unity does not serialize such a struct, so its clone keeps
            // the field's default or initializer value.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or List whose element is itself an array or List, such as int[][] or
            // List<List<int>>, passes this check and is copied level by level. Unity does not
            // serialize such nested collections, so its clone keeps its own initial value there.
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            // [Serializable] classes of the game and the stand-ins (not the framework's own collections).
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
        }

        static bool TryCopyValue(object value, Type declared, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (!Copyable(declared)) return false;
            // A null field stays null in the copy. Unity serializes a null field of a
            // [Serializable] class as a new default instance, so its clone has an object there.
            if (value == null || declared.IsValueType || value is string) return true;
            Object uo = value as Object;
            if (uo != null)
            {
                object mapped;
                if (map.TryGetValue(uo, out mapped)) result = mapped;
                return true;
            }
            if (depth >= 7) return false;
            Array array = value as Array;
            if (array != null)
            {
                Type e = declared.GetElementType();
                Array copy = Array.CreateInstance(e, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopyValue(array.GetValue(i), e, map, depth + 1, out item)) copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            IList list = value as IList;
            if (list != null && declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = declared.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(declared);
                foreach (object element in list)
                {
                    object item;
                    copy.Add(TryCopyValue(element, e, map, depth + 1, out item) ? item : null);
                }
                result = copy;
                return true;
            }
            // The copy is built from the value's runtime type, so a derived instance held in a
            // field declared as its base class keeps its type and extra fields. Unity's serializer
            // treats an ordinary field of a [Serializable] class by its declared type and drops
            // the derived part.
            Type actual = value.GetType();
            if (!Copyable(actual)) return false;
            object deep = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(actual, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actual);
            CopyFields(value, deep, actual, map, depth + 1);
            result = deep;
            return true;
        }

        // ---------------------------------------------------------------- prefabs

        internal static GameObject PrefabTemplate(string path)
        {
            GameObject template;
            if (s_PrefabTemplates.TryGetValue(path, out template) && !template.m_Destroyed) return template;
            Func<GameObject> build;
            if (!s_PrefabBuilders.TryGetValue(path, out build)) return null;
            BeginDefer();
            try
            {
                template = build();
                if (template != null) template.m_IsAsset = true;
            }
            finally { EndDefer(); }
            s_PrefabTemplates[path] = template;
            return template;
        }

        // ---------------------------------------------------------------- scenes

        sealed class PendingLoad
        {
            public string name;
            public bool additive;
            public AsyncOperation op;
        }

        static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();
        internal static string s_LoadedLevelName = "";

        internal static void QueueLoad(string name, bool additive, AsyncOperation op)
        {
            if (name == null)
            {
                if (op != null) op.isDone = true;
                return;
            }
            s_Loads.Add(new PendingLoad { name = name, additive = additive, op = op });
        }

        // Loads queued before this point, in order; one held back by allowSceneActivation = false holds the rest.
        static void RunLoads()
        {
            int count = s_Loads.Count;
            for (int n = 0; n < count && s_Loads.Count > 0; n++)
            {
                PendingLoad load = s_Loads[0];
                if (load.op != null && !load.op.allowSceneActivation)
                {
                    load.op.progress = 0.9f;
                    return;
                }
                s_Loads.RemoveAt(0);
                LoadNow(load);
            }
        }

        static void LoadNow(PendingLoad load)
        {
            // A name never registered is still loaded: it is added to the scene list, a
            // non-additive load destroys the current scene, and nothing is built. Unity logs an
            // error for a scene missing from the build settings and leaves the current scene in
            // place.
            if (!s_SceneNames.Contains(load.name)) s_SceneNames.Add(load.name);
            int index = s_SceneNames.IndexOf(load.name);
            if (!load.additive)
            {
                foreach (GameObject go in LiveObjects())
                    if (!go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null) && !go.m_DontDestroy && !go.m_IsAsset)
                        DestroyNow(go);
                s_Destroys.RemoveAll(d => Object.IsNull(d.target));
                s_LoadedLevelName = load.name;
            }
            Action build;
            if (s_SceneBuilders.TryGetValue(load.name, out build))
            {
                BeginDefer();
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { EndDefer(); }
            }
            if (!load.additive) SendToAll("OnLevelWasLoaded", index, true);
            if (load.op != null)
            {
                load.op.progress = 1f;
                load.op.isDone = true;
            }
        }
    }
}
