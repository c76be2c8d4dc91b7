/*
 * Each frame, turns this object's up axis against the parent Rigidbody2D's velocity.
 */
using UnityEngine;

public class AlignToVelocity : MonoBehaviour
{
  Rigidbody2D rigidBody;

  void Start()
  {
    rigidBody = GetComponentInParent<Rigidbody2D>();
  }

  void Update()
  {
    if (rigidBody == null)
    {
      return;
    }

    transform.up = -rigidBody.velocity;
  }
}
