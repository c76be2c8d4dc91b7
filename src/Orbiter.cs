/*
 * Moves its object on a circle around a GravitySource by setting its position directly each frame,
 * until any collision stops it for good. Start takes the radius and the starting angle from the
 * current offset and turns the linear OrbitingVelocity into an angular rate.
 */
using UnityEngine;

public class Orbiter : MonoBehaviour
{
    public GravitySource ObjectToOrbit;
    public float OrbitingVelocity;

    private float phi = 0;
    private float angularVelocity;
    private bool lostOrbit;
    private float orbitHeight;
    

    private void Start()
    {
        if (ObjectToOrbit == null)
        {
            enabled = false;
            return;
        }

        lostOrbit = false;
        orbitHeight = (transform.position - ObjectToOrbit.transform.position).magnitude;
        // A radius within 0.5 of the source's MaxRange is snapped to it, so a radius of 9.7 with a
        // MaxRange of 10 becomes 10.
        if (Mathf.Abs(orbitHeight - ObjectToOrbit.MaxRange) < 0.5f)
            orbitHeight = ObjectToOrbit.MaxRange;
        // Angular speed in radians per second is linear speed divided by radius: a speed of 3 at a
        // radius of 10 gives 0.3.
        angularVelocity = OrbitingVelocity / orbitHeight;
        phi = GeometryHelper.AngleInRadians(ObjectToOrbit.transform.position, transform.position);
    }

    private void Update()
    {
        if (ObjectToOrbit == null)
        {
            enabled = false;
            return;
        }

        if (lostOrbit)
            return;

        phi += Time.deltaTime * angularVelocity;
        // Keeps phi between 0 and 2π; the second check handles a negative OrbitingVelocity.
        if (phi > 2f * Mathf.PI)
            phi -= 2f * Mathf.PI;
        if (phi < 0f)
            phi += 2f * Mathf.PI;
        SetPosition(phi);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        lostOrbit = true;
    }

    /// <summary>
    /// Adds the offset to the source's current position, so the orbit follows the source if it
    /// moves.
    /// </summary>
    private void SetPosition(float alpha)
    {
        float x = Mathf.Cos(alpha) * orbitHeight;
        float y = Mathf.Sin(alpha) * orbitHeight;
        transform.position = ObjectToOrbit.transform.position + new Vector3(x, y);
    }
}
