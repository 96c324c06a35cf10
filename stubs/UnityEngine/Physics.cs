// Stand-in for UnityEngine's colliders, Rigidbody, RaycastHit, Physics ray casts and trigger messages
// (Unity does not run here). Rays are tested against the enabled colliders of active objects: boxes
// in their own (rotated, scaled) space, spheres and capsules by their world shape, mesh colliders
// triangle by triangle. Triggers meet colliders by their bounds once a frame, before Update.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;
        internal Vector2 m_UV;
        internal int m_Triangle;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector2 textureCoord { get { return m_UV; } }
        public int triangleIndex { get { return m_Triangle; } }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Hit nearest to the ray origin, ignoring a shape the ray starts inside (as Unity does).
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!m_Enabled || gameObject == null) return false;
            return Intersect(ray, maxDistance, out hitInfo);
        }

        internal RaycastHit Hit(Vector3 point, Vector3 normal, float distance)
        {
            return new RaycastHit { m_Point = point, m_Normal = normal.normalized, m_Distance = distance, m_Collider = this, m_Triangle = -1 };
        }
    }

    // A body physics would move; it makes its colliders meet triggers (no dynamics are simulated).
    public class Rigidbody : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds { get { return Physics.TransformBounds(transform, new Bounds(center, size)); } }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            var t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - o[i]) / (double)d[i], t2 = (hi[i] - o[i]) / (double)d[i];
                float s = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    s = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                    sign = s;
                }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0.0) return false;
            var local = o + d * (float)tNear;
            var point = t.TransformPoint(local);
            float distance = Vector3.Distance(ray.origin, point);
            if (distance > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = sign;
            var scale = t.lossyScale;
            var scaled = new Vector3(n.x / NonZero(scale.x), n.y / NonZero(scale.y), n.z / NonZero(scale.z));
            hit = Hit(point, t.rotation * scaled, distance);
            return true;
        }

        private static float NonZero(float v) { return Math.Abs(v) < 1e-12f ? 1e-12f : v; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        // World end points of the segment whose swept sphere is the capsule, and the world radius.
        private void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            var t = transform;
            var s = t.lossyScale;
            int dir = direction < 0 || direction > 2 ? 1 : direction;
            float along = Math.Abs(s[dir]), across = 0f;
            for (int i = 0; i < 3; i++) if (i != dir) across = Math.Max(across, Math.Abs(s[i]));
            r = Math.Abs(radius) * across;
            float half = Math.Max(0f, Math.Abs(height) * along * 0.5f - r);
            var axis = Vector3.zero;
            axis[dir] = 1f;
            var worldAxis = t.rotation * axis;
            var c = t.TransformPoint(center);
            a = c - worldAxis * half;
            b = c + worldAxis * half;
        }

        public override Bounds bounds
        {
            get
            {
                Shape(out var a, out var b, out float r);
                var box = new Bounds(a, Vector3.zero);
                box.Encapsulate(b);
                box.Expand(r * 2f);
                return box;
            }
        }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Shape(out var a, out var b, out float r);
            Vector3 o = ray.origin, d = ray.direction, axis = b - a;
            float len = axis.magnitude;
            // Starting inside: no hit.
            if (DistanceToSegment(o, a, b) < r) return false;
            float best = float.PositiveInfinity;
            if (Physics.RaySphere(ray, a, r, out float ta)) best = Math.Min(best, ta);
            if (Physics.RaySphere(ray, b, r, out float tb)) best = Math.Min(best, tb);
            if (len > 1e-6f)
            {
                var u = axis / len;
                Vector3 dp = d - u * Vector3.Dot(d, u), op = (o - a) - u * Vector3.Dot(o - a, u);
                double qa = Vector3.Dot(dp, dp), qb = 2.0 * Vector3.Dot(dp, op), qc = Vector3.Dot(op, op) - (double)r * r;
                double disc = qb * qb - 4 * qa * qc;
                if (qa > 1e-12 && disc >= 0)
                {
                    float tc = (float)((-qb - Math.Sqrt(disc)) / (2 * qa));
                    float along = Vector3.Dot(o + d * tc - a, u);
                    if (tc >= 0f && along >= 0f && along <= len) best = Math.Min(best, tc);
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            var p = ray.GetPoint(best);
            var axisPoint = ClosestOnSegment(p, a, b);
            hit = Hit(p, p - axisPoint, best);
            return true;
        }

        private static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            float sq = ab.sqrMagnitude;
            if (sq < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / sq);
        }

        private static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b) { return Vector3.Distance(p, ClosestOnSegment(p, a, b)); }
    }

    public class MeshCollider : Collider
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public override Bounds bounds
        {
            get { return m_Mesh == null ? new Bounds(transform.position, Vector3.zero) : Physics.TransformBounds(transform, m_Mesh.bounds); }
        }

        // Möller–Trumbore against each triangle in world space; back faces are not hit (Unity's
        // default); textureCoord comes from the uv by barycentric weights.
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (m_Mesh == null) return false;
            var t = transform;
            var verts = m_Mesh.m_Vertices;
            var world = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++) world[i] = t.TransformPoint(verts[i]);
            var tris = m_Mesh.m_Triangles;
            var uv = m_Mesh.m_UV;
            float best = float.PositiveInfinity;
            int bestTri = -1;
            float bu = 0f, bv = 0f;
            Vector3 bestNormal = Vector3.zero;
            Vector3 o = ray.origin, d = ray.direction;
            for (int k = 0; k + 2 < tris.Length; k += 3)
            {
                Vector3 p0 = world[tris[k]], p1 = world[tris[k + 1]], p2 = world[tris[k + 2]];
                Vector3 e1 = p1 - p0, e2 = p2 - p0;
                var n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, d) >= 0f) continue;
                var pv = Vector3.Cross(d, e2);
                double det = Vector3.Dot(e1, pv);
                if (Math.Abs(det) < 1e-12) continue;
                var tv = o - p0;
                double u = Vector3.Dot(tv, pv) / det;
                if (u < 0.0 || u > 1.0) continue;
                var qv = Vector3.Cross(tv, e1);
                double v = Vector3.Dot(d, qv) / det;
                if (v < 0.0 || u + v > 1.0) continue;
                double dist = Vector3.Dot(e2, qv) / det;
                if (dist < 0.0 || dist >= best) continue;
                best = (float)dist;
                bestTri = k / 3;
                bu = (float)u;
                bv = (float)v;
                bestNormal = n;
            }
            if (bestTri < 0 || best > maxDistance) return false;
            hit = Hit(ray.GetPoint(best), bestNormal, best);
            hit.m_Triangle = bestTri;
            if (uv.Length == verts.Length && uv.Length > 0)
            {
                int k = bestTri * 3;
                hit.m_UV = uv[tris[k]] * (1f - bu - bv) + uv[tris[k + 1]] * bu + uv[tris[k + 2]] * bv;
            }
            return true;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var hit in Cast(ray, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance) hitInfo = hit;
                found = true;
            }
            return found;
        }

        // One hit per collider, in no particular order (as Unity).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, maxDistance, layerMask).ToArray();
        }

        // Triggers are hit too (Unity's default).
        private static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 1e-12f) return hits;
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_Components)
                {
                    if (!(c is Collider col) || c.m_Destroyed || !col.enabled) continue;
                    if (col.Intersect(ray, maxDistance, out var hit)) hits.Add(hit);
                }
            }
            return hits;
        }

        private static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static Physics()
        {
            EngineLoop.OnReset += () => s_Touching.Clear();
        }

        // Pairs of a trigger and a collider whose bounds overlap, one of the two with a Rigidbody
        // (not the same one), get OnTriggerEnter when they start to touch, OnTriggerStay while they
        // do and OnTriggerExit when they part (not when one is destroyed or deactivated), as Unity.
        internal static void SimulateTriggers()
        {
            // This stub finds overlaps once per call. Unity finds them at each fixed physics step,
            // so in Unity OnTriggerStay can arrive zero, one or several times within one rendered
            // frame.
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    if (!(c is Collider col) || c.m_Destroyed || !col.enabled) continue;
                    colliders.Add(col);
                    bodies.Add(col.GetComponentInParent<Rigidbody>());
                }
            }
            var touching = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ba = bodies[i], bb = bodies[j];
                    if (!(a.isTrigger || b.isTrigger) || (ba == null && bb == null) || ba == bb) continue;
                    // This stub judges overlap only by the two axis-aligned world bounds. A
                    // capsule whose box corner reaches a trigger's box counts as touching here
                    // even when the capsule itself stays clear. Unity tests the colliders' real
                    // shapes.
                    Bounds x = a.bounds, y = b.bounds;
                    Vector3 lo = Vector3.Max(x.min, y.min), hi = Vector3.Min(x.max, y.max);
                    if (lo.x <= hi.x && lo.y <= hi.y && lo.z <= hi.z) touching.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            foreach (var pair in touching) SendTrigger(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Touching)
            {
                if (!touching.Contains(pair) && IsLive(pair.Key) && IsLive(pair.Value)) SendTrigger(pair, "OnTriggerExit");
            }
            s_Touching = touching;
        }

        private static bool IsLive(Collider c) { return !c.m_Destroyed && c.gameObject != null && c.gameObject.activeInHierarchy; }

        private static void SendTrigger(KeyValuePair<Collider, Collider> pair, string message)
        {
            SendTrigger(pair.Key, pair.Value, message);
            SendTrigger(pair.Value, pair.Key, message);
        }

        // To the scripts of the collider's object and of its Rigidbody's object (disabled ones too).
        private static void SendTrigger(Collider self, Collider other, string message)
        {
            var body = self.GetComponentInParent<Rigidbody>();
            foreach (var go in new[] { self.gameObject, body != null && body.gameObject != self.gameObject ? body.gameObject : null })
            {
                if (go == null) continue;
                foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour b && !b.m_Destroyed) EngineLoop.Send(b, message, new object[] { other });
            }
        }

        internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
        {
            t = 0f;
            var oc = ray.origin - c;
            double b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - (double)r * r;
            if (cc < 0) return false;
            double disc = b * b - cc;
            if (disc < 0) return false;
            double t0 = -b - Math.Sqrt(disc);
            if (t0 < 0) return false;
            t = (float)t0;
            return true;
        }

        // World box around a local box carried through the transform (its eight corners).
        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            var box = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                box.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            }
            return box;
        }
    }
}
