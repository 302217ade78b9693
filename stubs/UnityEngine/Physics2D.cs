// Stand-in for the Unity engine, which cannot be had here: plain axis-aligned 2D physics (gravity,
// forces, push-out, friction under a resting body, contact and trigger messages, Raycast). No
// rotation or joints are simulated; joints only hold their values, except that a joint
// without enableCollision keeps its two bodies from colliding, as in the engine. Not the engine rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4,
        FreezePosition = 3, FreezeAll = 7
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public bool simulated = true;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] internal Vector2 _force;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set
            {
                if (value) constraints |= RigidbodyConstraints2D.FreezeRotation;
                else constraints &= ~RigidbodyConstraints2D.FreezeRotation;
            }
        }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else _force += force;
        }

        /// <summary>
        /// The position is ignored, so no torque arises, whereas Unity adds torque when the point
        /// lies off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        /// <summary>
        /// Never read by this simulation, so bodies do not rebound, whereas in Unity they do.
        /// </summary>
        public float bounciness;

        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        protected virtual Vector2 LocalSize { get { return Vector2.zero; } }
        protected virtual Vector2 LocalCenter { get { return offset; } }

        /// <summary>
        /// Ignores the transform's rotation, so a rotated collider keeps an unrotated box, whereas
        /// Unity's bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 scale = new Vector2(Math.Abs(s.x), Math.Abs(s.y));
                Vector2 c = LocalCenter;
                Vector3 center = transform.position + new Vector3(c.x * s.x, c.y * s.y, 0);
                return new Bounds(center, new Vector3(LocalSize.x * scale.x, LocalSize.y * scale.y, 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        protected override Vector2 LocalSize { get { return size; } }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        Vector2 Min { get { return new Vector2(points.Min(p => p.x), points.Min(p => p.y)); } }
        Vector2 Max { get { return new Vector2(points.Max(p => p.x), points.Max(p => p.y)); } }
        /// <summary>
        /// A polygon collides as its bounding box: the triangle (0,0), (2,0), (0,2) fills the whole
        /// 2×2 square, whereas Unity collides with the polygon itself.
        /// </summary>
        protected override Vector2 LocalSize { get { return points.Length == 0 ? Vector2.zero : Max - Min; } }
        protected override Vector2 LocalCenter { get { return points.Length == 0 ? offset : offset + (Min + Max) * 0.5f; } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform { get { return collider ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool enableCollision;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public bool autoConfigureConnectedAnchor = true;
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
        public bool autoConfigureAngle = true;
        public float angle;
    }

    public class FrictionJoint2D : AnchoredJoint2D
    {
        public float maxForce;
        public float maxTorque;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public float jointAngle;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float ContactSkin = 0.001f;
        const float DefaultFriction = 0.4f;
        static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreCollision(Collider2D a, Collider2D b)
        {
            IgnoreCollision(a, b, true);
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (ignore) { _ignored.Add((a, b)); _ignored.Add((b, a)); }
            else { _ignored.Remove((a, b)); _ignored.Remove((b, a)); }
        }

        public static bool GetIgnoreCollision(Collider2D a, Collider2D b)
        {
            return _ignored.Contains((a, b));
        }

        internal static void ClearAll()
        {
            _ignored.Clear();
            _contacts.Clear();
        }

        internal static void Forget(GameObject go)
        {
            foreach (var key in _contacts.Keys.Where(k => k.Item1._gameObject == go || k.Item2._gameObject == go || k.Item1._destroyed || k.Item2._destroyed).ToList())
            {
                _contacts.Remove(key);
            }
        }

        static List<Collider2D> Colliders()
        {
            var result = new List<Collider2D>();
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is Collider2D col && col._enabled && !col._destroyed) result.Add(col);
                }
            }
            return result;
        }

        static bool Moves(Rigidbody2D rb)
        {
            return rb != null && rb.simulated && rb.bodyType == RigidbodyType2D.Dynamic;
        }

        /// <summary>One fixed step: move bodies, push them out of solids, then send contact messages.</summary>
        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            var bodies = new List<Rigidbody2D>();
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is Rigidbody2D rb && !rb._destroyed) bodies.Add(rb);
                }
            }
            foreach (Rigidbody2D rb in bodies)
            {
                if (!rb.simulated || rb.bodyType == RigidbodyType2D.Static) { rb._force = Vector2.zero; continue; }
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    rb.velocity += gravity * rb.gravityScale * dt + rb._force / rb.mass * dt;
                }
                rb._force = Vector2.zero;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.velocity.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.velocity.y = 0;
                rb.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.bodyType == RigidbodyType2D.Dynamic) PushOut(rb, colliders, dt);
            }
            SendContacts(colliders);
        }

        /// <summary>Bodies joined by an enabled joint without enableCollision do not collide.</summary>
        static bool Jointed(Rigidbody2D a, Rigidbody2D b)
        {
            if (a == null || b == null) return false;
            foreach (Rigidbody2D self in new[] { a, b })
            {
                Rigidbody2D other = self == a ? b : a;
                foreach (Component c in self.gameObject._components)
                {
                    if (c is Joint2D j && j._enabled && !j._destroyed && !j.enableCollision && j.connectedBody == other) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the dynamic body being stepped moves, and it moves out of the whole overlap even
        /// when the other body is dynamic too, whereas Unity shares such a correction between the
        /// two bodies by mass.
        /// </summary>
        static void PushOut(Rigidbody2D rb, List<Collider2D> colliders, float dt)
        {
            foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
            {
                foreach (Collider2D other in colliders)
                {
                    if (other.isTrigger || other.attachedRigidbody == rb || _ignored.Contains((own, other)) || Jointed(rb, other.attachedRigidbody)) continue;
                    Bounds a = own.bounds, b = other.bounds;
                    float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
                    float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
                    if (ox <= 0 || oy <= 0) continue;
                    if (ox < oy)
                    {
                        float dir = a.center.x < b.center.x ? -1 : 1;
                        rb.transform.position += new Vector3(dir * ox, 0, 0);
                        if (rb.velocity.x * dir < 0) rb.velocity.x = 0;
                    }
                    else
                    {
                        float dir = a.center.y < b.center.y ? -1 : 1;
                        rb.transform.position += new Vector3(0, dir * oy, 0);
                        if (rb.velocity.y * dir < 0) rb.velocity.y = 0;
                        if (dir > 0) Rub(rb, own, other, dt);
                    }
                }
            }
        }

        /// <summary>
        /// A body resting on a collider loses horizontal speed relative to it by
        /// μ·|gravity|·gravityScale·dt, never past zero; μ is the geometric mean of the two materials.
        /// </summary>
        static void Rub(Rigidbody2D rb, Collider2D own, Collider2D other, float dt)
        {
            Rigidbody2D under = other.attachedRigidbody;
            float ground = under != null ? under.velocity.x : 0;
            float slip = rb.velocity.x - ground;
            float loss = (float)Math.Sqrt(Friction(own) * Friction(other)) * gravity.magnitude * rb.gravityScale * dt;
            rb.velocity.x = ground + Math.Sign(slip) * Math.Max(Math.Abs(slip) - loss, 0);
        }

        /// <summary>The collider's material, else its body's, else the engine's default.</summary>
        static float Friction(Collider2D c)
        {
            PhysicsMaterial2D material = c.sharedMaterial;
            if (material == null && c.attachedRigidbody != null) material = c.attachedRigidbody.sharedMaterial;
            return material != null ? material.friction : DefaultFriction;
        }

        static void SendContacts(List<Collider2D> colliders)
        {
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D rbA = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (rbA != null && rbA == rbB) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger ? (rbA == null && rbB == null) : (!Moves(rbA) && !Moves(rbB))) continue;
                    if (!trigger && (_ignored.Contains((a, b)) || Jointed(rbA, rbB))) continue;
                    if (Touching(a.bounds, b.bounds, trigger ? 0f : ContactSkin)) now[(a, b)] = trigger;
                }
            }
            foreach (var pair in now)
            {
                bool stay = _contacts.ContainsKey(pair.Key);
                Dispatch(pair.Key.Item1, pair.Key.Item2, pair.Value, stay ? "Stay" : "Enter");
            }
            foreach (var pair in _contacts)
            {
                if (now.ContainsKey(pair.Key)) continue;
                // No Exit is sent for a pair whose collider was destroyed, whereas in Unity, with
                // Physics2D.callbacksOnDisable on by default, exit callbacks do fire when a
                // collider is destroyed.
                if (pair.Key.Item1._destroyed || pair.Key.Item2._destroyed) continue;
                Dispatch(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
            }
            _contacts = now;
        }

        static bool Touching(Bounds a, Bounds b, float skin)
        {
            return a.min.x < b.max.x + skin && b.min.x < a.max.x + skin && a.min.y < b.max.y + skin && b.min.y < a.max.y + skin;
        }

        static void Dispatch(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase + "2D", b);
                Deliver(b, "OnTrigger" + phase + "2D", a);
                return;
            }
            Bounds ba = a.bounds, bb = b.bounds;
            Vector2 point = new Vector2(
                (Math.Max(ba.min.x, bb.min.x) + Math.Min(ba.max.x, bb.max.x)) / 2,
                (Math.Max(ba.min.y, bb.min.y) + Math.Min(ba.max.y, bb.max.y)) / 2);
            Deliver(a, "OnCollision" + phase + "2D", MakeCollision(a, b, point));
            Deliver(b, "OnCollision" + phase + "2D", MakeCollision(b, a, point));
        }

        static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 point)
        {
            Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            // Gives one contact at the middle of the overlap, and its normal stays zero, whereas
            // Unity reports the actual contact points, each with its surface normal.
            return new Collision2D
            {
                collider = other,
                otherCollider = self,
                rigidbody = ro,
                contacts = new[] { new ContactPoint2D { point = point } },
                relativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero)
            };
        }

        /// <summary>To the collider's GameObject, and to its Rigidbody2D's when that is another.</summary>
        static void Deliver(Collider2D self, string message, object value)
        {
            if (self._destroyed) return;
            self.gameObject.SendMessage(message, value);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, value);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // A mask of -1, used here and in the overload below, takes every layer, including
            // Ignore Raycast, whereas Unity's default mask, Physics2D.DefaultRaycastLayers, leaves
            // that layer out.
            return Raycast(origin, direction, float.PositiveInfinity, -1);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, -1);
        }

        /// <summary>The nearest enabled collider on a layer in the mask; an origin inside one hits at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float tMin = 0f, tMax = distance;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref tMin, ref tMax)) continue;
                if (!Slab(origin.y, d.y, b.min.y, b.max.y, ref tMin, ref tMax)) continue;
                if (tMin < bestDistance)
                {
                    bestDistance = tMin;
                    // The normal is always the reversed ray direction, whereas Unity gives the
                    // normal of the face that was hit.
                    best = new RaycastHit2D { collider = c, distance = tMin, point = origin + d * tMin, normal = -d };
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
