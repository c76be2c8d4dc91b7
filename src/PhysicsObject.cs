using UnityEngine;

/// <summary>
/// Base class for objects which interact with physics engine
/// </summary>
public abstract class PhysicsObject : MonoBehaviour
{
    /// <summary>
    /// Raised with a strength bucket derived from impact speed.
    /// </summary>
    public event CollisionEvent OnCollision = null;
    public event TriggerCollisionEvent OnTriggerCollision = null;

    public bool IsSoft;
    public bool IsGas;
    
    /// <summary>
    /// The rigidbody of the object
    /// </summary>
    protected Rigidbody2D body;
    /// <summary>
    /// PhysicsObject.Body property. Got only.
    /// </summary>
    public Rigidbody2D Body { get { return body; } }

    /// <summary>
    /// Class which specifies some game constants
    /// </summary>
    private class Constants
    {
        public const float HitVelocitySoft = 0.5f;
        public const float HitVelocityNormal = 16;
        public const float HitVelocityHard = 30;
    }

    public enum CollisionStrength
    {
        None, Soft, Normal, Hard
    }

    /// <summary>
    /// Actual collision event
    /// </summary>
    /// <param name="collision">Collision information</param>
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // Buckets by relative speed: below 0.5 None, below 16 Soft, below 30 Normal, otherwise
        // Hard.
        CollisionStrength strength = CollisionStrength.None;

        if (collision.relativeVelocity.magnitude >= Constants.HitVelocitySoft)
        {
            if (collision.relativeVelocity.magnitude < Constants.HitVelocityNormal)
            {
                strength = CollisionStrength.Soft;
            }
            else if (collision.relativeVelocity.magnitude < Constants.HitVelocityHard)
            {
                strength = CollisionStrength.Normal;
            }
            else
            {
                strength = CollisionStrength.Hard;
            }
        }

        if (OnCollision != null)
            OnCollision(collision, strength);
    }

    /// <summary>
    /// Collision event fired when object is trigger
    /// </summary>
    /// <param name="collider">Collider of the object which entered the trigger</param>
    protected void OnTriggerEnter2D(Collider2D collider)
    {
        // Trigger strength uses this object's own speed, so a missing body cannot be rated.
        if (body == null)
            return;

        // Ignores colliders that feed an effector, so effector areas do not count as hits.
        if (collider.usedByEffector)
            return;

        CollisionStrength strength = CollisionStrength.None;

        float magnitude = body.velocity.magnitude;

        // Uses a strict greater-than here, so a speed of exactly 0.5 stays None, unlike the
        // collision path.
        if (magnitude > Constants.HitVelocitySoft)
        {
            if (magnitude < Constants.HitVelocityNormal)
            {
                strength = CollisionStrength.Soft;
            }
            else if (magnitude < Constants.HitVelocityHard)
            {
                strength = CollisionStrength.Normal;
            }
            else
            {
                strength = CollisionStrength.Hard;
            }
        }

        if (OnTriggerCollision != null)
            OnTriggerCollision(collider, strength);
    }
}
