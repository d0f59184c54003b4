// Stand-in for the Unity engine (UnityEngine): colliders, trigger messages by overlap, raycasts, Rigidbody flags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
        public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
        public Vector3 ClosestPoint(Vector3 p) { return Vector3.Min(Vector3.Max(p, min), max); }
    }

    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get { return o; } }
        public Vector3 direction { get { return d; } }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public enum CollisionDetectionMode { ContinuousDynamic = 2 }
    [Flags]
    public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>
        /// The body is empty, so the force is dropped and velocity is left unchanged, unlike Unity,
        /// where AddForce pushes a non-kinematic body.
        /// </summary>
        public void AddForce(Vector3 force) { }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody { get { return go == null ? null : go.GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds Local() { return new Bounds(Vector3.zero, Vector3.zero); }
        // world AABB, and the world sphere for a SphereCollider, from one pass up the transform hierarchy
        internal bool Shape(out Bounds b, out Vector3 c, out float r)
        {
            Vector3 p, s; Quaternion q;
            transform.World(out p, out q, out s);
            Bounds l = Local();
            c = p + q * Vector3.Scale(s, l.center);
            SphereCollider sc = this as SphereCollider;
            if (sc != null)
            {
                r = sc.radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                b = new Bounds(c, Vector3.one * r * 2f);
                return true;
            }
            r = 0;
            Vector3 e = Vector3.Scale(l.extents, s);
            // A rotated box is reduced to the axis-aligned box around it, and trigger overlap and
            // raycasts test that larger box, unlike Unity, which tests the oriented box.
            Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            b = new Bounds(c, ext * 2f);
            return false;
        }
        public Bounds bounds { get { Bounds b; Vector3 c; float r; Shape(out b, out c, out r); return b; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds Local() { return new Bounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds Local() { return new Bounds(center, Vector3.one * radius * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        /// <summary>
        /// The capsule takes part in overlap and raycasts only as this box, because Shape
        /// special-cases spheres alone, unlike Unity, which tests the rounded capsule.
        /// </summary>
        internal override Bounds Local()
        {
            float h = Math.Max(height, radius * 2f), d = radius * 2f;
            return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
        }
    }

    struct Pair : IEquatable<Pair>
    {
        public Collider Key, Value;
        public Pair(Collider k, Collider v) { Key = k; Value = v; }
        public bool Equals(Pair o) { return ReferenceEquals(Key, o.Key) && ReferenceEquals(Value, o.Value); }
        public override int GetHashCode() { return Key.GetHashCode() * 31 + Value.GetHashCode(); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        static HashSet<Pair> touching = new HashSet<Pair>();
        internal static void ResetAll() { touching.Clear(); }

        static bool Usable(Collider c) { return c.enabled && !c.destroyed && c.go != null && c.go.live && c.go.activeInHierarchy; }

        static List<Collider> All()
        {
            List<Collider> r = new List<Collider>();
            foreach (Collider c in EngineLoop.Live<Collider>()) if (c.enabled) r.Add(c);
            return r;
        }

        // trigger enter/stay/exit by overlap, once a frame
        internal static void Tick()
        {
            List<Collider> all = All();
            int n = all.Count;
            Bounds[] bs = new Bounds[n];
            Vector3[] sc = new Vector3[n];
            float[] sr = new float[n];
            bool[] sp = new bool[n];
            for (int i = 0; i < n; i++) sp[i] = all[i].Shape(out bs[i], out sc[i], out sr[i]);
            HashSet<Pair> now = new HashSet<Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = all[i], b = all[j];
                    // One trigger in the pair is enough here, even with no Rigidbody on either
                    // side, unlike Unity, which sends no trigger events unless one of the two
                    // colliders has a Rigidbody.
                    if ((!a.isTrigger && !b.isTrigger) || !bs[i].Intersects(bs[j])) continue;
                    if (sp[i] && sp[j] ? (sc[i] - sc[j]).sqrMagnitude > (sr[i] + sr[j]) * (sr[i] + sr[j])
                        : sp[i] ? (bs[j].ClosestPoint(sc[i]) - sc[i]).sqrMagnitude > sr[i] * sr[i]
                        : sp[j] && (bs[i].ClosestPoint(sc[j]) - sc[j]).sqrMagnitude > sr[j] * sr[j]) continue;
                    if (a.go == b.go || a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody) continue;
                    Pair p = new Pair(a, b), q = new Pair(b, a);
                    if (touching.Contains(q)) p = q;
                    now.Add(p);
                }
            HashSet<Pair> old = touching;
            touching = now;
            foreach (Pair p in new List<Pair>(old))
                if (!now.Contains(p) && Usable(p.Key) && Usable(p.Value)) Pair(p, "OnTriggerExit");
            foreach (Pair p in new List<Pair>(now))
                if (Usable(p.Key) && Usable(p.Value)) Pair(p, old.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static void Pair(Pair p, string message) { Notify(p.Key, p.Value, message); Notify(p.Value, p.Key, message); }

        static void Notify(Collider self, Collider other, string message)
        {
            if (!Usable(self) || !Usable(other)) return;
            List<GameObject> targets = new List<GameObject> { self.go };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.go != self.go) targets.Add(rb.go);
            foreach (GameObject g in targets)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    // Only active and enabled behaviours receive the message, unlike Unity, which
                    // also sends trigger messages to disabled MonoBehaviours.
                    if (m != null && m.isActiveAndEnabled && m.awoken && EngineLoop.Find(m.GetType(), message) != null)
                        EngineLoop.Invoke(m, message, other, false);
                }
        }

        // ray (optionally thickened by radius) against one collider; distance along the ray
        internal static bool Hit(Collider c, Vector3 o, Vector3 d, float radius, out float dist)
        {
            dist = 0;
            Vector3 cs; float rs;
            Bounds bb;
            if (c.Shape(out bb, out cs, out rs))
            {
                float r = rs + radius;
                Vector3 m = o - cs;
                float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
                if (cc <= 0 || b > 0) return false;
                float disc = b * b - cc;
                if (disc < 0) return false;
                dist = Math.Max(0f, -b - (float)Math.Sqrt(disc));
                return true;
            }
            bb.extents += Vector3.one * radius;
            if (bb.Contains(o)) return false;
            float tmin = 0f, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = bb.min[i], hi = bb.max[i];
                if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            float best = float.MaxValue;
            foreach (Collider c in All())
            {
                if ((layerMask & (1 << c.go.layer)) == 0) continue;
                float dist;
                if (Hit(c, origin, d, radius, out dist) && dist <= maxDistance && dist < best) { best = dist; hit = new RaycastHit { collider = c, distance = dist }; }
            }
            return hit.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(origin, 0, direction, out hit, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(ray.origin, 0, ray.direction, out hit, maxDistance, layerMask); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(ray.origin, radius, ray.direction, out hit, maxDistance, layerMask); }
    }
}
