/*
 * Drives an astronaut that the player's ship can pick up and carry on a joint, and that a home
 * spacecraft collects once it drifts within range. Start caches components and subscribes to its
 * own collisions and to the ready-to-launch event. Update does three things in order, each able to
 * end the frame early: the home pickup check, the scream state, and a chatter cycle timed by
 * talkWait and talkDelay. Picking up wires the carrier's collisions to Carrier_OnCollision, and
 * Drop undoes that wiring. Drop also blocks new pickups until OnReadyToLaunch fires.
 */
using UnityEngine;

public class Astronaut : MonoBehaviour, ICanBeCarried {
	private class Constants {
		public const float ScreamVelocity = 15;
		public const float TalkWaitTime = 5f;
		public const float TalkDelayBetweenWords = 0.25f;
		public const int TalkCount = 3;
	}

	public GameObject GrabEffect;
	public AudioClip Scream;
	public AudioClip[] Talk;

	private PhysicsObject physics;
	private Joint2D joint;
	private GameObject carriedBy;
	private AudioSource audioSource;
	private ParticleSystem.EmissionModule sweat;
	private ParticleSystem radio;
	private Spacecraft home;
	private bool canBePickedUp;
	private bool isScreaming;
	private float screamStart;
	private float talkWait;
	private float talkDelay;
	private int talkCount;

	private void Start() {
		home = FindObjectOfType<Spacecraft>();
		physics = GetComponent<PhysicsObject>();
		joint = GetComponent<Joint2D>();
		audioSource = GetComponent<AudioSource>();
		sweat = GetComponent<ParticleSystem>().emission;
		radio = transform.Find("Radio").GetComponent<ParticleSystem>();
		// The first chatter burst starts after a random wait of 0 to 5 seconds instead of on the
		// first frame.
		talkWait = Random.Range(0, Constants.TalkWaitTime);
		radio.Stop();

		isScreaming = false;
		carriedBy = null;
		canBePickedUp = true;

		physics.OnCollision += Astronaut_OnCollision;
		EventManager.GlobalEvents.OnReadyToLaunch += GlobalEvents_OnReadyToLaunch;
	}

	private void OnDestroy() {
		if (carriedBy != null) {
			carriedBy.GetComponent<PhysicsObject>().OnCollision -= Carrier_OnCollision;
		}
		physics.OnCollision -= Astronaut_OnCollision;
		EventManager.GlobalEvents.OnReadyToLaunch -= GlobalEvents_OnReadyToLaunch;
	}

	private void Update() {
		var homeVector = home.transform.position - transform.position;
		// Once the home ship takes the astronaut, the rest of the frame is skipped, so there is no
		// screaming or chatter that frame.
		if (!home.IsBusy && homeVector.magnitude < home.Range) {
			home.PickUpAstronaut(transform);
			return;
		}

		var speed = physics.Body.velocity.magnitude;
		// Speeds above 15 start a scream, and speeds below 1 end it. Between those limits the
		// current state is kept. A new scream also needs the astronaut to be free and more than 2
		// s past the previous scream's start.
		if (speed > Constants.ScreamVelocity) {
			if (!isScreaming && carriedBy == null && Time.time - screamStart > 2f) {
				sweat.enabled = true;
				screamStart = Time.time;
				isScreaming = true;
				audioSource.PlayOneShot(Scream);
			}
		} else if (speed < 1f) {
			sweat.enabled = false;
			isScreaming = false;
		}

		if (isScreaming) {
			radio.Stop();
			return;
		}

		if (talkWait > 0) {
			talkWait -= Time.deltaTime;
			return;
		}

		if (talkDelay > 0) {
			talkDelay -= Time.deltaTime;
			return;
		}

		if (!radio.isPlaying) {
			radio.Play();
		}

		// Each pass that gets here plays one clip, then waits 0.25 s. With TalkCount 3, counts 1,
		// 2 and 3 play clips, and count 4 resets to 0, waits 5 s and stops the radio, so a burst
		// is three clips.
		talkCount++;
		if (talkCount > Constants.TalkCount) {
			talkWait = Constants.TalkWaitTime;
			talkCount = 0;
			radio.Stop();
		} else {
			talkDelay = Constants.TalkDelayBetweenWords;
			var index = Random.Range(0, Talk.Length);
			audioSource.PlayOneShot(Talk[index]);
		}
	}

	public void Drop() {
		if (carriedBy != null) {
			carriedBy.GetComponent<PhysicsObject>().OnCollision -= Carrier_OnCollision;
		}
		joint.enabled = false;
		joint.connectedBody = null;
		carriedBy = null;
		// Pickups stay blocked until GlobalEvents_OnReadyToLaunch sets the flag back.
		canBePickedUp = false;
	}

	private void GlobalEvents_OnReadyToLaunch() {
		canBePickedUp = true;
	}

	private void Carrier_OnCollision(Collision2D collision, PhysicsObject.CollisionStrength strength) {
		// The carrier's collisions can involve the attached astronaut itself, so those are
		// ignored. Only hard hits on the carrier cause a drop.
		if (carriedBy == null || collision.gameObject == gameObject || collision.otherRigidbody.gameObject == gameObject) {
			return;
		}
		if (strength == PhysicsObject.CollisionStrength.Hard) {
			Drop();
		}
	}

	private void Astronaut_OnCollision(Collision2D collision, PhysicsObject.CollisionStrength strength) {
		if (carriedBy != null) {
			// While carried, only a Normal-strength collision on the astronaut itself drops it.
			if (strength == PhysicsObject.CollisionStrength.Normal) { Drop(); }
		} else if (canBePickedUp && collision.gameObject.tag == "Player") {
			var player = collision.gameObject;
			carriedBy = player;
			player.GetComponent<Slingshot>().PickUp(gameObject);
			player.GetComponent<PhysicsObject>().OnCollision += Carrier_OnCollision;
			// The joint is enabled only after connectedBody is set, so it never runs attached to a
			// stale body.
			joint.connectedBody = player.GetComponent<Rigidbody2D>();
			joint.enabled = true;
			var point = PhysicsHelper.CalculateContactPoint(collision);
			this.PoolInstantiate(GrabEffect, point, Quaternion.identity, collision.transform);

			var collisionSound = GetComponent<PlaySoundOnCollision>();
			audioSource.PlayOneShot(collisionSound.HardHit[0]);
		}
	}
}
