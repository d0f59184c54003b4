// Stand-in for the Unity engine (UnityEngine): the frame loop, lifecycle messages, scenes, Instantiate and Destroy.
// EngineLoop is not Unity API: the host drives frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int deferDepth, quietDepth, assetDepth;
        static List<GameObject> pending = new List<GameObject>();
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        internal static List<AsyncOperation> operations = new List<AsyncOperation>();
        static Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static bool QuitRequested;
        public static IEnumerable<GameObject> SceneObjects { get { return objects.ToArray(); } }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>
        /// Runs the whole scene change inside this call: old root objects without keepOnLoad are
        /// destroyed at once, and the new scene is built, awoken and enabled before the call
        /// returns, while Unity's LoadScene finishes on the next frame. An unregistered index still
        /// clears the old scene and sets loadedLevel.
        /// </summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentT == null && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevel = index;
            Action build;
            if (!scenes.TryGetValue(index, out build)) { Debug.LogError("Scene " + index + " is not registered"); return; }
            List<GameObject> outer = pending;
            pending = new List<GameObject>();
            deferDepth++;
            List<GameObject> built = pending;
            try { build(); }
            finally { deferDepth--; pending = outer; }
            if (deferDepth > 0) outer.AddRange(built); else Activate(built);
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // deltaTime is dt scaled by timeScale with no cap, while Unity clamps it to
            // Time.maximumDeltaTime.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;

            foreach (MonoBehaviour m in Live<MonoBehaviour>())
                if (!m.started && m.isActiveAndEnabled) { m.started = true; Send(m, "Start"); }
            // FixedUpdate, fixed-update coroutines and physics run exactly once per Step, and not
            // at all while timeScale is 0; Unity instead runs them zero or more times per frame at
            // its fixed timestep.
            if (Time.timeScale > 0)
            {
                SendAll("FixedUpdate");
                Resume(Coroutine.Wait.Fixed);
                Physics.Tick();
            }
            SendAll("Update");
            Resume(Coroutine.Wait.Frame);
            foreach (Animator a in Live<Animator>()) if (a.isActiveAndEnabled) a.Tick(Time.deltaTime);
            foreach (NavMeshAgent n in Live<NavMeshAgent>()) if (n.isActiveAndEnabled) n.Tick(Time.deltaTime);
            SendAll("LateUpdate");
            List<Event> events = Input.TakeEvents();
            // OnGUI gets each queued input event and then one Repaint; Unity also sends Layout
            // events, which never come here.
            events.Add(new Event { type = EventType.Repaint, shift = Input.Shift });
            foreach (Event e in events)
            {
                Event.current = e;
                try { SendAll("OnGUI"); } finally { Event.current = null; }
            }
            Resume(Coroutine.Wait.EndOfFrame);
            foreach (AsyncOperation op in operations.ToArray()) op.Tick();
            operations.RemoveAll(o => o.isDone);
            List<KeyValuePair<Object, float>> due = toDestroy.FindAll(d => d.Value <= Time.time);
            toDestroy.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Step(dt);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); pending = new List<GameObject>(); scenes.Clear(); toDestroy.Clear(); operations.Clear();
            deferDepth = quietDepth = assetDepth = 0;
            Dirty();
            Resources.Clear();
            Input.ResetAll();
            Physics.ResetAll();
            Time.ResetAll();
            Random.InitState(1);
            QuitRequested = false;
            Application.loadedLevel = 0;
            PlayerPrefs.Load();
        }

        // ---- registry and lifecycle ----
        internal static void Register(GameObject go)
        {
            if (assetDepth > 0) { go.isAsset = true; return; }
            Dirty();
            objects.Add(go);
            // During a scene build or a clone, the new object is queued and not live, so
            // components added to it are awoken only when the build activates it, not inside
            // AddComponent as in Unity.
            if (deferDepth > 0 || quietDepth > 0) pending.Add(go); else go.live = true;
        }

        // components of live active objects, rebuilt only after the scene changed (objects, components, activity, parents)
        internal static int version;
        static int cachedVersion = -1;
        static List<Component> active = new List<Component>();
        internal static void Dirty() { version++; }
        static void Walk(Transform t)
        {
            if (!t.go.activeSelfFlag || !t.go.live) return;
            active.AddRange(t.go.components);
            foreach (Transform c in t.children) Walk(c);
        }
        internal static List<T> Live<T>() where T : Component
        {
            if (cachedVersion != version)
            {
                active.Clear();
                foreach (GameObject go in objects) if (go.transform.parentT == null) Walk(go.transform);
                cachedVersion = version;
            }
            List<T> r = new List<T>();
            foreach (Component c in active) if (c is T && !c.destroyed) r.Add((T)c);
            return r;
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour m in Live<MonoBehaviour>())
                if (m.started && m.isActiveAndEnabled && Find(m.GetType(), message) != null) Send(m, message);
        }

        static void Activate(List<GameObject> list)
        {
            Dirty();
            foreach (GameObject go in list) if (!go.destroyed) go.live = true;
            foreach (GameObject go in list)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (!c.awoken && !c.destroyed) { c.awoken = true; Send(c, "Awake"); }
            foreach (GameObject go in list)
                foreach (Component c in go.components.ToArray()) if (c is Behaviour) SyncEnabled((Behaviour)c);
        }

        internal static void OnAdded(Component c)
        {
            Dirty();
            if (!c.go.live || !c.go.activeInHierarchy) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour) SyncEnabled((Behaviour)c);
        }

        internal static void SyncEnabled(Behaviour b)
        {
            if (b.go == null || !b.go.live) return;
            bool on = b.awoken && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy;
            if (on == b.enableSent) return;
            b.enableSent = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        static void Subtree(Transform t, List<GameObject> r) { r.Add(t.go); foreach (Transform c in t.children.ToArray()) Subtree(c, r); }

        internal static void SyncTree(GameObject root)
        {
            Dirty();
            List<GameObject> list = new List<GameObject>();
            Subtree(root.transform, list);
            foreach (GameObject go in list)
                if (go.live && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (!c.awoken && !c.destroyed) { c.awoken = true; Send(c, "Awake"); }
            foreach (GameObject go in list)
                foreach (Component c in go.components.ToArray()) if (c is Behaviour) SyncEnabled((Behaviour)c);
            foreach (Coroutine co in coroutines) if (co.owner.go != null && !co.owner.go.activeInHierarchy) co.done = true;
        }

        // ---- messages by reflection ----
        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethod && (m == null || mi.GetParameters().Length < m.GetParameters().Length)) m = mi;
            byName[name] = m;
            return m;
        }

        internal static void Send(Component c, string message) { Invoke(c, message, null, false); }

        internal static object Invoke(object target, string name, object arg, bool wantResult)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i == 0 && (arg != null || !ps[0].ParameterType.IsValueType)) args[0] = arg;
                else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                else args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            }
            object r;
            try { r = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { Debug.LogException(e); return null; }
            if (!wantResult && r is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
            return r;
        }

        // ---- coroutines ----
        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                object y = top.Current;
                c.frame = Time.frameCount + 1;
                if (y is WaitForSeconds) { c.wait = Coroutine.Wait.Time; c.until = Time.time + ((WaitForSeconds)y).seconds; }
                else if (y is WaitForEndOfFrame) { c.wait = Coroutine.Wait.EndOfFrame; c.frame = Time.frameCount; }
                else if (y is WaitForFixedUpdate) c.wait = Coroutine.Wait.Fixed;
                else if (y is Coroutine) { c.wait = Coroutine.Wait.Routine; c.waitRoutine = (Coroutine)y; }
                else if (y is AsyncOperation) { c.wait = Coroutine.Wait.Operation; c.waitOp = (AsyncOperation)y; }
                else if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                else c.wait = Coroutine.Wait.Frame;
                return;
            }
        }

        static void Resume(Coroutine.Wait phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready(phase)) Advance(c);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            GameObject g = o is Component ? ((Component)o).go : o as GameObject;
            if (g != null && g.isAsset) Debug.LogWarning("Destroying assets is not permitted: " + g.name);
            else toDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            Dirty();
            GameObject go = o as GameObject;
            Component comp = o as Component;
            // Destroying a Transform destroys its whole GameObject here, while Unity refuses to
            // destroy a Transform and logs an error.
            if (comp is Transform) go = comp.go;
            if (go != null)
            {
                List<GameObject> list = new List<GameObject>();
                Subtree(go.transform, list);
                foreach (GameObject g in list)
                    foreach (Component c in g.components.ToArray()) KillComponent(c, false);
                foreach (GameObject g in list) { foreach (Component c in g.components) c.destroyed = true; g.destroyed = true; }
                objects.RemoveAll(g => g.destroyed);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            }
            else if (comp != null) { KillComponent(comp, true); comp.go.components.Remove(comp); }
            else o.destroyed = true;
        }

        static void KillComponent(Component c, bool mark)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
            if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
            foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
            if (mark) c.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                // Objects that are neither GameObjects nor components get a member-by-member copy
                // that shares lists and other references with the original, while Unity copies
                // them through serialization.
                Object copy = (Object)ShallowCopy(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<GameObject> outer = pending;
            List<GameObject> made = pending = new List<GameObject>();
            quietDepth++;
            GameObject root;
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            try
            {
                root = CopyObject(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs)
                {
                    CopyFields(p.Key, p.Value, map);
                    if (p.Key is Behaviour) ((Behaviour)p.Value).enabledFlag = ((Behaviour)p.Key).enabledFlag;
                    p.Value.AfterClone(p.Key, map);
                }
                if (parent != null) root.transform.SetParent(parent, false);
                if (setPose) { root.transform.position = pos; root.transform.rotation = rot; }
            }
            finally { quietDepth--; pending = outer; Dirty(); }
            if (assetDepth == 0)
            {
                // Clones made during a scene build or another clone wait in the outer list, so
                // their Awake and OnEnable come when that build activates them, not inside
                // Instantiate as in Unity.
                if (deferDepth > 0 || quietDepth > 0) outer.AddRange(made); else Activate(made);
            }
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.name);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform ch in src.transform.children)
            {
                GameObject cg = CopyObject(ch.go, map, pairs);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static bool EngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>
        /// Copies every instance field of the user types, including private, non-serialized,
        /// dictionary and delegate fields, while Unity's Instantiate carries over only serialized
        /// fields.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); !EngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Framework(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard";
        }

        internal static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            Type t = v.GetType();
            if (v is Delegate)
            {
                // a delegate on a copied object is bound to its copy
                Delegate r = null;
                foreach (Delegate d in ((Delegate)v).GetInvocationList())
                    r = Delegate.Combine(r, d.Target != null && map.TryGetValue(d.Target, out m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                return r;
            }
            if (v is Object || t.IsValueType || v is string || v is Type) return v;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            Type g = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
            if (g == typeof(List<>) || g == typeof(Dictionary<,>) || g == typeof(HashSet<>))
            {
                object n = Activator.CreateInstance(t);
                map[v] = n;
                if (v is IDictionary) foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n)[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                else if (v is IList) foreach (object e in (IList)v) ((IList)n).Add(CopyValue(e, map));
                else { MethodInfo add = t.GetMethod("Add"); foreach (object e in (IEnumerable)v) add.Invoke(n, new[] { CopyValue(e, map) }); }
                return n;
            }
            if (Framework(t)) return v;
            object copy = ShallowCopy(v);
            map[v] = copy;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
            return copy;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object ShallowCopy(object o) { return memberwise.Invoke(o, null); }

        // an asset-mode scope for prefab builders (see Resources.RegisterPrefab)
        internal static T AsAsset<T>(Func<T> build)
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }
    }
}
