// Stand-in for the Unity engine's physics: LayerMask, Collider/BoxCollider/SphereCollider bounds, Physics.Raycast and trigger messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        public static int NameToLayer(string layerName)
        {
            lock (names)
            {
                int free = -1;
                for (int i = 0; i < 32; i++)
                {
                    if (names[i] == layerName) return i;
                    if (free < 0 && i >= 8 && names[i] == null) free = i;
                }
                if (free >= 0 && !string.IsNullOrEmpty(layerName)) names[free] = layerName;
                return free;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames ?? new string[0])
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }

        internal abstract bool RaycastLocal(Ray ray, out float distance);

        internal static Vector3 WorldScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(c);
                    lo = Vector3.Min(lo, w); hi = Vector3.Max(hi, w);
                }
                Bounds b = new Bounds();
                b.SetMinMax(lo, hi);
                return b;
            }
        }

        internal override bool RaycastLocal(Ray ray, out float distance)
        {
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max, o = ray.origin, d = ray.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) tmin = t1;
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            distance = tmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float WorldRadius { get { Vector3 s = WorldScale(transform); return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }

        internal override bool RaycastLocal(Ray ray, out float distance)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius, bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r;
            float disc = bq * bq - cq;
            distance = 0f;
            if (cq < 0f || disc < 0f) return false;
            distance = -bq - (float)Math.Sqrt(disc);
            return distance >= 0f;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.RaycastLocal(ray, out float d) || d > maxDistance || (found && d >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
                found = true;
            }
            return found;
        }

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public bool Equals(Pair o) => (a == (object)o.a && b == (object)o.b) || (a == (object)o.b && b == (object)o.a);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        static HashSet<Pair> touching = new HashSet<Pair>();

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static void Send(Collider to, string message, Collider other)
        {
            if (Alive(to) && Alive(other)) to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        public static void ProcessTriggers()
        {
            List<Collider> all = ActiveColliders();
            var bounds = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) bounds[i] = all[i].bounds;
            var now = new HashSet<Pair>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && bounds[i].Intersects(bounds[j]))
                        now.Add(new Pair { a = all[i], b = all[j] });
            HashSet<Pair> before = touching;
            touching = now;
            foreach (Pair p in before)
                if (!now.Contains(p)) { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); }
            foreach (Pair p in now)
            {
                string m = before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(p.a, m, p.b); Send(p.b, m, p.a);
            }
        }
    }
}
