using UnityEngine;

public class BilliardsBall : MonoBehaviour {
	/*
	 * This class manages the camera for the skirmish mode.
	 * Whenever a ball is in motion, it will follow it.
	 * When the ball stays stationary for a while, the camera stays in place for a few more seconds,
	 * then it retreats back into Auto mode.
	 */

	private AffectedByGravity affectedByGravity;
	/// <summary>
	/// Static, so only one ball owns the camera at a time, and a newer hit takes it over.
	/// </summary>
	private static float cameraFollowStartTime;
	private static Transform cameraFollow;
	private float lastHit;
	private GameplayCameraController gameplayCamera;

	private void Start() {
		affectedByGravity = GetComponent<AffectedByGravity>();
		gameplayCamera = FindObjectOfType<GameplayCameraController>();
	}

	private void Update() {
		if (affectedByGravity.IsStationary) {
			// The camera goes back to Auto only when this ball still owns the follow, has been
			// followed over 2 s, and the camera is still aimed at it.
			if (cameraFollow == transform &&
				Time.time > cameraFollowStartTime + 2 &&
				gameplayCamera.ObjectOfInterest == transform) {

				EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(
						GameplayCameraController.CameraMode.Auto, null, false);
				cameraFollow = null;
			}
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.tag != "Player" && collision.gameObject.tag != "Projectile") {
			return;
		}
		// Hits less than 1 s apart are ignored, so a ball resting against the player does not keep
		// retriggering the camera.
		if (Time.time - lastHit < 1) {
			return;
		}

		lastHit = Time.time;
		cameraFollowStartTime = Time.time;
		cameraFollow = transform;
		EventManager.GlobalEvents.BroadcastCameraModeChangeEvent(
				GameplayCameraController.CameraMode.ShowObjectOfInterest, transform, true);
	}
}
