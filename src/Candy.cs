/*
 * Defines a collectible candy that the player or a projectile picks up by touching its trigger,
 * which raises the game's collectible count and broadcasts it. A candy with a positive TimeLimit
 * changes its body sprite at each non-AI turn start and plays a vanish animation once the turn
 * passes that limit. The cannotBeCollected flag stops a candy from being counted twice, or counted
 * while vanishing. In the editor, OnValidate shows the chosen Color as the animator frame.
 */
using UnityEngine;
using System.Collections;
using SVGImporter;

public class Candy : MonoBehaviour {
	private class Constants {
		public const float CollectDistance = 2f;
	}

	[Range(0, 4)]
	public int Color;

	public GameObject CollectEffect;
	public AudioClip CollectSound;
	public int TimeLimit;
	public SVGAsset[] TimeLimitSprites;

	private AudioSource playerAudio;
	private InGameStateManager gameState;

	private bool cannotBeCollected;

	// Use this for initialization
	void Start () {
		var player = GameObject.FindGameObjectWithTag("Player").transform;
		playerAudio = player.GetComponent<AudioSource>();
		gameState = FindObjectOfType<InGameStateManager>();

		EventManager.GlobalEvents.OnTurnStart += GlobalEvents_OnTurnStart;
	}

	private void OnDestroy() {
		EventManager.GlobalEvents.OnTurnStart -= GlobalEvents_OnTurnStart;
	}

	private void GlobalEvents_OnTurnStart(int turn, Team team) {
		if (team == Team.AI) {
			return;
		}
		// TimeLimit 0 or less means the candy never expires. Inactive candies are skipped.
		if (TimeLimit > 0 && gameObject.activeInHierarchy) {
			UpdateAppearance(turn);
			if (turn > TimeLimit) {
				StartCoroutine(Disappear());
			}
		}
	}

	private IEnumerator Disappear() {
		// Disabling the component stops its per-frame work, and the flag blocks collection during
		// the 1 s animation before deactivation.
		enabled = false;
		cannotBeCollected = true;
		GetComponent<Animator>().SetBool("Gone", true);
		yield return new WaitForSeconds(1);
		gameObject.SetActive(false);
	}

	private void UpdateAppearance(int turn) {
		var body = transform.Find("Body").GetComponent<SVGImporter.SVGRenderer>();
		var length = TimeLimitSprites.Length - 1;
		// Picks the sprite by turn: with 4 sprites (length 3) and TimeLimit 3, turns 1 to 4 give
		// indices 0, 1, 2 and 3. Earlier turns clamp to 0 and later ones to 3.
		var index = Mathf.Clamp(length - TimeLimit + turn - 1, 0, length);
		var sprite = TimeLimitSprites[index];
		body.vectorGraphics = sprite;
	}

	private void OnTriggerEnter2D(Collider2D collision) {
		if (cannotBeCollected) {
			return;
		}
		if (collision.gameObject.tag != "Player" && collision.gameObject.tag != "Projectile") {
			return;
		}

		cannotBeCollected = true;
		if (CollectSound != null) {
			// The sound plays on the player's AudioSource, which keeps playing after this object
			// is deactivated two lines later.
			playerAudio.PlayOneShot(CollectSound);
		}
		this.PoolInstantiate(CollectEffect, transform.position, Quaternion.identity, null);
		gameObject.SetActive(false);
		// The incremented total is broadcast so listeners such as the pause menu score can
		// refresh.
		gameState.Collectibles++;
		EventManager.GlobalEvents.BroadcastPhotonCollectedEvent(gameState.Collectibles);
	}

	private void OnValidate() {
		var animator = GetComponentInChildren<SVGFrameAnimator>();
		if (animator != null) {
			animator.frameIndex = Color;
		}
	}
}
