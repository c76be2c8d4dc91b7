/*
 * Puts a temporary bump graphic at the point where its parent PhysicsObject takes a hard
 * collision. Start subscribes to that object's collisions if one exists, and OnDestroy
 * unsubscribes. CreateBump places and orients the bump, then plays an optional effect. A coroutine
 * later shrinks and fades the bump and returns it to the pool. The hasBump flag allows only one
 * bump at a time until that coroutine finishes.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class BumpSpawner : MonoBehaviour {
	private class Constants {
		public const float BumpVelocityThreshold = 17.5f;
		public const float BumpLifetime = 9.5f;
	}

	public GameObject Bump;
	public GameObject Effect;

	private PhysicsObject physicsObject;
	private bool hasBump;

	private void Start() {
		physicsObject = GetComponentInParent<PhysicsObject>();
		if (physicsObject != null) {
			physicsObject.OnCollision += PhysicsObject_OnCollision;
		}
	}

	private void OnDestroy() {
		if (physicsObject != null) {
			physicsObject.OnCollision -= PhysicsObject_OnCollision;
		}
	}

	private void PhysicsObject_OnCollision(Collision2D collision, PhysicsObject.CollisionStrength strength) {
		// A second collision is ignored while a bump is still showing.
		if (hasBump) {
			return;
		}

		CreateBump(collision, strength);
	}

	private void CreateEffect(Collision2D collision, PhysicsObject.CollisionStrength strength) {
		if (Effect != null) {
			var point = new Vector3(
					collision.contacts.Average(c => c.point.x),
					collision.contacts.Average(c => c.point.y),
					0);
			this.PoolInstantiate(Effect, point, Quaternion.identity, null);
		}
	}

	private void CreateBump(Collision2D collision, PhysicsObject.CollisionStrength strength) {
		if (strength != PhysicsObject.CollisionStrength.Hard) {
			return;
		}

		// An empty contact list would make the average below divide by zero.
		if (collision.contacts.Length == 0) {
			return;
		}

		float x = 0, y = 0;
		for (var i = 0; i < collision.contacts.Length; i++) {
			x += collision.contacts[i].point.x;
			y += collision.contacts[i].point.y;
		}

		// The average of all contact points, e.g. contacts (2,0) and (4,2) give (3,1).
		var average = new Vector2(x, y) / collision.contacts.Length;
		var bump = this.PoolInstantiate(Bump, average, Quaternion.identity, transform);
		bump.transform.position = average;
		// Points the bump's +x axis from this object's centre toward the contact, so it faces
		// outward.
		bump.transform.right = bump.transform.position - transform.position;
		bump.GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
		hasBump = true;
		
		CreateEffect(collision, strength);
		StartCoroutine(DestroyBumpAfterDelay(bump));
	}

	private IEnumerator DestroyBumpAfterDelay(GameObject bump) {
		yield return new WaitForSeconds(Constants.BumpLifetime);
		var renderer = bump.GetComponent<SVGImporter.SVGRenderer>();
		// After the 9.5 s wait, scale and alpha step down by 0.1 every 0.02 s, about ten steps.
		// Only then is hasBump cleared, which allows a new bump.
		for (var multiplier = 1f; multiplier > 0; multiplier -= .1f) {
			bump.transform.localScale = new Vector3(multiplier, multiplier);
			renderer.color = new Color(1, 1, 1, multiplier);
			yield return new WaitForSeconds(.02f);
		}
		hasBump = false;
		this.PoolDestroy(bump);
	}
}
