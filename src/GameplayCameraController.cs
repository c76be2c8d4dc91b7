/*
 * Eases the camera toward a target picked by Mode and toward a target orthographic size, then adds
 * a shake on top. Start gathers the player, an optional Finish-tagged goal and the starting size,
 * subscribes to the global camera-mode and shake events, and may start the course intro. The
 * handlers and PlayIntro only write Mode, ObjectOfInterest, targetSize and the shake values, which
 * LateUpdate reads every frame.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the main camera toward what the current mode shows, zooms on request, shakes, and plays
/// the course intro.
/// </summary>
public class GameplayCameraController : MonoBehaviour
{
    /// <summary>
    /// In TargetPosition only ShowObjectOfInterest and ZoomIntoGoal pick another target; every
    /// other mode aims at the player.
    /// </summary>
    public enum CameraMode
    {
        Auto,
        ShowPlayer,
        FollowPlayer,
        PlayerCloseUp,
        ShowObjectOfInterest,
        ZoomIntoGoal
    }

    private class Constants
    {
        /// <summary>
        /// Fraction of the remaining gap closed per second of unscaled time: at 60 fps each frame
        /// closes 4/60 of it, about 6.7%.
        /// </summary>
        public const float FollowSpeed = 4f;
        /// <summary>
        /// A zoom event sets the target size to half the default, for example 5 to 2.5.
        /// </summary>
        public const float ZoomFactor = 0.5f;
        public const float IntroObjectTime = 2f;
    }

    public CameraMode Mode { get; private set; }
    public Transform ObjectOfInterest { get; private set; }

    private Camera cameraComponent;
    private Transform player;
    private Transform goal;
    /// <summary>
    /// The unshaken position, kept apart from the transform so shake offsets never feed back into
    /// the easing.
    /// </summary>
    private Vector3 basePosition;
    private float defaultSize;
    private float targetSize;
    private float shakeStrength;
    private float shakeTime;
    private bool playingIntro;

    private void Start()
    {
        cameraComponent = GetComponent<Camera>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        var goalObject = GameObject.FindGameObjectWithTag("Finish");
        goal = goalObject != null ? goalObject.transform : null;
        defaultSize = cameraComponent.orthographicSize;
        targetSize = defaultSize;
        Mode = CameraMode.Auto;
        // Starting at the target makes the first LateUpdate put the camera on it instead of
        // gliding from its scene position.
        basePosition = TargetPosition();

        EventManager.GlobalEvents.OnCameraModeChange += GlobalEvents_OnCameraModeChange;
        EventManager.GlobalEvents.OnScreenShake += GlobalEvents_OnScreenShake;

        var course = FindObjectOfType<CourseProperties>();
        if (course != null && course.PlayIntro && course.IntroObjects != null && course.IntroObjects.Length > 0)
        {
            StartCoroutine(PlayIntro(course.IntroObjects));
        }
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnCameraModeChange -= GlobalEvents_OnCameraModeChange;
        EventManager.GlobalEvents.OnScreenShake -= GlobalEvents_OnScreenShake;
    }

    public bool IsPlayingIntro()
    {
        return playingIntro;
    }

    /// <summary>
    /// Each object is held for IntroObjectTime of scaled time, so three take 6 seconds; a mode
    /// event meanwhile is overwritten at the next object or at the end, when Mode returns to Auto.
    /// </summary>
    private IEnumerator PlayIntro(GameObject[] introObjects)
    {
        playingIntro = true;
        foreach (var introObject in introObjects)
        {
            Mode = CameraMode.ShowObjectOfInterest;
            ObjectOfInterest = introObject.transform;
            yield return new WaitForSeconds(Constants.IntroObjectTime);
        }

        Mode = CameraMode.Auto;
        ObjectOfInterest = null;
        playingIntro = false;
    }

    private void GlobalEvents_OnCameraModeChange(CameraMode mode, Transform target, bool zoom)
    {
        Mode = mode;
        ObjectOfInterest = target;
        targetSize = zoom ? defaultSize * Constants.ZoomFactor : defaultSize;
    }

    private void GlobalEvents_OnScreenShake(float strength, float duration)
    {
        // A new shake replaces the running one rather than adding to it.
        shakeStrength = strength;
        shakeTime = duration;
    }

    private Vector3 TargetPosition()
    {
        var target = player;
        // A missing ObjectOfInterest or goal falls back to the player.
        if (Mode == CameraMode.ShowObjectOfInterest && ObjectOfInterest != null)
            target = ObjectOfInterest;
        else if (Mode == CameraMode.ZoomIntoGoal && goal != null)
            target = goal;

        return new Vector3(target.position.x, target.position.y, transform.position.z);
    }

    private void LateUpdate()
    {
        var step = Mathf.Min(Time.unscaledDeltaTime * Constants.FollowSpeed, 1);
        basePosition = Vector3.Lerp(basePosition, TargetPosition(), step);
        cameraComponent.orthographicSize = Mathf.Lerp(cameraComponent.orthographicSize, targetSize, step);

        var offset = Vector3.zero;
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            var angle = Random.Range(0, 2 * Mathf.PI);
            offset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * shakeStrength;
        }

        transform.position = basePosition + offset;
    }
}
