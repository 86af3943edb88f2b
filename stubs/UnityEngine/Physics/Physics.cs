// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine): queries against the
// world bounds of the active, enabled colliders (ray against box, sweeps against boxes grown by the shape).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        internal bool startOverlap;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                var rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        const float Inf = float.PositiveInfinity;
        const int Def = DefaultRaycastLayers;
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Global)
            => Nearest(PhysicsWorld.Query(origin, direction, Vector3.zero, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Global)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // Single sweeps skip colliders the shape already overlaps at its start, as Unity does.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Global)
            => Nearest(PhysicsWorld.Query(origin, direction, Vector3.one * radius, radius, maxDistance, layerMask, queryTriggerInteraction).Where(h => !h.startOverlap), out hitInfo);

        // The All variants return every hit in no particular order (here: the colliders' creation order).
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Global)
            => PhysicsWorld.Query(origin, direction, Vector3.one * radius, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        /// <summary>
        /// The rotated box is swept as the axis-aligned box around it, so this stub can report hits
        /// that Unity's exact oriented box would miss.
        /// </summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Global)
            => PhysicsWorld.Query(center, direction, PhysicsWorld.Rotated(orientation, halfExtents), 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            bool any = false;
            hitInfo = default;
            foreach (var h in hits)
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
    }

    // The stand-in's own world (no Unity API): the colliders and bodies, the fixed step that moves bodies and
    // sends the trigger and collision messages, and the shape tests behind the queries.
    internal static class PhysicsWorld
    {
        static readonly List<Collider> _colliders = new List<Collider>();
        static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        // Pairs whose bounds overlapped at the last step; the value tells a trigger pair from a collision pair.
        static Dictionary<(Collider, Collider), bool> _touching = new Dictionary<(Collider, Collider), bool>();

        static PhysicsWorld() => Engine.FixedStep += Step;

        internal static void Add(Collider c) => _colliders.Add(c);
        internal static void Add(Rigidbody b) => _bodies.Add(b);

        internal static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            return _colliders.ToArray().Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        internal static Vector3 Rotated(Quaternion q, Vector3 half)
        {
            Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
            return new Vector3(
                Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
                Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
                Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
        }

        internal static IEnumerable<RaycastHit> Query(Vector3 origin, Vector3 direction, Vector3 half, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var d = direction.normalized;
            if (d == Vector3.zero) yield break;
            foreach (var c in Candidates(layerMask, q))
            {
                var hit = new RaycastHit();
                if (Cast(c, c.WorldBounds(), origin, d, half, maxDistance, radius > 0, ref hit)) yield return hit;
            }
        }

        // Sweeps a point (half = 0), a sphere (half = radius on each axis) or a box from origin along d against b.
        internal static bool Cast(Collider c, Bounds b, Vector3 origin, Vector3 d, Vector3 half, float maxDistance, bool sphere, ref RaycastHit hit)
        {
            bool point = half == Vector3.zero;
            Vector3 mn = b.min, mx = b.max;
            bool overlap = point ? Inside(origin, mn, mx) : sphere ? b.SqrDistance(origin) <= half.x * half.x : new Bounds(origin, half * 2f).Intersects(b);
            if (overlap)
            {
                // A ray does not hit a collider it starts in; a sweep reports it at distance 0.
                if (point) return false;
                hit = new RaycastHit { collider = c, point = Vector3.zero, normal = -d, distance = 0f, startOverlap = true };
                return true;
            }
            // A sphere sweep grows the target box by the radius on every axis, so near a box's
            // edges and corners it hits where Unity's round sweep would pass by.
            mn -= half; mx += half;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (origin[i] < mn[i] || origin[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - origin[i]) / d[i], t2 = (mx[i] - origin[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
            }
            if (tmin > tmax || tmax < 0f) return false;
            float dist = Math.Max(tmin, 0f);
            if (dist > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1f : 1f;
            var at = origin + d * dist;
            var p = point ? at : b.ClosestPoint(at);
            if (!point && (at - p).sqrMagnitude > 1e-12f) n = (at - p).normalized;
            hit = new RaycastHit { collider = c, point = p, normal = n, distance = dist };
            return true;
        }

        static bool Inside(Vector3 p, Vector3 mn, Vector3 mx) =>
            p.x > mn.x && p.x < mx.x && p.y > mn.y && p.y < mx.y && p.z > mn.z && p.z < mx.z;

        static bool Dynamic(Rigidbody rb) => !ReferenceEquals(rb, null) && !rb.isKinematic;

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            _bodies.RemoveAll(b => b.destroyed);
            foreach (var b in _bodies.ToArray()) if (!b.destroyed && b.gameObject != null) b.Step(dt);

            _colliders.RemoveAll(c => c.destroyed);
            var live = _colliders.Where(c => c.live).ToArray();
            StopAtStatic(live);
            foreach (var b in _bodies.ToArray()) if (!b.destroyed && b.gameObject != null) b.SleepCheck(dt);
            var bounds = live.Select(c => c.WorldBounds()).ToArray();
            var bodies = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<(Collider, Collider), bool>();
            // Every message needs a Rigidbody on one side, so only pairs with a body are tested.
            for (int i = 0; i < live.Length; i++)
            {
                if (ReferenceEquals(bodies[i], null)) continue;
                for (int j = 0; j < live.Length; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (j == i || ReferenceEquals(ra, rb) || (!ReferenceEquals(rb, null) && j < i)) continue;
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    // A pair counts as touching as soon as its boxes overlap, with no contact
                    // points, where Unity needs the shapes themselves to meet.
                    if ((!trigger && !Dynamic(ra) && !Dynamic(rb)) || !bounds[i].Intersects(bounds[j])) continue;
                    var key = live[i].GetInstanceID() < live[j].GetInstanceID() ? (live[i], live[j]) : (live[j], live[i]);
                    now[key] = trigger;
                }
            }

            var before = _touching;
            _touching = now;
            // A pair that ends because a collider was disabled, deactivated or destroyed ends silently, as in Unity.
            foreach (var pair in before)
                if ((!now.TryGetValue(pair.Key, out var t) || t != pair.Value) && pair.Key.Item1.live && pair.Key.Item2.live)
                    Both(pair.Key, pair.Value, "Exit");
            // Only trigger pairs get a Stay message here: touching collision pairs never get
            // OnCollisionStay, unlike Unity, which sends it at each step while they touch.
            foreach (var pair in now)
                if (!before.TryGetValue(pair.Key, out var t) || t != pair.Value) Both(pair.Key, pair.Value, "Enter");
                else if (pair.Value) Both(pair.Key, true, "Stay");
        }

        // A moving body does not pass into a static collider (one without a Rigidbody): it is pushed back out
        // along the axis of least overlap and loses its velocity into it, so it rests on floors and stops at walls.
        static void StopAtStatic(Collider[] live)
        {
            // Bodies are never pushed apart from each other or from kinematic bodies, and a
            // contact never turns a body, unlike Unity, where rigidbodies also collide with one
            // another.
            foreach (var c in live)
            {
                var rb = c.attachedRigidbody;
                if (c.isTrigger || !Dynamic(rb) || rb.sleeping) continue;
                foreach (var s in live)
                {
                    if (s.isTrigger || !ReferenceEquals(s.attachedRigidbody, null)) continue;
                    Bounds a = c.WorldBounds(), b = s.WorldBounds();
                    if (!a.Intersects(b)) continue;
                    var up = a.max - b.min;
                    var down = b.max - a.min;
                    int axis = 0;
                    float depth = float.MaxValue, sign = 0f;
                    for (int i = 0; i < 3; i++)
                    {
                        if (down[i] < depth) { depth = down[i]; axis = i; sign = 1f; }
                        if (up[i] < depth) { depth = up[i]; axis = i; sign = -1f; }
                    }
                    var push = Vector3.zero;
                    push[axis] = depth * sign;
                    rb.transform.position += push;
                    var v = rb.velocity;
                    if (v[axis] * sign < 0f) { v[axis] = 0f; rb.velocity = v; }
                }
            }
        }

        static void Both((Collider a, Collider b) pair, bool trigger, string phase)
        {
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        // The message goes to the collider's object and, when another, to its Rigidbody's object.
        static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self.live || !other.live) return;
            object arg = trigger ? (object)other : new Collision(self, other, phase != "Exit");
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var g = self.gameObject;
            Engine.Message(g, method, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != g && rb.gameObject.activeInHierarchy) Engine.Message(rb.gameObject, method, arg);
        }
    }
}
