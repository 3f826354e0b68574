// Stand-in for the game engine's API (UnityEngine): 2D physics (bodies, box colliders, joints, contacts, queries, layers). Kept, not simulated fully; plain behaviour only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bodies, colliders and joints are kept as plain data; Step moves each live body by gravity
    /// and velocity, then compares the boxes of live colliders to queue enter and stay messages,
    /// sending them only after the new overlap set is stored.
    /// </summary>
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        private RigidbodyType2D _BodyType;
        [NonSerialized] private bool _HasTarget;
        [NonSerialized] private Vector2 _Target;

        public RigidbodyType2D bodyType
        {
            get { return _BodyType; }
            set
            {
                _BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                    angularVelocity = 0f;
                }
            }
        }

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool freezeRotation { get; set; }
        public bool simulated { get; set; } = true;

        /// <summary>
        /// In Force mode, velocity changes at once by force / mass * fixedDeltaTime, unlike Unity,
        /// which gathers forces and applies them in the next physics step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_BodyType == RigidbodyType2D.Dynamic)
            {
                velocity += force / mass * Scale(mode);
            }
        }

        /// <summary>
        /// Divides by mass here, unlike Unity, which divides torque by the body's rotational
        /// inertia.
        /// </summary>
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_BodyType == RigidbodyType2D.Dynamic)
            {
                angularVelocity += torque / mass * Scale(mode) * Mathf.Rad2Deg;
            }
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            // The lever arm is measured from the transform position, unlike Unity, which measures
            // it from the body's world centre of mass.
            Vector2 r = position - (Vector2)transform.position;
            AddForce(force, mode);
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }

        public void MovePosition(Vector2 position)
        {
            _Target = position;
            _HasTarget = true;
        }

        private static float Scale(ForceMode2D mode)
        {
            return mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
        }

        internal void Integrate(float dt)
        {
            bool hasTarget = _HasTarget;
            _HasTarget = false;
            if (!simulated || _BodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (_BodyType == RigidbodyType2D.Dynamic)
            {
                velocity += Physics2D.gravity * gravityScale * dt;
            }
            Vector3 pos = transform.position;
            Vector2 next = hasTarget ? _Target : new Vector2(pos.x + velocity.x * dt, pos.y + velocity.y * dt);
            if (next.x != pos.x || next.y != pos.y)
            {
                transform.position = new Vector3(next.x, next.y, pos.z);
            }
            if (angularVelocity != 0f && !freezeRotation)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * transform.rotation;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        // The box around size and offset, scaled by lossyScale, turned and moved by the transform.
        internal void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = transform.position;
            Quaternion r = transform.rotation;
            Vector2 h = LocalSize * 0.5f;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                var local = new Vector3((offset.x + (i % 2 == 0 ? -h.x : h.x)) * s.x, (offset.y + (i < 2 ? -h.y : h.y)) * s.y, 0f);
                Vector3 w = p + r * local;
                min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
                max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
            }
        }

        internal bool InPlay
        {
            get
            {
                var body = attachedRigidbody;
                return enabled && (body == null || body.simulated);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize { get { return size; } }
    }

    /// <summary>
    /// Joints only hold their settings here and never tie bodies together, unlike Unity.
    /// </summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector2 connectedAnchor { get; set; }
    }

    public class HingeJoint2D : Joint2D
    {
        public bool useLimits { get; set; }
    }

    public class FixedJoint2D : Joint2D
    {
    }

    // One side of a contact: collider is the other side.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> _Layers = new Dictionary<string, int>();

        static LayerMask()
        {
            ResetLayers();
        }

        public static void Define(string name, int layer)
        {
            _Layers[name] = layer;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName != null && _Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        internal static void ResetLayers()
        {
            _Layers.Clear();
            Define("Default", 0);
            Define("TransparentFX", 1);
            Define("Ignore Raycast", 2);
            Define("Water", 4);
            Define("UI", 5);
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> _Ignored = new HashSet<(int, int)>();
        private static HashSet<(int, int)> _Overlaps = new HashSet<(int, int)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (collider1 is null || collider2 is null)
            {
                return;
            }
            if (ignore)
            {
                _Ignored.Add(Key(collider1, collider2));
            }
            else
            {
                _Ignored.Remove(Key(collider1, collider2));
            }
        }

        /// <summary>
        /// The default mask of -1 includes the Ignore Raycast layer here, unlike Unity, whose
        /// default mask leaves that layer out.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                c.GetBox(out Vector2 min, out Vector2 max);
                if (Ray(origin, dir, min, max, distance, out float t))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t });
                }
            }
            return hits.OrderBy(x => x.distance).ToArray();
        }

        // The first collider hit by a circle moved along the ray: the box grown by radius, point = the nearest point of the box.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            Vector2 dir = direction.normalized;
            var best = default(RaycastHit2D);
            foreach (var c in Candidates(layerMask))
            {
                c.GetBox(out Vector2 min, out Vector2 max);
                var grow = new Vector2(radius, radius);
                if (Ray(origin, dir, min - grow, max + grow, distance, out float t) && (best.collider is null || t < best.distance))
                {
                    Vector2 centre = origin + dir * t;
                    // The point is the circle centre clamped to the box, not Unity's contact
                    // point. The grown box has square corners, so a cast passing near a corner can
                    // hit where Unity's round circle misses.
                    var point = new Vector2(Mathf.Clamp(centre.x, min.x, max.x), Mathf.Clamp(centre.y, min.y, max.y));
                    best = new RaycastHit2D { collider = c, point = point, distance = t };
                }
            }
            return best;
        }

        // The collider containing the point that is nearest the camera (lowest z), first in hierarchy order on a tie.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            Collider2D best = null;
            foreach (var c in Candidates(layerMask))
            {
                c.GetBox(out Vector2 min, out Vector2 max);
                if (point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y
                    && (best is null || c.transform.position.z < best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Engine.Live<Rigidbody2D>().ToList())
            {
                body.Integrate(dt);
            }
            Contacts();
        }

        internal static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            _Ignored.Clear();
            _Overlaps.Clear();
            LayerMask.ResetLayers();
        }

        private static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            return Engine.Live<Collider2D>().Where(x => x.InPlay && (layerMask & (1 << x.gameObject.layer)) != 0).ToList();
        }

        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            int i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? (i, j) : (j, i);
        }

        // Slab test; t = the distance at which the ray enters the box (0 when it starts inside).
        private static bool Ray(Vector2 origin, Vector2 dir, Vector2 min, Vector2 max, float distance, out float t)
        {
            float near = 0f, far = distance;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                bool x = axis == 0;
                float o = x ? origin.x : origin.y, d = x ? dir.x : dir.y, lo = x ? min.x : min.y, hi = x ? max.x : max.y;
                if (d == 0f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t0 = (lo - o) / d, t1 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t0, t1));
                far = Math.Min(far, Math.Max(t0, t1));
                if (near > far)
                {
                    return false;
                }
            }
            t = near;
            return true;
        }

        // Pairs need a body on at least one side, as in the engine; pairs on one body or one object never touch.
        private static void Contacts()
        {
            // Contacts only queue messages here: bodies are never pushed apart, unlike Unity, and
            // no exit or trigger-stay messages are ever sent.
            var colliders = Engine.Live<Collider2D>().Where(x => x.InPlay).ToList();
            var bodies = colliders.Select(x => x.attachedRigidbody).ToList();
            var boxes = colliders.Select(x =>
            {
                x.GetBox(out Vector2 min, out Vector2 max);
                return (min, max);
            }).ToList();
            var now = new HashSet<(int, int)>();
            var sends = new List<(GameObject, string, object)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    var (amin, amax) = boxes[i];
                    var (bmin, bmax) = boxes[j];
                    // Compares the axis-aligned bounds of each turned box, not the turned shape
                    // Unity tests. A kinematic body counts here against anything, while by default
                    // Unity reports no collision between a kinematic body and a static or
                    // kinematic one.
                    if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y
                        || (ra is null && rb is null) || ReferenceEquals(ra, rb) || a.gameObject == b.gameObject)
                    {
                        continue;
                    }
                    var key = Key(a, b);
                    if (_Ignored.Contains(key))
                    {
                        continue;
                    }
                    now.Add(key);
                    bool isNew = !_Overlaps.Contains(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (isNew)
                        {
                            AddSend(sends, a, ra, "OnTriggerEnter2D", b);
                            AddSend(sends, b, rb, "OnTriggerEnter2D", a);
                        }
                        continue;
                    }
                    var toA = new Collision2D { collider = b };
                    var toB = new Collision2D { collider = a };
                    if (isNew)
                    {
                        AddSend(sends, a, ra, "OnCollisionEnter2D", toA);
                        AddSend(sends, b, rb, "OnCollisionEnter2D", toB);
                    }
                    AddSend(sends, a, ra, "OnCollisionStay2D", toA);
                    AddSend(sends, b, rb, "OnCollisionStay2D", toB);
                }
            }
            _Overlaps = now;
            foreach (var (go, message, arg) in sends)
            {
                Engine.Send(go, message, arg);
            }
        }

        private static void AddSend(List<(GameObject, string, object)> sends, Collider2D self, Rigidbody2D body, string message, object arg)
        {
            sends.Add((self.gameObject, message, arg));
            if (!(body is null) && body.gameObject != self.gameObject)
            {
                sends.Add((body.gameObject, message, arg));
            }
        }
    }
}
