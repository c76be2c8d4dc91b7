/*
 * Abstract source of the launch-button state and the aim position.
 */
using UnityEngine;

public abstract class InputProvider
{
    public abstract bool LaunchButtonPressed { get; }
    public abstract bool LaunchButtonWasReleased { get; }
    public abstract Vector2 AimPosition { get; }
}
