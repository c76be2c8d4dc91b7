/*
 * Offsets this object from its parent toward the Player-tagged object. It goes to Radius when the
 * player is farther away than that, or always when IgnoreTime is set; otherwise it uses the
 * player's offset itself. It eases at four times deltaTime per frame, capped at 1, unless
 * IgnoreTime snaps it.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    public float Radius;
    public bool IgnoreTime;

    private Transform player;
    private float radiusSquared;


    void Start()
    {
        var playerObject = GameObject.FindWithTag("Player");
        if (playerObject == null)
        {
            return;
        }

        player = playerObject.transform;
        radiusSquared = Mathf.Pow(Radius, 2);
    }

    void Update()
    {
        var direction = player.position - transform.parent.position;
        var time = IgnoreTime ? 1 : Mathf.Min(Time.deltaTime * 4, 1);
        if (IgnoreTime || direction.sqrMagnitude > radiusSquared)
        {
            var unitVector = direction.normalized;
            transform.localPosition = Vector3.Lerp(transform.localPosition, unitVector * Radius, time);
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, direction, time);
        }
    }
}
