// Stand-in for the Unity engine's physics: raycasts against box and sphere colliders placed by their transforms, and
// trigger enter/exit when two colliders start or stop overlapping. No rigid-body simulation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        /// <summary>
        /// Fixed at true with no setter in this stub, while Unity's Collider.enabled can be set to
        /// switch the collider off.
        /// </summary>
        public bool enabled { get; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; }
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
        /// <summary>The collider's world box (a sphere is taken as its box for overlaps).</summary>
        internal abstract Bounds WorldBounds();
        internal abstract float? Hit(Ray ray);

        /// <summary>
        /// A ray that starts inside a box gets a hit at distance 0 here, and one inside a sphere
        /// gets a hit at the sphere's far side; Unity's raycasts report no hit for a collider that
        /// contains the ray's origin.
        /// </summary>
        internal static float? HitBox(Ray r, Bounds b)
        {
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return null; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return null;
            }
            return tmin;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds()
        {
            Vector3 s = Vector3.Scale(transform.lossyScale, size);
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
        internal override float? Hit(Ray ray) => HitBox(ray, WorldBounds());
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// Fixed at 0.5 with no setter here; Unity lets the radius be set.
        /// </summary>
        public float radius { get; } = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(center), Vector3.one * 2 * WorldRadius);
        internal override float? Hit(Ray ray)
        {
            Vector3 oc = ray.origin - transform.TransformPoint(center); float rad = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - rad * rad, disc = b * b - c;
            if (disc < 0) return null;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) t = -b + (float)Math.Sqrt(disc);
            return t < 0 ? (float?)null : t;
        }
    }

    public class Collision2D { }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.Live);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            RaycastHit[] all = RaycastAll(origin, direction, maxDistance);
            hit = all.OrderBy(h => h.distance).FirstOrDefault();
            return all.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                float? t = c.Hit(ray);
                if (t.HasValue && t.Value <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t.Value, point = origin + ray.direction * t.Value });
            }
            return hits.ToArray();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++) if (a.max[i] < b.min[i] || b.max[i] < a.min[i]) return false;
            return true;
        }

        /// <summary>Sends OnTriggerEnter/OnTriggerExit to both sides when a pair with a trigger starts or stops overlapping.</summary>
        internal static void DetectTriggers()
        {
            Collider[] all = Colliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // No Rigidbody is needed here for a trigger pair to fire, while Unity sends
                    // trigger messages only when one of the two has a Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a.WorldBounds(), b.WorldBounds()))
                        now.Add(Key(a, b));
                }
            foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Notify(p, "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) Notify(p, "OnTriggerExit");
            touching = now;
        }
        static (Collider, Collider) Key(Collider a, Collider b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
        static void Notify((Collider a, Collider b) p, string message)
        {
            if (p.a.Live) p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
            if (p.b.Live) p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
        }
        internal static void Reset() => touching.Clear();
    }
}
