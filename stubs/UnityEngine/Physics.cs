// Stand-in for the engine's physics queries: LayerMask, 2D colliders with Physics2D point casts, and
// 3D box colliders with Physics.Raycast. Colliders are boxes placed by their object's
// world position and scale; only live, active, enabled colliders are hit. No simulation runs but the
// trigger enters of overlapping boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The project's layer names by number; a name asked for that is not there takes the next free user layer.</summary>
        public static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value { get; set; }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string name)
        {
            var i = Array.IndexOf(Names, name);
            if (i >= 0 || string.IsNullOrEmpty(name)) return i;
            i = Array.FindIndex(Names, 8, n => n == "");
            if (i >= 0) Names[i] = name;
            return i;
        }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] : ""; }
        public static int GetMask(params string[] names) { return names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i); }
    }

    public class Collider2D : Behaviour
    {
        internal virtual Vector2 Size { get { return Vector2.zero; } }
        /// <summary>The world box: the local box moved to the object's position and scaled by its scale; empty when off.</summary>
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds();
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)));
            }
        }
        internal bool OverlapPoint(Vector2 p) { var b = bounds; return isActiveAndEnabled && p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<Collider2D> Colliders(int mask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && (mask & 1 << c.gameObject.layer) != 0);
        }

        /// <summary>The colliders the ray meets; a zero direction tests the origin only. The nearest to the camera (smallest z) comes first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                if (c.OverlapPoint(origin)) { hits.Add(new RaycastHit2D { collider = c, point = origin }); continue; }
                if (direction == Vector2.zero) continue;
                var b = c.bounds;
                var t = Slab(new Vector3(origin.x, origin.y, b.center.z), direction.normalized, b);
                if (t >= 0 && t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + direction.normalized * t });
            }
            return hits.OrderBy(h => Vector2.Distance(origin, h.point)).ThenBy(h => h.collider.transform.position.z).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Distance along the ray to the box, or -1 when it misses.</summary>
        internal static float Slab(Vector3 o, Vector3 d, Bounds b)
        {
            float near = 0, far = float.PositiveInfinity;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < b.min[i] || o[i] > b.max[i]) return -1; continue; }
                var t1 = (b.min[i] - o[i]) / d[i];
                var t2 = (b.max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual Bounds Box { get { return new Bounds(); } }
        /// <summary>The world box, empty when the collider is off.</summary>
        public Bounds bounds { get { return isActiveAndEnabled ? Box : new Bounds(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds Box
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        /// <summary>Each frame: a trigger box and a live box that begin to overlap each get OnTriggerEnter(the other).</summary>
        internal static void Triggers()
        {
            var all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
            var now = all.Where(a => a.isTrigger).SelectMany(a => all.Where(b => b != a && Overlap(a.bounds, b.bounds)).Select(b => (a, b))).ToList();
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                foreach (var m in a.GetComponents<MonoBehaviour>()) Engine.Call(m, "OnTriggerEnter", new object[] { b });
                foreach (var m in b.GetComponents<MonoBehaviour>()) Engine.Call(m, "OnTriggerEnter", new object[] { a });
            }
            touching = now;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }

        /// <summary>The nearest live collider box the ray meets within the distance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = Object.FindObjectsOfType<Collider>()
                .Where(c => c.isActiveAndEnabled && (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => new RaycastHit { collider = c, distance = Physics2D.Slab(ray.origin, ray.direction, c.bounds) })
                .Where(h => h.distance >= 0 && h.distance <= maxDistance)
                .OrderBy(h => h.distance).FirstOrDefault();
            if (hit.collider == null) return false;
            hit = new RaycastHit { collider = hit.collider, distance = hit.distance, point = ray.GetPoint(hit.distance) };
            return true;
        }
    }
}
