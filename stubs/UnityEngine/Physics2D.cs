// Stands in for Unity's 2D physics: BoxCollider2D queries (raycasts, overlaps), OnTriggerEnter2D, kinematic Rigidbody2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        // Every collider made, in creation order: the queries scan these rather than the whole scene
        internal static readonly List<Collider2D> All = new List<Collider2D>();
        public Collider2D() { All.Add(this); }

        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        // World AABB of the local box (offset, size) carried through the transform: position, rotation, scale.
        public Bounds bounds
        {
            get
            {
                Vector2 h = LocalSize * 0.5f;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue), hi = new Vector3(float.MinValue, float.MinValue);
                foreach (Vector2 corner in new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), h })
                {
                    Vector3 p = transform.TransformPoint(offset + corner);
                    lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), p.z);
                    hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), p.z);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 LocalSize { get { return size; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public enum RigidbodyInterpolation2D { None = 0 }
    public enum CollisionDetectionMode2D { Discrete = 0 }
    // NotSleeping is not in Unity; CollisionControl2D names it.
    public enum RigidbodySleepMode2D { StartAwake = 1, NotSleeping = 3 }
    [System.Flags]
    public enum RigidbodyConstraints2D { FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

    // Kinematic only: the body's position is the transform's.
    public class Rigidbody2D : Component
    {
        bool _sleeping;

        public bool useAutoMass { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>
        /// Moves the transform at once and wakes the body, whereas Unity's MovePosition moves the
        /// body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; _sleeping = false; }

        public bool IsSleeping() { return _sleeping; }
        public bool IsAwake() { return !_sleeping; }
        public void Sleep() { _sleeping = true; }
        public void WakeUp() { _sleeping = false; }
    }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast", Unity's default
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, layerMask).FirstOrDefault();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, layerMask).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return First(OverlapPointAll(point, layerMask)); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(layerMask, b => point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return First(OverlapCircleAll(point, radius, layerMask)); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(layerMask, b =>
            {
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x), dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            });
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) { return First(OverlapAreaAll(pointA, pointB, layerMask)); }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 lo = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
            Vector2 hi = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            return Overlap(layerMask, b => Touch(lo, hi, b));
        }

        static bool Touch(Vector2 lo, Vector2 hi, Bounds b) { return lo.x <= b.max.x && hi.x >= b.min.x && lo.y <= b.max.y && hi.y >= b.min.y; }

        // Enabled colliders of active scene objects on the mask's layers, in scene order.
        static List<Collider2D> Colliders(int layerMask)
        {
            Collider2D.All.RemoveAll(c => c._destroyed);
            return Collider2D.All.Where(c => c.enabled && c.gameObject.InScene && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.activeInHierarchy).ToList();
        }

        /// <summary>
        /// Each collider is tested by its world axis-aligned box, so a rotated box overlaps over
        /// its whole AABB, whereas Unity tests the box's true rotated outline.
        /// </summary>
        static Collider2D[] Overlap(int layerMask, System.Func<Bounds, bool> test) { return Colliders(layerMask).Where(c => test(c.bounds)).ToArray(); }

        // Unity: when several overlap, the one with the lowest z.
        static Collider2D First(Collider2D[] found) { return found.OrderBy(c => c.transform.position.z).FirstOrDefault(); }

        // Hits by distance; a ray that starts inside a box hits it at distance 0.
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = ((Vector3)direction).normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                // Rays use the same axis-aligned box, so they can hit the corners of a rotated box
                // where Unity's ray would miss.
                Bounds b = c.bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref enter, ref exit) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref enter, ref exit)) continue;
                if (enter > exit || exit < 0f) continue;
                float t = Mathf.Max(enter, 0f);
                if (t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
            }
            return hits.OrderBy(h => h.distance);
        }

        static bool Slab(float o, float d, float lo, float hi, ref float enter, ref float exit)
        {
            if (d == 0f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            enter = Mathf.Max(enter, Mathf.Min(t1, t2));
            exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            return true;
        }

        // After each FixedUpdate round: OnTriggerEnter2D to both objects of each pair, one a trigger, that starts to overlap.
        internal static void StepTriggers()
        {
            // Unlike Unity, a trigger fires here with no Rigidbody2D on either object. Only
            // OnTriggerEnter2D is sent: there is no OnTriggerStay2D or OnTriggerExit2D.
            List<Collider2D> all = Colliders(~0);
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            List<int> triggers = Enumerable.Range(0, all.Count).Where(k => all[k].isTrigger).ToList();
            for (int i = 0; i < all.Count; i++)
                foreach (int j in all[i].isTrigger ? Enumerable.Range(i + 1, all.Count - i - 1) : triggers.Where(k => k > i))
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (!Touch(boxes[i].min, boxes[i].max, boxes[j])) continue;
                    now.Add((a, b));
                    if (!_touching.Contains((a, b))) entered.Add((a, b));
                }
            _touching = now;
            foreach (var (a, b) in entered)
            {
                if (a && b) a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
                if (a && b) b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Reset() { _touching.Clear(); }
    }
}
