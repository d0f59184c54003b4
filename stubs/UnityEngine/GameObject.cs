// Stand-in for the Unity engine (UnityEngine): GameObject and the Transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        // live: in the scene with its lifecycle running (not an asset, not waiting for its scene build to end)
        internal bool activeSelfFlag = true, isAsset, keepOnLoad, live;
        Transform tr;
        /// <summary>
        /// Any string can be assigned here, and FindGameObjectWithTag and FindGameObjectsWithTag
        /// then search for it, giving null or an empty array when nothing matches. Unity rejects
        /// tags not defined in the project and throws, both when one is assigned and in those
        /// searches.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            tr.awoken = true;
            components.Add(tr);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentT) if (!t.go.activeSelfFlag) return false;
                return !destroyed;
            }
        }
        public bool active { get { return activeInHierarchy; } }
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineLoop.Dirty();
            if (live) EngineLoop.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            EngineLoop.OnAdded(c);
            return c;
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            foreach (Component c in components) if (c is T && !c.destroyed) r.Add((T)(object)c);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>()
        {
            List<T> r = new List<T>();
            Collect(tr, r);
            return r.ToArray();
        }
        static void Collect<T>(Transform t, List<T> r)
        {
            if (!t.go.activeInHierarchy) return;
            foreach (Component c in t.go.components) if (c is T && !c.destroyed) r.Add((T)(object)c);
            foreach (Transform ch in t.children) Collect(ch, r);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string method)
        {
            bool any = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && EngineLoop.Find(c.GetType(), method) != null) { any = true; EngineLoop.Invoke(c, method, null, false); }
            if (!any)
                Debug.LogWarning("SendMessage " + method + " has no receiver on " + name);
        }

        // active scene objects only; "a/b" matches a path of names
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.tr;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentT; ok = t != null && t.go.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.parentT == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop.objects) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in EngineLoop.objects) if (go.tag == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lpos, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value.Normalized(); } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }

        // world pose in one pass up the parents
        internal void World(out Vector3 p, out Quaternion r, out Vector3 s)
        {
            p = lpos; r = lrot; s = lscale;
            for (Transform t = parentT; t != null; t = t.parentT)
            {
                p = t.lpos + t.lrot * Vector3.Scale(t.lscale, p);
                r = t.lrot * r;
                s = Vector3.Scale(t.lscale, s);
            }
        }
        /// <summary>
        /// This property is private in this stub, while Unity exposes lossyScale as a public
        /// read-only property.
        /// </summary>
        Vector3 lossyScale { get { Vector3 p, s; Quaternion r; World(out p, out r, out s); return s; } }
        public Vector3 position
        {
            get { Vector3 p, s; Quaternion r; World(out p, out r, out s); return p; }
            set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { Quaternion r = lrot; for (Transform t = parentT; t != null; t = t.parentT) r = t.lrot * r; return r; }
            set { lrot = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).Normalized(); }
        }
        /// <summary>
        /// This property is read-only here, while Unity's Transform.eulerAngles also has a setter
        /// that sets the world rotation.
        /// </summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp, ws; Quaternion wr;
            World(out wp, out wr, out ws);
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineLoop.Dirty();
            if (go.live) EngineLoop.SyncTree(go);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children) if (c.go.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        /// <summary>
        /// This method is private in this stub, while Unity's Transform.InverseTransformPoint is
        /// public.
        /// </summary>
        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 wp, s; Quaternion r; World(out wp, out r, out s);
            Vector3 v = Quaternion.Inverse(r) * (p - wp);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
        public void Rotate(Vector3 axis, float angle) { localRotation = lrot * Quaternion.AngleAxis(angle, axis); }
    }
}
