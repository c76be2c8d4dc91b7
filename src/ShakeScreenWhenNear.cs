/*
 * Broadcasts a screen-shake each frame while the tagged Player is within MaxDistance of this
 * object.
 */
using UnityEngine;

public class ShakeScreenWhenNear : MonoBehaviour
{
    [Range(1, 100)]
    public float MaxDistance;
    [Range(0, 1)]
    public float Rumble;

    Transform player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        var distance = (transform.position - player.position).magnitude;

        if (distance > this.MaxDistance)
            return;
        
        // Example: MaxDistance 10, distance 4.9 and Rumble 0.5 give 10 / 5 × 0.5 = 1. Strength
        // rises as the player gets closer.
        EventManager.GlobalEvents.BroadcastScreenShakeEvent( (this.MaxDistance / (distance + 0.1f)) * Rumble, 1);
    }
}
