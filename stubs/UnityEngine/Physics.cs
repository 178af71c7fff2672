// Stand-in for the Unity engine (UnityEngine): physics queries and a plain fixed-step simulation on axis-aligned boxes. Not the real engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Eps = 1e-4f, Skin = 0.01f;
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        // ---- queries ----

        // Every enabled collider on a live, active object.
        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.Live)
                if (go.activeInHierarchy)
                    foreach (Collider c in go.GetComponents<Collider>())
                        if (c.enabled && !c.destroyed) list.Add(c);
            return list;
        }

        static bool Query(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) != 0 &&
            (!c.isTrigger || q != QueryTriggerInteraction.Ignore);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // Nearest box hit; a collider the ray starts inside or on is not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            hitInfo = default;
            if (direction.sqrMagnitude == 0) return false;
            Ray ray = new Ray(origin, direction);
            bool any = false;
            foreach (Collider c in Colliders())
            {
                if (!Query(c, layerMask, queryTriggerInteraction) || !c.bounds.Slab(ray, out float t, out Vector3 n)) continue;
                if (t < Eps || t > maxDistance || any && t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = c };
                any = true;
            }
            return any;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            var list = new List<Collider>();
            foreach (Collider c in Colliders())
                if (Query(c, layerMask, queryTriggerInteraction) && c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
            return list.ToArray();
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // Unity tests the exact capsule, but here a sphere of the given radius is tested
            // against each collider's box at n + 1 evenly spaced points on the segment, with n
            // kept between 1 and 64; start and end 2 apart with radius 0.5 give n = ceil(4 / 0.5)
            // = 8, so nine spheres 0.25 apart.
            int n = Mathf.Clamp(Mathf.CeilToInt(Vector3.Distance(start, end) * 2 / Math.Max(radius, 0.01f)), 1, 64);
            foreach (Collider c in Colliders())
            {
                if (!Query(c, layerMask, queryTriggerInteraction)) continue;
                Bounds b = c.bounds;
                for (int i = 0; i <= n; i++)
                    if (b.SqrDistance(Vector3.Lerp(start, end, i / (float)n)) <= radius * radius) return true;
            }
            return false;
        }

        // ---- simulation ----

        // Bodies held together by FixedJoints move as one group; a group held to the world or to a
        // kinematic body by one is pinned (does not move).
        class Group
        {
            public List<Rigidbody> m = new List<Rigidbody>();
            public float mass;
            public bool dyn, pin, support;
            public Vector3 kv, supportV;
            public float mu;
        }

        // A collider pair; ra/rb are the Rigidbody objects when they are not the colliders' own.
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public readonly GameObject ra, rb;
            public Pair(Collider a, Collider b, Rigidbody oa, Rigidbody ob)
            {
                this.a = a; this.b = b;
                ra = oa != null && oa.gameObject != a.gameObject ? oa.gameObject : null;
                rb = ob != null && ob.gameObject != b.gameObject ? ob.gameObject : null;
            }
            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        static HashSet<Pair> triggers = new HashSet<Pair>(), contacts = new HashSet<Pair>();
        static Dictionary<Rigidbody, Group> group;
        static Dictionary<Rigidbody, List<Collider>> bodyCols;
        static Dictionary<Group, Vector3> impact;
        static List<(Collider c, Bounds b)> statics;
        static List<Rigidbody> nested;

        static Physics() { Host.OnReset += Reset; }

        // On Host.Reset: forget the pair state.
        static void Reset()
        {
            triggers.Clear();
            contacts.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        // One fixed step: forces, motion blocked by static colliders, bodies pushed apart, then
        // trigger enter/stay/exit and collision enter messages.
        public static void Simulate(float dt)
        {
            if (dt <= 0) return;
            var cols = Colliders();
            var owner = new Dictionary<Collider, Rigidbody>(ReferenceEqualityComparer.Instance);
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.Live)
                if (go.activeInHierarchy)
                    foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                        if (!rb.destroyed) bodies.Add(rb);
            group = new Dictionary<Rigidbody, Group>(ReferenceEqualityComparer.Instance);
            bodyCols = new Dictionary<Rigidbody, List<Collider>>(ReferenceEqualityComparer.Instance);
            impact = new Dictionary<Group, Vector3>();
            statics = new List<(Collider, Bounds)>();
            nested = new List<Rigidbody>();
            foreach (Rigidbody b in bodies)
            {
                b.p = b.transform.position;
                b.r = b.transform.rotation;
                group[b] = new Group { m = { b }, dyn = !b.isKinematic };
                bodyCols[b] = new List<Collider>();
            }
            foreach (Collider c in cols)
            {
                Rigidbody o = owner[c] = c.attachedRigidbody;
                if (c.isTrigger) continue;
                if (o == null) statics.Add((c, c.bounds));
                else if (bodyCols.TryGetValue(o, out var l)) l.Add(c);
            }
            foreach (Rigidbody b in bodies)
            {
                if (!b.isKinematic)
                    for (Transform t = b.transform.parent; t != null; t = t.parent)
                        if (t.GetComponent<Rigidbody>() is Rigidbody a && group.ContainsKey(a)) { nested.Add(b); break; }
                foreach (FixedJoint j in b.GetComponents<FixedJoint>())
                {
                    Rigidbody o = j.connectedBody;
                    if (b.isKinematic) { if (o != null && !o.isKinematic && group.TryGetValue(o, out Group held)) held.pin = true; }
                    else if (o == null || o.isKinematic) group[b].pin = true;
                    else if (group.TryGetValue(o, out Group g2) && g2 != group[b])
                    {
                        Group g1 = group[b];
                        foreach (Rigidbody x in g2.m) { g1.m.Add(x); group[x] = g1; }
                        g1.pin |= g2.pin;
                    }
                }
            }
            nested.Sort((x, y) => Depth(x).CompareTo(Depth(y)));
            var groups = new List<Group>();
            foreach (Rigidbody b in bodies)
            {
                Group g = group[b];
                if (groups.Contains(g)) continue;
                groups.Add(g);
                if (g.pin) g.dyn = false;
                foreach (Rigidbody x in g.m) g.mass += x.mass > 0 ? x.mass : 1;
            }

            foreach (Rigidbody b in bodies)
                foreach (SpringJoint j in b.GetComponents<SpringJoint>()) Spring(b, j);

            foreach (Rigidbody b in bodies)
            {
                if (b.isKinematic)
                {
                    Vector3 old = b.p;
                    if (b.movePos.HasValue) b.p = b.movePos.Value;
                    group[b].kv = (b.p - old) / dt;
                    if (b.movePos.HasValue) Write(group[b]);
                    b.movePos = null;
                    b.acc = b.dv = b.angAcc = b.dw = Vector3.zero;
                    continue;
                }
                Vector3 v = b.v + b.acc * dt + b.dv;
                if (b.useGravity) v += gravity * dt;
                v *= Math.Max(0, 1 - b.drag * dt);
                Vector3 w = (b.w + b.angAcc * dt + b.dw) * Math.Max(0, 1 - b.angularDrag * dt);
                if (w.magnitude > b.maxAngularVelocity) w = w.normalized * b.maxAngularVelocity;
                for (int i = 0; i < 3; i++)
                {
                    if (((int)b.constraints & (2 << i)) != 0) v[i] = 0;
                    if (((int)b.constraints & (16 << i)) != 0) w[i] = 0;
                }
                b.v = v; b.w = w;
                b.acc = b.dv = b.angAcc = b.dw = Vector3.zero;
            }

            foreach (Group g in groups)
            {
                if (g.m[0].isKinematic) continue;
                if (!g.dyn)
                {
                    foreach (Rigidbody b in g.m) { b.v = b.w = Vector3.zero; b.movePos = null; }
                    continue;
                }
                Vector3 gv = Vector3.zero;
                foreach (Rigidbody b in g.m) gv += b.v * ((b.mass > 0 ? b.mass : 1) / g.mass);
                Vector3 delta = gv * dt;
                foreach (Rigidbody b in g.m)
                {
                    b.v = gv;
                    // Bodies joined into a group do not turn: their angular velocity is zeroed
                    // each step and only the shared linear velocity moves them, whereas Unity's
                    // joints let connected bodies rotate.
                    if (g.m.Count > 1) b.w = Vector3.zero;
                    else
                    {
                        if (b.movePos.HasValue) delta += b.movePos.Value - b.p;
                        if (b.w.sqrMagnitude > 0) b.r = Quaternion.AngleAxis(b.w.magnitude * dt * Mathf.Rad2Deg, b.w) * b.r;
                    }
                    b.movePos = null;
                }
                Write(g);
                // The vertical part moves first, so a falling group lands on a static box, getting
                // its support and friction, before its sideways motion is checked.
                MoveAxis(g, 1, delta.y);
                MoveAxis(g, 0, delta.x);
                MoveAxis(g, 2, delta.z);
            }

            // Boxes of the body colliders, refreshed each pass, only to skip far pairs quickly.
            var near = new Dictionary<Collider, Bounds>(ReferenceEqualityComparer.Instance);
            for (int it = 0; it < 2; it++)
            {
                foreach (var l in bodyCols.Values) foreach (Collider c in l) { Bounds e = c.bounds; e.Expand(0.2f); near[c] = e; }
                for (int gi = 0; gi < groups.Count; gi++)
                {
                    Group g = groups[gi];
                    if (!g.dyn) continue;
                    foreach (Rigidbody b in g.m.ToArray())
                        foreach (Collider ca in bodyCols[b])
                        {
                            Bounds xa = ca.bounds;
                            foreach (var s in statics)
                                if (Overlap(xa, s.b, out _, out _)) { Separate(g, ca, null, s.c); xa = ca.bounds; }
                            for (int hi = 0; hi < groups.Count; hi++)
                            {
                                Group h = groups[hi];
                                if (h == g || h.dyn && hi < gi) continue;
                                foreach (Rigidbody o in h.m)
                                    foreach (Collider cb in bodyCols[o])
                                        if (Overlap(near[ca], near[cb], out _, out _) && !Joined(b, o)) Separate(g, ca, h, cb);
                            }
                        }
                }
            }

            foreach (Group g in groups)
            {
                if (!g.dyn || !g.support) continue;
                Vector3 v = g.m[0].v, rel = v - g.supportV;
                rel.y = 0;
                // Friction here only slows horizontal speed relative to the support, by mu times
                // |gravity.y| times dt each step, unlike Unity's contact friction; with mu 0.6 and
                // dt 0.02 that is about 0.118 per step, so a slower slide stops at once.
                float dec = g.mu * Math.Abs(gravity.y) * dt, m = rel.magnitude;
                rel = m <= dec ? Vector3.zero : rel * (1 - dec / m);
                SetVel(g, new Vector3(g.supportV.x + rel.x, v.y, g.supportV.z + rel.z));
            }
            foreach (Rigidbody b in bodies)
            {
                bool moving = b.isKinematic ? group[b].kv.sqrMagnitude > 0.01f : b.v.sqrMagnitude > 0.01f || b.w.sqrMagnitude > 0.01f;
                b.still = moving ? 0 : b.still + dt;
            }
            Events(cols, owner);
        }

        static int Depth(Rigidbody b) { int d = 0; for (Transform t = b.transform; t.parent != null; t = t.parent) d++; return d; }

        // Puts the group's bodies at their poses; a dynamic body under another body keeps its own pose.
        static void Write(Group g)
        {
            foreach (Rigidbody b in g.m) { b.transform.position = b.p; b.transform.rotation = b.r; }
            foreach (Rigidbody b in nested) { b.transform.position = b.p; b.transform.rotation = b.r; }
        }

        static void SetVel(Group g, Vector3 v) { foreach (Rigidbody b in g.m) b.v = v; }
        static void SetAxis(Group g, int axis, float value) { foreach (Rigidbody b in g.m) b.v[axis] = value; }
        static Vector3 Vel(Group g) => g == null ? Vector3.zero : g.dyn ? g.m[0].v : g.kv;

        static bool Overlap(Bounds x, Bounds y, out int axis, out float pen)
        {
            axis = 0;
            pen = float.MaxValue;
            Vector3 a = x.min, b = x.max, c = y.min, d = y.max;
            for (int i = 0; i < 3; i++)
            {
                float p = Math.Min(b[i], d[i]) - Math.Max(a[i], c[i]);
                if (p <= Eps) return false;
                if (p < pen) { pen = p; axis = i; }
            }
            return true;
        }

        static float Friction(Collider a, Collider b) =>
            ((a.sharedMaterial != null ? a.sharedMaterial.dynamicFriction : 0.6f) + (b.sharedMaterial != null ? b.sharedMaterial.dynamicFriction : 0.6f)) / 2;

        // Moves the group along one axis; static colliders in the way stop it there. True when stopped.
        static bool MoveAxis(Group g, int axis, float amount)
        {
            if (amount == 0) return false;
            foreach (Rigidbody b in g.m) b.p[axis] += amount;
            Write(g);
            float push = 0;
            Collider mine = null, hit = null;
            foreach (Rigidbody b in g.m)
                foreach (Collider c in bodyCols[b])
                {
                    Bounds x = c.bounds;
                    foreach (var s in statics)
                    {
                        if (!Overlap(x, s.b, out _, out _)) continue;
                        float pen = amount > 0 ? x.max[axis] - s.b.min[axis] : s.b.max[axis] - x.min[axis];
                        if (pen > push) { push = pen; mine = c; hit = s.c; }
                    }
                }
            if (push <= 0) return false;
            push = Math.Min(push, Math.Abs(amount));
            foreach (Rigidbody b in g.m) b.p[axis] -= Math.Sign(amount) * push;
            Write(g);
            impact.TryAdd(g, g.m[0].v);
            if (g.m[0].v[axis] * amount > 0) SetAxis(g, axis, 0);
            if (axis == 1 && amount < 0) { g.support = true; g.mu = Friction(mine, hit); g.supportV = Vector3.zero; }
            return true;
        }

        // Pushes an overlapping pair apart along the axis of least overlap; along it both end with
        // one velocity (momentum kept, no bounce) when they were closing.
        static void Separate(Group a, Collider ca, Group b, Collider cb)
        {
            Bounds x = ca.bounds, y = cb.bounds;
            if (!Overlap(x, y, out int axis, out float pen)) return;
            float sign = x.center[axis] >= y.center[axis] ? 1 : -1;
            bool bd = b != null && b.dyn;
            Vector3 va = Vel(a), vb = Vel(b);
            impact.TryAdd(a, va);
            if (b != null) impact.TryAdd(b, vb);
            // With a dynamic partner the push is split by mass: a of mass 1 against b of mass 3
            // with overlap 0.4 moves a by 0.3, and b then takes whatever overlap is left, here
            // 0.1.
            bool stopA = MoveAxis(a, axis, sign * pen * (bd ? b.mass / (a.mass + b.mass) : 1)), stopB = false;
            if (bd && Overlap(ca.bounds, cb.bounds, out _, out _))
            {
                float rest = sign > 0 ? cb.bounds.max[axis] - ca.bounds.min[axis] : ca.bounds.max[axis] - cb.bounds.min[axis];
                stopB = MoveAxis(b, axis, -sign * rest);
            }
            if ((va[axis] - vb[axis]) * sign < 0)
            {
                // Closing velocities along the axis become one shared value with no bounce, unlike
                // Unity's bounciness: masses 1 at speed 2 and 3 at 0 both end at 0.5; against a
                // static or blocked partner the mover takes the partner's velocity.
                float t = !bd || stopB ? vb[axis] : stopA ? 0 : (a.mass * va[axis] + b.mass * vb[axis]) / (a.mass + b.mass);
                SetAxis(a, axis, t);
                if (bd) SetAxis(b, axis, t);
            }
            if (axis == 1)
            {
                Group top = sign > 0 ? a : b, under = sign > 0 ? b : a;
                if (top != null && top.dyn) { top.support = true; top.mu = Friction(ca, cb); top.supportV = Vel(under); }
            }
        }

        // Joined by a joint that keeps the two from colliding.
        static bool Joined(Rigidbody x, Rigidbody y)
        {
            foreach (Joint j in x.GetComponents<Joint>()) if (ReferenceEquals(j.connectedBody, y) && !j.enableCollision) return true;
            foreach (Joint j in y.GetComponents<Joint>()) if (ReferenceEquals(j.connectedBody, x) && !j.enableCollision) return true;
            return false;
        }

        static Vector3 Anchor(Transform t, Vector3 local) => t.position + t.rotation * Vector3.Scale(local, t.lossyScale);

        static void Spring(Rigidbody b, SpringJoint j)
        {
            Rigidbody o = j.connectedBody;
            Vector3 a1 = Anchor(b.transform, j.anchor), a2 = o != null ? Anchor(o.transform, j.connectedAnchor) : j.connectedAnchor, d = a2 - a1;
            float dist = d.magnitude, lo = j.minDistance, hi = Math.Max(j.minDistance, j.maxDistance);
            float stretch = dist > hi ? dist - hi : dist < lo ? dist - lo : 0;
            if (stretch == 0 || dist < 1e-6f) return;
            Vector3 n = d / dist;
            Vector3 f = n * (j.spring * stretch + j.damper * Vector3.Dot((o != null ? o.v : Vector3.zero) - b.v, n));
            b.AddForce(f);
            if (o != null) o.AddForce(-f);
        }

        static Group G(Rigidbody o) => o != null && group.TryGetValue(o, out Group g) ? g : null;
        static Vector3 PairVel(Rigidbody o) => G(o) is Group g && impact.TryGetValue(g, out Vector3 v) ? v : Vel(G(o));

        static void Events(List<Collider> cols, Dictionary<Collider, Rigidbody> owner)
        {
            var box = new Bounds[cols.Count];
            var own = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++) { box[i] = cols[i].bounds; own[i] = owner[cols[i]]; }
            var nowT = new HashSet<Pair>();
            var nowC = new HashSet<Pair>();
            for (int i = 0; i < cols.Count; i++)
                for (int k = i + 1; k < cols.Count; k++)
                {
                    Collider a = cols[i], b = cols[k];
                    Rigidbody oa = own[i], ob = own[k];
                    if (ReferenceEquals(oa, ob)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (box[i].Intersects(box[k])) nowT.Add(new Pair(a, b, oa, ob));
                        continue;
                    }
                    Group ga = G(oa), gb = G(ob);
                    if (!(ga != null && !oa.isKinematic || gb != null && !ob.isKinematic)) continue;
                    if (ga != null && (ga == gb || gb != null && Joined(oa, ob))) continue;
                    Bounds x = box[i];
                    x.Expand(Skin);
                    // One box is grown by Skin, 0.005 on each side, so a resting pair left
                    // touching or a hair apart by the pushing stays in contacts instead of sending
                    // OnCollisionEnter again.
                    if (x.Intersects(box[k])) nowC.Add(new Pair(a, b, oa, ob));
                }

            var oldT = triggers;
            triggers = nowT;
            foreach (Pair p in oldT) if (!nowT.Contains(p)) Send(p, "OnTriggerExit", p.b, p.a);
            foreach (Pair p in nowT) Send(p, oldT.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p.b, p.a);

            var oldC = contacts;
            contacts = nowC;
            // Only OnCollisionEnter is sent, for pairs new this step; unlike Unity, nothing is
            // sent for contacts that stay or end.
            foreach (Pair p in nowC)
            {
                if (oldC.Contains(p)) continue;
                Rigidbody oa = owner[p.a], ob = owner[p.b];
                // Velocities come from impact, recorded before this step's pushing, so a body
                // stopped on landing still reports its fall: falling at 5 onto a static box gives
                // it (0, -5, 0).
                Vector3 rel = PairVel(oa) - PairVel(ob);
                Send(p, "OnCollisionEnter", new Collision { collider = p.b, relativeVelocity = rel }, new Collision { collider = p.a, relativeVelocity = -rel });
            }
        }

        static void Send(Pair p, string msg, object toA, object toB)
        {
            Host.Send(p.a.gameObject, msg, toA);
            if (p.ra != null) Host.Send(p.ra, msg, toA);
            Host.Send(p.b.gameObject, msg, toB);
            if (p.rb != null) Host.Send(p.rb, msg, toB);
        }
    }
}
