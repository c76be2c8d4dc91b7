using UnityEngine;

public class UIParallax : MonoBehaviour {
	public float Factor;
	
	private Camera mainCamera;
	private bool secondFrame;

	private void Start() {
		mainCamera = Camera.main;
	}
	private void Update() {
		// Horizontal offset grows with the distance of the element's parent from the camera; a
		// Factor of 0.5 at 10 units away shifts the element by 5. Vertical position is left alone.
		var distance = (transform.parent.position.x - mainCamera.transform.position.x) * Factor;
		RectTransform me = transform as RectTransform;
		me.anchoredPosition = new Vector2(distance, me.anchoredPosition.y);
	}
}
