/*
 * Base for objects that fire their ConnectedObjects. ActivateTrigger starts a coroutine that,
 * after an optional delay, sends OnGameplayTrigger to each connected object that has an
 * ITriggerTarget component. Subclasses override the three virtual properties to choose whether
 * targets are shown on camera and whether they fire together or half a second apart. Left as they
 * are, the properties are false, false and 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static EventManager;

public abstract class TriggerBase : MonoBehaviour
{
    public GameObject[] ConnectedObjects;

    protected virtual bool ShowTargetOnCamera { get; private set; }
    protected virtual bool TriggerAllAtOnce { get; private set; }
    protected virtual float WaitBeforeTriggers { get; private set; }

    private bool triggered;

    protected void ActivateTrigger(bool triggerMultipleTimes = false)
    {
        // Without triggerMultipleTimes only the first call fires; passing true skips this check
        // but still sets triggered.
        if (!triggerMultipleTimes && triggered)
            return;
        triggered = true;
        StartCoroutine(TriggerAllConnectedObjects());
    }

    private IEnumerator TriggerAllConnectedObjects()
    {
        if (ConnectedObjects == null)
            yield break;

        if (WaitBeforeTriggers > 0)
            yield return new WaitForSeconds(WaitBeforeTriggers);

        foreach (var connectedObject in ConnectedObjects)
        {
            if (connectedObject == null)
                continue;

            var target = connectedObject.GetComponent<ITriggerTarget>();
            if (target == null)
                continue;

            // SendMessage calls OnGameplayTrigger on every component of the object, private
            // methods included, so the interface lookup above only filters which objects are sent
            // to; WasTriggered is read after the call.
            connectedObject.SendMessage("OnGameplayTrigger");
            // The camera holds on each target that reports WasTriggered for 1.25 s before moving
            // on.
            if (ShowTargetOnCamera && target.WasTriggered)
            {
                GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.ShowObjectOfInterest, connectedObject.transform, true);
                yield return new WaitForSeconds(1.25f);
            }

            if (!TriggerAllAtOnce)
                yield return new WaitForSeconds(0.5f);
        }

        // Returns the camera to automatic mode once, after the last target.
        if (ShowTargetOnCamera)
            GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.Auto, null, false);
    }
}
