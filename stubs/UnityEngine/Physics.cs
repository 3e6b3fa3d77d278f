// Stand-in for the Unity engine: colliders, trigger messages and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Sized by its own object's localScale and centred at the object's world position + center.
    /// Rotation is ignored: a box is axis-aligned.</summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        // World shape, refreshed each frame for the live colliders.
        internal Vector3 worldCenter, min, max;
        internal float worldRadius;
        internal int liveFrame = -1;

        internal abstract void UpdateShape();

        internal bool live => enabled && !destroyed && gameObject.live;

        /// <summary>Distance along a unit ray to the entry point; origins inside do not hit, as in Unity.</summary>
        internal abstract bool Intersect(Vector3 origin, Vector3 dir, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override void UpdateShape()
        {
            // Only the object's own localScale sizes the box. In Unity, the scales of parent
            // objects also scale a collider.
            Vector3 s = transform.localScale;
            Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            worldCenter = transform.position + center;
            min = worldCenter - half;
            max = worldCenter + half;
        }

        internal override bool Intersect(Vector3 o, Vector3 d, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override void UpdateShape()
        {
            Vector3 s = transform.localScale;
            worldRadius = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            worldCenter = transform.position + center;
            Vector3 r = new Vector3(worldRadius, worldRadius, worldRadius);
            min = worldCenter - r;
            max = worldCenter + r;
        }

        internal override bool Intersect(Vector3 o, Vector3 d, out float distance)
        {
            Vector3 oc = o - worldCenter;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - worldRadius * worldRadius;
            float disc = b * b - c;
            distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            return c > 0f && disc >= 0f && distance >= 0f;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        // Trigger bookkeeping, reused every frame.
        static readonly List<Collider> solids = new List<Collider>(), triggers = new List<Collider>();
        static readonly Comparison<Collider> byMinX = (a, b) => a.min.x.CompareTo(b.min.x);
        static readonly Dictionary<long, (Collider, Collider)> touching = new Dictionary<long, (Collider, Collider)>();
        static readonly HashSet<long> overlapping = new HashSet<long>();
        static readonly List<long> ended = new List<long>();
        static readonly List<(long, Collider, Collider)> entered = new List<(long, Collider, Collider)>();

        public static bool Raycast(Ray ray) => Raycast(ray.origin, ray.direction, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _);

        /// <summary>The nearest non-trigger collider of an active scene object along the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in EngineHost.colliders)
            {
                // Trigger colliders are always skipped here. In Unity, the default
                // Physics.queriesHitTriggers setting lets a raycast hit triggers too.
                if (c.isTrigger || !c.live)
                {
                    continue;
                }
                c.UpdateShape();
                if (c.Intersect(origin, dir, out float d) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, point = origin + dir * d, distance = d };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Sends OnTriggerEnter/OnTriggerExit for pairs (one a trigger) that started or stopped overlapping.</summary>
        internal static void UpdateTriggers()
        {
            solids.Clear();
            triggers.Clear();
            float solidWidth = 0f;
            foreach (Collider c in EngineHost.colliders)
            {
                if (c.live)
                {
                    c.UpdateShape();
                    c.liveFrame = Time.frameCount;
                    if (c.isTrigger)
                    {
                        triggers.Add(c);
                    }
                    else
                    {
                        solids.Add(c);
                        solidWidth = Math.Max(solidWidth, c.max.x - c.min.x);
                    }
                }
            }
            if (triggers.Count == 0 && touching.Count == 0)
            {
                return;
            }
            solids.Sort(byMinX);
            overlapping.Clear();
            entered.Clear();
            // Two solid colliders never produce a message or a push here. Solids count only when
            // they overlap a trigger, while Unity also reports contacts between solid colliders
            // and resolves them.
            for (int i = 0; i < triggers.Count; i++)
            {
                Collider t = triggers[i];
                for (int j = i + 1; j < triggers.Count; j++)
                {
                    Pair(t, triggers[j]);
                }
                // Solids sorted by min.x: only those whose x range can reach the trigger's.
                int lo = 0, hi = solids.Count;
                while (lo < hi)
                {
                    int mid = (lo + hi) / 2;
                    if (solids[mid].min.x < t.min.x - solidWidth)
                    {
                        lo = mid + 1;
                    }
                    else
                    {
                        hi = mid;
                    }
                }
                for (int j = lo; j < solids.Count && solids[j].min.x < t.max.x; j++)
                {
                    Pair(t, solids[j]);
                }
            }
            // Pairs that ended because an object was destroyed or deactivated send nothing, as in Unity.
            ended.Clear();
            foreach (KeyValuePair<long, (Collider, Collider)> pair in touching)
            {
                if (!overlapping.Contains(pair.Key))
                {
                    ended.Add(pair.Key);
                }
            }
            foreach (long key in ended)
            {
                (Collider p, Collider q) = touching[key];
                touching.Remove(key);
                if (p.liveFrame == Time.frameCount && q.liveFrame == Time.frameCount)
                {
                    Send(p, q, false);
                }
            }
            foreach ((long key, Collider p, Collider q) in entered)
            {
                touching[key] = (p, q);
                Send(p, q, true);
            }
        }

        static void Pair(Collider a, Collider b)
        {
            // Any two colliders on different objects form a pair, with no Rigidbody needed. Unity
            // sends trigger messages only when at least one collider of the pair has a Rigidbody.
            if (a.gameObject != b.gameObject && Overlap(a, b))
            {
                bool aFirst = a.instanceId < b.instanceId;
                Collider p = aFirst ? a : b, q = aFirst ? b : a;
                long key = ((long)p.instanceId << 32) | (uint)q.instanceId;
                overlapping.Add(key);
                if (!touching.ContainsKey(key))
                {
                    entered.Add((key, p, q));
                }
            }
        }

        internal static void Forget() => touching.Clear();

        /// <summary>
        /// Only enter and exit are sent. No OnTriggerStay goes out while a pair keeps overlapping,
        /// although Unity sends it on every physics step.
        /// </summary>
        static void Send(Collider p, Collider q, bool enter)
        {
            EngineHost.SendToScripts(p.gameObject, enter ? s => s.OnTriggerEnter : s => s.OnTriggerExit, new object[] { q });
            EngineHost.SendToScripts(q.gameObject, enter ? s => s.OnTriggerEnter : s => s.OnTriggerExit, new object[] { p });
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.max.x <= b.min.x || b.max.x <= a.min.x || a.max.y <= b.min.y || b.max.y <= a.min.y
                || a.max.z <= b.min.z || b.max.z <= a.min.z)
            {
                return false;
            }
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                float r = sa.worldRadius + sb.worldRadius;
                return (sa.worldCenter - sb.worldCenter).sqrMagnitude < r * r;
            }
            if (a is SphereCollider s1)
            {
                return SphereBox(s1, b);
            }
            return b is SphereCollider s2 ? SphereBox(s2, a) : true;
        }

        static bool SphereBox(SphereCollider s, Collider box)
        {
            Vector3 c = s.worldCenter;
            Vector3 closest = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y),
                Mathf.Clamp(c.z, box.min.z, box.max.z));
            return (closest - c).sqrMagnitude < s.worldRadius * s.worldRadius;
        }
    }
}
