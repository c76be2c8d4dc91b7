/*
 * Delegates for collision and trigger callbacks carrying the collision's strength.
 */
using UnityEngine;

public delegate void CollisionEvent(Collision2D collision, PhysicsObject.CollisionStrength strength);

public delegate void TriggerCollisionEvent(Collider2D collider, PhysicsObject.CollisionStrength strength);
