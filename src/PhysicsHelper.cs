/*
 * Static physics helpers. The first computes an inverse-square pull from a GravitySource on an
 * AffectedByGravity body, and returns zero inside the source's minimum range. Two overloads
 * average the enabled contact points of a collision or a collider. The last checks whether a
 * velocity has a positive component toward a target.
 */
using UnityEngine;

public class PhysicsHelper
{
    /// <summary>
    /// Shared scratch array used only by the Collision2D overload. At most four contacts are read
    /// per call.
    /// </summary>
    private static ContactPoint2D[] contactBuffer = new ContactPoint2D[4];

    public static Vector3 CalculateGravitationalForce(AffectedByGravity affectedObject, GravitySource gravitySource)
    {
        Vector3 direction = (gravitySource.transform.position - affectedObject.transform.position);
        float distanceSquared = direction.sqrMagnitude;
        Vector3 directionNormalized = direction.normalized;
        
        // This check runs before the clamp below, so bodies inside MinRange get no pull at all.
        if (distanceSquared < gravitySource.MinRangeSquared)
            return Vector3.zero;
            
        // Distances closer than the minimum are treated as exactly the minimum, which caps the
        // force.
        if (distanceSquared < AffectedByGravity.Constants.MinimumDistanceSquared)
            distanceSquared = AffectedByGravity.Constants.MinimumDistanceSquared;

        // The force is G·m1·m2 / (0.01 + d²) along the unit direction toward the source. For
        // example, d² = 4 divides by 4.01.
        return AffectedByGravity.Constants.GravitationalConstant * (affectedObject.Mass * gravitySource.Mass) / (0.01f + distanceSquared) *
            directionNormalized;
    }
    
    public static Vector3 CalculateContactPoint(Collision2D collision)
    {
        // Example: enabled contacts at (0,0) and (2,4) average to (1,2,0). Disabled contacts are
        // skipped.
        int contactCount = collision.GetContacts(contactBuffer);

        float x = 0;
        float y = 0;
        float n = 0;

        for (int i = 0; i < contactCount; i++)
        {
            ContactPoint2D contact = contactBuffer[i];
            if (!contact.enabled)
                continue;

            x += contact.point.x;
            y += contact.point.y;
            n += 1;
        }

        // When no contact is enabled, or there are none, the result falls back to the collision's
        // transform position.
        if (n == 0)
            return collision.transform.position;

        x /= n;
        y /= n;

        return new Vector3(x, y, 0);
    }

    public static Vector3 CalculateContactPoint(Collider2D collider)
    {
        // This overload fills its own local four-slot array rather than the shared static one.
        ContactPoint2D[] contactBuffer = new ContactPoint2D[4];

        int contactCount = collider.GetContacts(contactBuffer);

        float x = 0;
        float y = 0;
        float n = 0;

        for (int i = 0; i < contactCount; i++)
        {
            ContactPoint2D contact = contactBuffer[i];
            if (!contact.enabled)
                continue;

            x += contact.point.x;
            y += contact.point.y;
            n += 1;
        }

        if (n == 0)
            return collider.transform.position;

        x /= n;
        y /= n;

        return new Vector3(x, y, 0);
    }

    public static bool isMovingTowards(Vector3 target, Vector3 source, Vector3 velocity)
    {
        // A zero or perpendicular velocity gives a dot product of 0, so it returns false.
        return Vector3.Dot((target - source), velocity) > 0;
    }
}
