/*
 * Offsets this object from its parent along the parent body's velocity, or along VelocityOverride.
 * The distance is Radius scaled by speed up to 5, so speed 2.5 gives half Radius. Below
 * MinVelocity it stays where it is.
 */
using UnityEngine;

public class LookAtVelocity : MonoBehaviour
{
    public float Radius;
    public float MinVelocity;
    public bool UseOverride;
    public Vector2 VelocityOverride;

    private Rigidbody2D body;

    void Start()
    {
        body = GetComponentInParent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        var velocity = UseOverride ? VelocityOverride : body.velocity;
        if (velocity.magnitude < MinVelocity) return;

        var direction = new Vector3(velocity.normalized.x, velocity.normalized.y);
        var speed = Mathf.Clamp01(velocity.magnitude / 5);
        transform.position = Vector3.Lerp(transform.position, transform.parent.position + direction * speed * Radius, 0.75f);
    }
}
