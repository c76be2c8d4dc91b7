/*
 * InputProvider using the legacy Input: the Tap button launches and the mouse position aims.
 */
using UnityEngine;

public class MouseAndTouch : InputProvider
{
    public override bool LaunchButtonPressed { get { return Input.GetButtonDown("Tap"); } }
    public override bool LaunchButtonWasReleased { get { return Input.GetButtonUp("Tap"); } }
    public override Vector2 AimPosition { get { return Input.mousePosition; } }
}
