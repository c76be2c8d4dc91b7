using UnityEngine;

/// <summary>
/// Copies position and ortho size from the main camera every frame to keep this camera aligned.
/// </summary>
public class SyncWithMainCamera : MonoBehaviour {
    Camera mainCamera;
    Camera cameraComponent;

	// Use this for initialization
	void Start () {
        mainCamera = Camera.main;
        cameraComponent = GetComponent<Camera>();
    }
	
	// Update is called once per frame
	void Update () {
        transform.position = mainCamera.transform.position;
        cameraComponent.orthographicSize = mainCamera.orthographicSize;
    }
}
