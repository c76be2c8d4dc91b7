/*
 * Switches a set of child animators between green and red on a timer, and can also be flipped by a
 * trigger. Update counts remainingTime down and fires each animator's Change trigger once in the
 * last second. At zero it flips isGreen, restarts the interval and, if the new colour is one
 * chosen by TriggerOnGreen or TriggerOnRed, fires its own connected objects through TriggerBase.
 * OnGameplayTrigger flips at once and plays the new colour's state directly.
 */
using UnityEngine;
using static EventManager;

public class TrafficLight : TriggerBase, ITriggerTarget
{
    [Range(0f, 30f)]
    public float IntervalInSeconds;
    [Range(0f, 1f)]
    public float IntervalOffset;
    public bool StartAsGreen;

    public bool TriggerOnGreen;
    public bool TriggerOnRed;


    public bool WasTriggered { get { return wasTriggered; } }

    protected override bool ShowTargetOnCamera { get { return false; } }
    protected override bool TriggerAllAtOnce { get { return true; } }


    private float remainingTime;
    private Animator[] lights;
    private bool isGreen;
    private bool isChanging;
    private bool wasTriggered = false;


    private void Start()
    {
        lights = GetComponentsInChildren<Animator>();
        // IntervalOffset moves the first switch earlier by a fraction of the interval: an interval
        // of 10 s with an offset of 0.3 first counts down 7 s.
        remainingTime = IntervalInSeconds - IntervalOffset * IntervalInSeconds;

        if (StartAsGreen)
        {
            isGreen = true;
            foreach (var light in lights)
                light.Play("Green", 0, 0);
        }
    }

    private void Update()
    {
        // An interval of 0 stops the timer, so the light changes only when triggered.
        if (IntervalInSeconds == 0)
            return;

        remainingTime -= Time.deltaTime;


        
        // The first frame under one second only starts the Change animation; the flip happens on a
        // later frame at or below zero, so the transition gets about one second.
        if (remainingTime < 1)
        {
            if (!isChanging)
            {
                isChanging = true;
                foreach (var light in lights)
                    light.SetTrigger("Change");
            }
            else if (remainingTime <= 0)
            {
                isChanging = false;
                isGreen = !isGreen;
                remainingTime = IntervalInSeconds;
                NotifyConnectedObjects();
            }
        }
        
    }

    private void OnGameplayTrigger()
    {
        // A trigger cancels any Change already under way and restarts the full interval from the
        // new colour.
        isChanging = false;
        isGreen = !isGreen;
        remainingTime = IntervalInSeconds;
        wasTriggered = true;

        foreach (var light in lights)
        {
            if (!isGreen)
                light.Play("Red");
            else
                light.Play("Green");
        }
    }

    private void NotifyConnectedObjects()
    {
        // Passes true so the light fires its connected objects on every matching switch, not only
        // the first.
        if ((TriggerOnGreen && isGreen) || (TriggerOnRed && !isGreen))
            ActivateTrigger(true);
    }
}
