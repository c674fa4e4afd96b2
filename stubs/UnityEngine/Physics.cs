// Stand-in for Unity's physics, not a physics engine: axis-aligned box and sphere colliders, ray,
// line and sphere casts against them, and rigidbodies that the physics step moves by their forces,
// pushes out of solid colliders and reports collisions and trigger overlaps for.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal bool Live { get { return enabled && !m_destroyed && gameObject.activeInHierarchy; } }

        /// <summary>
        /// The world bounds; a box is axis-aligned and scaled by its transform.
        /// </summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Rotation has no effect on this box, unlike Unity, whose box collider turns with its
        /// transform.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(s, center);
            Vector3 e = Vector3.Scale(s, size) * 0.5f;
            e = new Vector3(System.Math.Abs(e.x), System.Math.Abs(e.y), System.Math.Abs(e.z));
            min = c - e;
            max = c + e;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.position + Vector3.Scale(transform.lossyScale, center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 r = Vector3.one * WorldRadius;
            min = WorldCenter - r;
            max = WorldCenter + r;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>
    /// Carries only the other collider; Unity's Collision also gives the contact points, relative
    /// velocity, impulse, rigidbody and gameObject, none of which exist here.
    /// </summary>
    public sealed class Collision
    {
        public Collider collider { get; }

        internal Collision(Collider collider)
        {
            this.collider = collider;
        }
    }

    public sealed class Rigidbody : Component
    {
        internal Vector3 m_force;
        internal HashSet<Collider> m_touching = new HashSet<Collider>();
        internal HashSet<(Collider own, Collider other)> m_triggers = new HashSet<(Collider, Collider)>();

        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { m_force += force; }

        /// <summary>
        /// A force away from the centre, falling off to none at the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            // With a radius of zero no force is ever applied here, because no distance is below
            // zero; Unity applies the full force at any distance when the radius is zero.
            Vector3 d = position - explosionPosition;
            if (d.magnitude < explosionRadius)
            {
                AddForce(d.normalized * explosionForce * (1 - d.magnitude / explosionRadius));
            }
        }
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> s_ignored = new HashSet<(int, int)>();
        /// <summary>
        /// Unity's default gravity, which every non-kinematic rigidbody uses.
        /// </summary>
        static readonly Vector3 s_gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// The layer collision matrix of the project's physics settings.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            // Has no ignore flag, so a pair can only be added to the ignored set and never cleared
            // except by Reset; Unity's IgnoreLayerCollision takes an optional bool that turns
            // collisions back on.
            s_ignored.Add((layer1, layer2));
            s_ignored.Add((layer2, layer1));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, 0, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Linecast(start, end, out RaycastHit _, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
        }

        /// <summary>
        /// Every collider the swept sphere meets, nearest first; one it starts inside gives point
        /// zero and distance zero.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask).ToArray();
        }

        static List<RaycastHit> Cast(Vector3 o, Vector3 d, float radius, float maxDistance, int layerMask)
        {
            d = d.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Engine.Components<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (Intersect(c, o, d, radius, out float t, out Vector3 n, out Vector3 p))
                {
                    if (t < 0)
                    {
                        // Starting inside: a ray misses it, a sphere cast reports it at zero.
                        if (radius > 0)
                        {
                            hits.Add(new RaycastHit { point = Vector3.zero, normal = -d, distance = 0, collider = c });
                        }
                    }
                    else if (t <= maxDistance)
                    {
                        hits.Add(new RaycastHit { point = p, normal = n, distance = t, collider = c });
                    }
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>
        /// Sweeps a sphere of the radius (a ray at 0) from o along d; t below 0 means it starts
        /// inside.
        /// </summary>
        internal static bool Intersect(Collider c, Vector3 o, Vector3 d, float radius, out float t, out Vector3 normal, out Vector3 point)
        {
            normal = point = Vector3.zero;
            t = 0;
            if (c is SphereCollider s)
            {
                Vector3 sc = s.WorldCenter;
                float r = s.WorldRadius + radius;
                Vector3 m = o - sc;
                float b = Vector3.Dot(m, d);
                float cc = Vector3.Dot(m, m) - r * r;
                if (cc <= 0)
                {
                    t = -1;
                    return true;
                }
                float disc = b * b - cc;
                if (b > 0 || disc < 0)
                {
                    return false;
                }
                t = -b - Mathf.Sqrt(disc);
                normal = (o + d * t - sc).normalized;
                point = sc + normal * s.WorldRadius;
                return true;
            }
            c.Bounds(out Vector3 min, out Vector3 max);
            Vector3 e = Vector3.one * radius;
            Vector3 lo = min - e;
            Vector3 hi = max + e;
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), l = Get(lo, i), h = Get(hi, i);
                if (System.Math.Abs(di) < 1e-8f)
                {
                    if (oi < l || oi > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (l - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                }
                tmax = System.Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (tmax < 0)
            {
                return false;
            }
            if (tmin < 0)
            {
                t = -1;
                return true;
            }
            t = tmin;
            float sign = Get(d, axis) > 0 ? -1 : 1;
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            point = Clamp(o + d * t, min, max);
            return true;
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        /// <summary>
        /// How far a must move to leave b, or zero when they do not overlap.
        /// </summary>
        static Vector3 Penetration(Collider a, Collider b)
        {
            b.Bounds(out Vector3 bmin, out Vector3 bmax);
            if (a is SphereCollider s && b is BoxCollider)
            {
                Vector3 c = s.WorldCenter;
                float r = s.WorldRadius;
                Vector3 q = Clamp(c, bmin, bmax);
                Vector3 d = c - q;
                if (d.magnitude > 1e-6f)
                {
                    return d.magnitude < r ? d.normalized * (r - d.magnitude) : Vector3.zero;
                }
                return BoxExit(c - Vector3.one * r, c + Vector3.one * r, bmin, bmax);
            }
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                Vector3 d = sa.WorldCenter - sb.WorldCenter;
                float overlap = sa.WorldRadius + sb.WorldRadius - d.magnitude;
                return overlap > 0 ? (d.magnitude > 1e-6f ? d.normalized : Vector3.up) * overlap : Vector3.zero;
            }
            a.Bounds(out Vector3 amin, out Vector3 amax);
            return BoxExit(amin, amax, bmin, bmax);
        }

        static Vector3 BoxExit(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            Vector3 best = Vector3.zero;
            float bestLen = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float up = Get(bmax, i) - Get(amin, i);
                float down = Get(amax, i) - Get(bmin, i);
                if (up <= 0 || down <= 0)
                {
                    return Vector3.zero;
                }
                float len = System.Math.Min(up, down);
                if (len < bestLen)
                {
                    bestLen = len;
                    float v = up < down ? up : -down;
                    best = i == 0 ? new Vector3(v, 0, 0) : i == 1 ? new Vector3(0, v, 0) : new Vector3(0, 0, v);
                }
            }
            return best;
        }

        static bool Overlap(Collider a, Collider b)
        {
            return Penetration(a, b) != Vector3.zero;
        }

        static bool Pair(Collider own, Collider other)
        {
            return other.Live && other.gameObject != own.gameObject && !s_ignored.Contains((own.gameObject.layer, other.gameObject.layer));
        }

        /// <summary>
        /// One physics step: forces and gravity, drag and motion, push-out from solid colliders with the
        /// velocity into them cut, then collision and trigger messages.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Engine.Components<Collider>();
            foreach (Rigidbody rb in Engine.Components<Rigidbody>())
            {
                // Only colliders on the rigidbody's own GameObject move with it and take part in
                // its collisions and triggers, unlike Unity, where colliders on child objects also
                // belong to the parent rigidbody.
                Collider[] own = rb.gameObject.m_components.OfType<Collider>().Where(c => c.Live).ToArray();
                if (!rb.isKinematic)
                {
                    // Gravity always applies to a non-kinematic body here: there is no useGravity
                    // switch and no settable Physics.gravity as in Unity.
                    rb.velocity += (rb.m_force / rb.mass + s_gravity) * dt;
                    rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                    rb.position += rb.velocity * dt;
                    HashSet<Collider> touching = new HashSet<Collider>();
                    foreach (Collider a in own)
                    {
                        if (a.isTrigger)
                        {
                            continue;
                        }
                        foreach (Collider b in colliders)
                        {
                            if (b.isTrigger || !Pair(a, b) || b.transform.root == rb.transform.root)
                            {
                                continue;
                            }
                            // A thin skin keeps a resting body touching what it lies on.
                            rb.position += Vector3.down * 0.001f;
                            Vector3 pen = Penetration(a, b);
                            rb.position += Vector3.up * 0.001f;
                            if (pen == Vector3.zero)
                            {
                                continue;
                            }
                            touching.Add(b);
                            pen = Penetration(a, b);
                            rb.position += pen;
                            Vector3 n = pen.normalized;
                            float into = Vector3.Dot(rb.velocity, n);
                            if (into < 0)
                            {
                                rb.velocity -= n * into;
                            }
                        }
                    }
                    // Only OnCollisionEnter is ever sent here; Unity also sends OnCollisionStay
                    // while the bodies keep touching and OnCollisionExit when they part, and a
                    // contact dropped from m_touching raises nothing.
                    foreach (Collider b in touching)
                    {
                        if (!rb.m_touching.Contains(b))
                        {
                            Send(rb.gameObject, "OnCollisionEnter", new Collision(b));
                            Send(b.gameObject, "OnCollisionEnter", new Collision(own[0]));
                        }
                    }
                    rb.m_touching = touching;
                }
                rb.m_force = Vector3.zero;

                HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
                foreach (Collider a in own)
                {
                    foreach (Collider b in colliders)
                    {
                        if (b.isTrigger && Pair(a, b) && Overlap(a, b))
                        {
                            now.Add((a, b));
                        }
                    }
                }
                foreach ((Collider a, Collider b) in now)
                {
                    string message = rb.m_triggers.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(a.gameObject, message, b);
                    Send(b.gameObject, message, a);
                }
                foreach ((Collider a, Collider b) in rb.m_triggers)
                {
                    if (!now.Contains((a, b)) && a.Live && b.Live)
                    {
                        Send(a.gameObject, "OnTriggerExit", b);
                        Send(b.gameObject, "OnTriggerExit", a);
                    }
                }
                rb.m_triggers = now;
            }
        }

        static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_onEnabled && !mb.m_destroyed)
                {
                    mb.Send(message, arg);
                }
            }
        }

        internal static void Reset()
        {
            s_ignored.Clear();
        }
    }
}
