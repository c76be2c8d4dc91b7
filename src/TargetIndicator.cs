/*
 * Edge-of-screen arrow for Target. Each frame it eases toward a point 85% of the way from the
 * player to the target, kept inside the view minus a margin. It turns to face the target while its
 * Icon stays level. It grows while the target is off screen and shrinks while it is visible. It
 * turns itself off when the target becomes inactive and hides during the camera intro.
 */
using UnityEngine;

public class TargetIndicator : MonoBehaviour
{
    public GameObject Target;
    public Canvas Canvas;

    Camera mainCamera;
    GameObject player;
    Transform icon;    
    float scale;
    float fullScale;
    GameplayCameraController cameraController;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        player = GameObject.FindGameObjectWithTag("Player");
        icon = transform.Find("Icon");
        fullScale = transform.localScale.x;
        cameraController = FindObjectOfType<GameplayCameraController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Target == null) { return; }
        if (!Target.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        // Direction from the camera's centre to the target, using this object's z.
        var worldPoint = Target.transform.position - new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y, transform.position.z);
        var originalPosition = transform.position;
        var positionBetweenTargetAndPlayer = Vector3.Lerp(player.transform.position, Target.transform.position, 0.85f);

        // An orthographic size of 16 gives a factor of 1; size 32 doubles both the margin and the
        // indicator size.
        var scaleFactor = mainCamera.orthographicSize / 16;
        var cameraOffset = 20 * scaleFactor * Canvas.transform.localScale;
        // The margin is 20 units times the factor and the canvas scale, taken in from each
        // viewport corner.
        var viewportTopLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 0)) + cameraOffset;
        var viewportBottomRight = mainCamera.ViewportToWorldPoint(Vector3.one) - cameraOffset;
        positionBetweenTargetAndPlayer = new Vector3(Mathf.Clamp(positionBetweenTargetAndPlayer.x, viewportTopLeft.x, viewportBottomRight.x), Mathf.Clamp(positionBetweenTargetAndPlayer.y, viewportTopLeft.y, viewportBottomRight.y), 0);
        transform.position = Vector3.Lerp(originalPosition, positionBetweenTargetAndPlayer, 0.5f);
        transform.right = worldPoint.normalized;

        icon.transform.right = Vector3.right;

        var topLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 0));
        var bottomRight = mainCamera.ViewportToWorldPoint(Vector3.one);
        var rect = new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
        if (rect.Contains(Target.transform.position))
        {
            // Scale changes by 3 per second within 0..fullScale; for example, 0 to 1 takes about a
            // third of a second.
            scale = Mathf.Clamp(scale - Time.deltaTime * 3, 0, fullScale);
        }
        else
        {
            scale = Mathf.Clamp(scale + Time.deltaTime * 3, 0, fullScale);
        }

        if (cameraController.IsPlayingIntro())
        {
            scale = 0;
        }

        transform.localScale = new Vector3(scale, scale, 0) * scaleFactor;
    }
}
