/*
 * One shared instance carries the game's events: senders call a Broadcast method and listeners add
 * and remove handlers on the event itself. A Broadcast with no handlers does nothing; otherwise
 * the handlers run at once, in the order they were added, before Broadcast returns.
 */
using System;
using UnityEngine;

/// <summary>
/// Game-wide events; each Broadcast method raises the event of the same name.
/// </summary>
public class EventManager
{
    /// <summary>
    /// Created once and shared, so a handler stays attached until it is removed, even after its
    /// component is destroyed.
    /// </summary>
    public static readonly EventManager GlobalEvents = new EventManager();

    public event Action<int, Team> OnTurnStart;
    public event Action OnReadyToLaunch;
    public event Action OnStartedMoving;
    public event Action OnAimStart;
    public event Action OnAimEnd;
    /// <summary>
    /// Carries the launch direction and force.
    /// </summary>
    public event Action<Vector3, float> OnLaunch;
    public event Action<int> OnPhotonCollected;
    public event Action OnCourseClear;
    public event Action OnUndoLastMove;
    /// <summary>
    /// Carries the new mode, its target and whether to zoom.
    /// </summary>
    public event Action<GameplayCameraController.CameraMode, Transform, bool> OnCameraModeChange;
    public event Action<float, float> OnScreenShake;
    public event Action<ModalDialogType> OnModalDialogOpened;
    public event Action<int> OnStarCountChanged;

    public void BroadcastTurnStartEvent(int turn, Team team)
    {
        OnTurnStart?.Invoke(turn, team);
    }

    public void BroadcastReadyToLaunchEvent()
    {
        OnReadyToLaunch?.Invoke();
    }

    public void BroadcastStartedMovingEvent()
    {
        OnStartedMoving?.Invoke();
    }

    public void BroadcastAimStartEvent()
    {
        OnAimStart?.Invoke();
    }

    public void BroadcastAimEndEvent()
    {
        OnAimEnd?.Invoke();
    }

    public void BroadcastLaunchEvent(Vector3 direction, float force)
    {
        OnLaunch?.Invoke(direction, force);
    }

    public void BroadcastPhotonCollectedEvent(int count)
    {
        OnPhotonCollected?.Invoke(count);
    }

    /// <summary>
    /// Raises OnCourseClear, the event CourseClearMenu listens to.
    /// </summary>
    public void BroadcastCourceClearEvent()
    {
        OnCourseClear?.Invoke();
    }

    public void BroadCastUndoLastMoveEvent()
    {
        OnUndoLastMove?.Invoke();
    }

    public void BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode mode, Transform target, bool zoom)
    {
        OnCameraModeChange?.Invoke(mode, target, zoom);
    }

    public void BroadcastScreenShakeEvent(float strength, float duration)
    {
        OnScreenShake?.Invoke(strength, duration);
    }

    public void BroadcastModalDialogOpenedEvent(ModalDialogType dialog)
    {
        OnModalDialogOpened?.Invoke(dialog);
    }

    /// <summary>
    /// Handlers receive the new total; CourseClearMenu sends SaveState's TotalStars after saving.
    /// </summary>
    public void BroadcastStarCountChangedEvent(int count)
    {
        OnStarCountChanged?.Invoke(count);
    }
}
