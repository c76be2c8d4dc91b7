/*
 * Resizes a circle collider each frame according to the speed of the nearest Rigidbody2D on this
 * object or a parent: full radius above squared speed 60, three quarters above 50, and zero below
 * that.
 */
using UnityEngine;

public class HighVelocityCollider : MonoBehaviour
{
    private CircleCollider2D circleCollider;
    private Rigidbody2D parentBody;
    private float initialRadius;

    private void Start()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        parentBody = GetComponentInParent<Rigidbody2D>();
        initialRadius = circleCollider.radius;
    }

    private void Update()
    {
        // Squared speeds of 60 and 50 are about 7.75 and 7.07 units per second, so a body moving
        // at 7.5 gets 0.75 of the radius.
        if (parentBody.velocity.sqrMagnitude > 60f)
            circleCollider.radius = initialRadius;
        else if (parentBody.velocity.sqrMagnitude > 50f)
            circleCollider.radius = initialRadius * 0.75f;
        else
            circleCollider.radius = 0;
    }
}
