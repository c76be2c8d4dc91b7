// Stand-in for Unity's engine (not Unity itself): plain 2D physics. Bodies integrate forces and
// impulses, joints hold their offset, circles and edges report contacts and rest on each other
// without bouncing, and rays hit circles and edges.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        Vector2 linearVelocity;
        float spin;
        public float mass = 1;
        public bool isKinematic;
        public bool simulated = true;
        [NonSerialized] internal bool sleeping;
        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal float torque;

        public Vector2 velocity { get => linearVelocity; set { linearVelocity = value; sleeping = false; } }
        public float angularVelocity { get => spin; set { spin = value; sleeping = false; } }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        internal bool IsDynamic => simulated && !isKinematic && !destroyed && gameObject.activeInHierarchy;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            sleeping = false;
            if (mode == ForceMode2D.Impulse)
                linearVelocity += force / mass;
            else
                this.force += force;
        }

        public void AddTorque(float torque)
        {
            sleeping = false;
            this.torque += torque;
        }

        public void Sleep()
        {
            sleeping = true;
            linearVelocity = Vector2.zero;
            spin = 0;
            force = Vector2.zero;
            torque = 0;
        }

        /// <summary>
        /// Unlike Unity, no gravity or drag is applied here, so bodies fall only under forces added
        /// by callers. Torque is divided by mass, whereas Unity divides it by the body's rotational
        /// inertia. A sleeping body keeps any forces added while it slept out of its velocity,
        /// because they are cleared before it would move.
        /// </summary>
        internal void Integrate(float step)
        {
            if (simulated && !isKinematic && !sleeping)
            {
                linearVelocity += force / mass * step;
                spin += torque / mass * step;
            }
            force = Vector2.zero;
            torque = 0;
            if (sleeping || !simulated)
                return;
            position += linearVelocity * step;
            transform.localAngle += spin * step;
        }
    }

    /// <summary>
    /// Unity's Joint2D is an abstract base that only its concrete joints derive from. This stub can
    /// be added directly. While enabled with a connected body, Physics2D.Step pins the body at the
    /// offset it had when joined and copies the connected body's velocity, with no springs, limits
    /// or breaking.
    /// </summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        [NonSerialized] internal Rigidbody2D joinedTo;
        [NonSerialized] internal Vector2 offset;
    }

    /// <summary>
    /// Unlike Unity's effectors, this empty class applies no forces. Colliders marked
    /// usedByEffector are treated like any other.
    /// </summary>
    public class Effector2D : Behaviour
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public bool enabled;
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;

        public int GetContacts(ContactPoint2D[] results)
        {
            int count = Math.Min(results.Length, contacts.Length);
            Array.Copy(contacts, results, count);
            return count;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public bool usedByEffector;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public int GetContacts(ContactPoint2D[] results)
        {
            var points = Physics2D.contacts.Where(c => c.Value.collider == this || c.Value.otherCollider == this)
                .Select(c => c.Value).ToArray();
            int count = Math.Min(results.Length, points.Length);
            Array.Copy(points, results, count);
            return count;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var scale = transform.LossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal IEnumerable<(Vector2, Vector2)> WorldSegments()
        {
            for (int i = 0; i + 1 < points.Length; i++)
                yield return (transform.TransformPoint(points[i]), transform.TransformPoint(points[i + 1]));
        }
    }

    public static class Physics2D
    {
        const float Skin = 0.05f;
        /// <summary>
        /// Unity takes friction and bounce from each collider's PhysicsMaterial2D. Here every solid
        /// contact uses this one friction factor and never bounces.
        /// </summary>
        const float Friction = 0.1f;

        /// <summary>The touching pairs, keyed by collider pair, each with one contact point.</summary>
        internal static readonly Dictionary<(Collider2D, Collider2D), ContactPoint2D> contacts = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();

        internal static void Step(float step)
        {
            foreach (var body in World.Find<Rigidbody2D>().ToList())
                body.Integrate(step);

            foreach (var joint in World.Find<Joint2D>().ToList())
            {
                var body = joint.GetComponent<Rigidbody2D>();
                if (!joint.enabled || joint.connectedBody == null || body == null)
                {
                    joint.joinedTo = null;
                    continue;
                }
                if (joint.joinedTo != joint.connectedBody)
                {
                    joint.joinedTo = joint.connectedBody;
                    joint.offset = body.position - joint.connectedBody.position;
                }
                body.position = joint.connectedBody.position + joint.offset;
                body.velocity = joint.connectedBody.velocity;
            }

            // A collider scaled to nothing has no shape and touches nothing.
            var colliders = World.Find<Collider2D>().Where(c => c.enabled && !(c is CircleCollider2D circle && circle.WorldRadius == 0)).ToList();
            var touching = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();
            var entered = new List<(Collider2D, Collider2D, ContactPoint2D, Vector2)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    var bodyA = a.attachedRigidbody;
                    var bodyB = b.attachedRigidbody;
                    if ((bodyA != null && !bodyA.simulated) || (bodyB != null && !bodyB.simulated))
                        continue;
                    if (!(bodyA != null && bodyA.IsDynamic) && !(bodyB != null && bodyB.IsDynamic))
                        continue;
                    if (bodyA != null && bodyA == bodyB)
                        continue;
                    if (!Overlap(a, b, out var normal, out var penetration, out var point))
                        continue;
                    var key = (a, b);
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool was = contacts.ContainsKey(key);
                    if (penetration <= 0 && (trigger || !was || penetration < -Skin))
                        continue;
                    var contact = new ContactPoint2D { point = point, enabled = true, collider = a, otherCollider = b };
                    touching[key] = contact;
                    var relative = Velocity(bodyB) - Velocity(bodyA);
                    if (!was)
                        entered.Add((a, b, contact, relative));
                    if (!trigger)
                        Resolve(bodyA, bodyB, normal, penetration);
                }
            }

            var exited = contacts.Keys.Where(k => !touching.ContainsKey(k)).ToList();
            contacts.Clear();
            foreach (var pair in touching)
                contacts[pair.Key] = pair.Value;

            foreach (var (a, b, contact, relative) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter2D", b);
                    Notify(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Notify(a, "OnCollisionEnter2D", Collision(b, a, -relative, contact));
                    Notify(b, "OnCollisionEnter2D", Collision(a, b, relative, contact));
                }
            }
            foreach (var (a, b) in exited.Where(k => k.Item1 != null && k.Item2 != null))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerExit2D", b);
                    Notify(b, "OnTriggerExit2D", a);
                }
                else
                {
                    Notify(a, "OnCollisionExit2D", Collision(b, a, Vector2.zero, default));
                    Notify(b, "OnCollisionExit2D", Collision(a, b, Vector2.zero, default));
                }
            }
        }

        static Vector2 Velocity(Rigidbody2D body) => body != null ? body.velocity : Vector2.zero;

        static Collision2D Collision(Collider2D other, Collider2D self, Vector2 relativeVelocity, ContactPoint2D contact) => new Collision2D
        {
            collider = other,
            rigidbody = other.attachedRigidbody,
            otherRigidbody = self.attachedRigidbody,
            relativeVelocity = relativeVelocity,
            contacts = contact.enabled ? new[] { contact } : new ContactPoint2D[0]
        };

        /// <summary>Sends a contact message to the collider's object and to its body's, if that is another.</summary>
        static void Notify(Collider2D collider, string message, object argument)
        {
            if (collider.destroyed)
                return;
            collider.gameObject.SendMessage(message, argument);
            var body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
                body.gameObject.SendMessage(message, argument);
        }

        /// <summary>Inelastic along the normal (no bounce), with some friction along the surface.</summary>
        static void Resolve(Rigidbody2D bodyA, Rigidbody2D bodyB, Vector2 normal, float penetration)
        {
            float inverseA = bodyA != null && bodyA.IsDynamic ? 1 / bodyA.mass : 0;
            float inverseB = bodyB != null && bodyB.IsDynamic ? 1 / bodyB.mass : 0;
            float total = inverseA + inverseB;
            if (total == 0)
                return;
            if (penetration > 0)
            {
                if (inverseA > 0)
                    bodyA.position -= normal * (penetration * inverseA / total);
                if (inverseB > 0)
                    bodyB.position += normal * (penetration * inverseB / total);
            }
            var relative = Velocity(bodyA) - Velocity(bodyB);
            float approach = Vector2.Dot(relative, normal);
            if (approach <= 0)
                return;
            var tangent = new Vector2(-normal.y, normal.x);
            var impulse = normal * (approach / total) + tangent * (Vector2.Dot(relative, tangent) * Friction / total);
            if (inverseA > 0)
                bodyA.velocity -= impulse * inverseA;
            if (inverseB > 0)
                bodyB.velocity += impulse * inverseB;
        }

        /// <summary>Normal from a to b, penetration depth (negative when apart) and a contact point.</summary>
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float penetration, out Vector2 point)
        {
            normal = Vector2.zero;
            penetration = 0;
            point = Vector2.zero;
            if (a is CircleCollider2D circleA && b is CircleCollider2D circleB)
            {
                Vector2 centreA = a.transform.position, centreB = b.transform.position;
                var delta = centreB - centreA;
                float distance = delta.magnitude;
                normal = distance > 1e-6f ? delta / distance : Vector2.right;
                penetration = circleA.WorldRadius + circleB.WorldRadius - distance;
                point = centreA + normal * circleA.WorldRadius;
                return true;
            }
            bool flipped = a is EdgeCollider2D;
            var circle = (flipped ? b : a) as CircleCollider2D;
            var edge = (flipped ? a : b) as EdgeCollider2D;
            if (circle == null || edge == null)
                return false;
            Vector2 centre = circle.transform.position;
            float best = float.MaxValue;
            foreach (var (start, end) in edge.WorldSegments())
            {
                var closest = ClosestPoint(start, end, centre);
                float distance = (closest - centre).magnitude;
                if (distance < best)
                {
                    best = distance;
                    point = closest;
                }
            }
            if (best == float.MaxValue)
                return false;
            normal = best > 1e-6f ? (point - centre) / best : Vector2.right;
            if (flipped)
                normal = -normal;
            penetration = circle.WorldRadius - best;
            return true;
        }

        static Vector2 ClosestPoint(Vector2 start, Vector2 end, Vector2 point)
        {
            var segment = end - start;
            float length = segment.sqrMagnitude;
            float t = length > 0 ? Mathf.Clamp01(Vector2.Dot(point - start, segment) / length) : 0;
            return start + segment * t;
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var collider in World.Find<Collider2D>().Where(c => c.enabled))
            {
                float? hit = collider switch
                {
                    CircleCollider2D circle => RayCircle(origin, direction, circle.transform.position, circle.WorldRadius),
                    EdgeCollider2D edge => edge.WorldSegments().Select(s => RaySegment(origin, direction, s.Item1, s.Item2))
                        .Where(t => t.HasValue).Min(),
                    _ => null
                };
                if (hit.HasValue && hit.Value <= distance)
                    hits.Add(new RaycastHit2D { collider = collider, distance = hit.Value, point = origin + direction * hit.Value });
            }
            var nearest = hits.OrderBy(h => h.distance).Take(results.Length).ToArray();
            Array.Copy(nearest, results, nearest.Length);
            return nearest.Length;
        }

        static float? RayCircle(Vector2 origin, Vector2 direction, Vector2 centre, float radius)
        {
            var m = origin - centre;
            float b = Vector2.Dot(m, direction);
            float c = m.sqrMagnitude - radius * radius;
            if (c <= 0)
                return 0;
            float discriminant = b * b - c;
            if (b > 0 || discriminant < 0)
                return null;
            return -b - Mathf.Sqrt(discriminant);
        }

        static float? RaySegment(Vector2 origin, Vector2 direction, Vector2 start, Vector2 end)
        {
            var segment = end - start;
            float denominator = direction.x * segment.y - direction.y * segment.x;
            if (Math.Abs(denominator) < 1e-9f)
                return null;
            var offset = start - origin;
            float t = (offset.x * segment.y - offset.y * segment.x) / denominator;
            float s = (offset.x * direction.y - offset.y * direction.x) / denominator;
            return t >= 0 && s >= 0 && s <= 1 ? t : (float?)null;
        }
    }
}
