/*
 * Pulls a 2D rigidbody toward each GravitySource within range on every physics step, and damps the
 * body when it is slow. Start caches all sources in the scene and gives each one an empty contact
 * list. The collision enter and exit callbacks keep those lists current, and
 * ApplyAllGravitationalForces reads them to choose full pull, reduced pull, damping or sleep.
 * FixedUpdate also tracks how long the speed stays low to set IsStationary. It resets
 * CurrentGravitySource, which then ends up as the last in-range source visited in that step.
 */
using UnityEngine;
using System.Collections.Generic;

public class AffectedByGravity : PhysicsObject
{
    public class Constants
    {
        public const float GravitationalConstant = 17f;
        public const float StationaryVelocityThreshold = 0.25f;
        public const float StationaryTimeRequirement = 0.75f;
        public const float MinimumDistanceSquared = 4f;
    }

    public float Mass = 0;

    public bool IsStationary { get; protected set; }
    public GravitySource CurrentGravitySource { get; protected set; }
    

    private GravitySource[] gravitySources;
    /// <summary>
    /// Maps each source to the colliders of it that are currently touching this body; an empty list
    /// means no contact.
    /// </summary>
    private Dictionary<GravitySource, List<Collider2D>> contacts = new Dictionary<GravitySource, List<Collider2D>>();
    private float stationaryTime;
   

    private void Start()
    {
        gravitySources = FindObjectsOfType<GravitySource>();
        body = GetComponent<Rigidbody2D>();

        foreach (var source in gravitySources)
            contacts.Add(source, new List<Collider2D>());

        // Starting above the 0.75 requirement makes a body that starts slow count as stationary
        // from its first step; a faster first step resets the value to 0.
        stationaryTime = 2f;
    }

    private void FixedUpdate()
    {
        float velocity = body.velocity.magnitude;
        // Counts consecutive slow time, and one step at 0.25 or faster resets it; with 0.02 s
        // steps it takes 38 slow steps (0.76 s) to exceed 0.75.
        if (velocity < Constants.StationaryVelocityThreshold)
            stationaryTime += Time.deltaTime;
        else
            stationaryTime = 0;
        IsStationary = stationaryTime > Constants.StationaryTimeRequirement;

        CurrentGravitySource = null;
        if (gravitySources != null && contacts != null)
            ApplyAllGravitationalForces();

        // Extra spin damping for slow bodies: below 0.25 the angular velocity drops to a third
        // each step, otherwise to three quarters, so a spin of 1.6 becomes 1.2.
        if (velocity < 2f && Mathf.Abs(body.angularVelocity) < 2f)
        {
            if (Mathf.Abs(body.angularVelocity) < 0.25f)
                body.angularVelocity *= 0.33f;
            else
                body.angularVelocity *= 0.75f;
        }

        // Stationary bodies lose a quarter of both linear and angular speed each step, on top of
        // the damping above.
        if (IsStationary)
        {
            body.velocity *= 0.75f;
            body.angularVelocity *= 0.75f;
        }
    }

    /// <summary>
    /// Visits sources in the order they were found at Start and skips any source whose squared
    /// distance exceeds its squared MaxRange, so no square root is needed.
    /// </summary>
    private void ApplyAllGravitationalForces()
    {
        for (int i = 0; i < gravitySources.Length; i++)
        {
            
            var source = gravitySources[i];
            Vector3 delta = transform.position - source.transform.position;
            float distanceSquared = delta.sqrMagnitude;
            if (distanceSquared > source.RangeSquared)
                continue;

            CurrentGravitySource = source;

            // Adds a list for an in-range source that is missing from the dictionary, so the
            // indexing below cannot fail.
            if (!contacts.ContainsKey(source))
                contacts.Add(source, new List<Collider2D>());

            // While touching the source, a body slower than 0.2 is put to sleep and the loop ends,
            // so later sources give no force this step; a faster body gets 30% of the pull.
            if (contacts[source].Count > 0)
            {
                if (body.velocity.magnitude < 0.2f)
                {
                    body.Sleep();
                    return;
                }

                ApplyGravitationalForce(source, 0.3f);
            }
            else if (distanceSquared < 0.5f)
            {
                body.angularVelocity *= 0.8f;
                body.velocity *= 0.8f;
            }
            else
            {
                ApplyGravitationalForce(source);
            }
                
        }
    }

    /// <summary>
    /// Records each collider of a GravitySource that the body touches, without duplicates; the
    /// count of that list is what ApplyAllGravitationalForces treats as contact.
    /// </summary>
    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);

        var source = collision.gameObject.GetComponent<GravitySource>();
        if (source == null)
            return;

        if (!contacts[source].Contains(collision.collider))
            contacts[source].Add(collision.collider);
    }

    /// <summary>
    /// Removes the collider when contact ends, so reduced pull and sleep stop applying for that
    /// source once its list is empty.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        var source = collision.gameObject.GetComponent<GravitySource>();
        if (source == null)
            return;

        if (contacts[source].Contains(collision.collider))
            contacts[source].Remove(collision.collider);
    }

    /// <summary>
    /// The force comes from PhysicsHelper and is scaled by forceMultiplier, which is 1 for full
    /// pull and 0.3 while in contact.
    /// </summary>
    private void ApplyGravitationalForce(GravitySource gravitySource, float forceMultiplier = 1)
    {
        Vector3 gravityForce = PhysicsHelper
            .CalculateGravitationalForce(this, gravitySource) * forceMultiplier;

        body.AddForce(gravityForce);
    }

    
}
