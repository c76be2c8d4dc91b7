/*
 * Plays a random HardHit clip as a one-shot on its AudioSource at each hard collision its
 * PhysicsObject reports, subscribing in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Plays one of the HardHit clips when its PhysicsObject reports a hard collision.
/// </summary>
public class PlaySoundOnCollision : MonoBehaviour
{
    public AudioClip[] HardHit;

    private PhysicsObject physicsObject;
    private AudioSource audioSource;

    private void Start()
    {
        physicsObject = GetComponent<PhysicsObject>();
        audioSource = GetComponent<AudioSource>();
        physicsObject.OnCollision += PhysicsObject_OnCollision;
    }

    private void OnDestroy()
    {
        physicsObject.OnCollision -= PhysicsObject_OnCollision;
    }

    private void PhysicsObject_OnCollision(Collision2D collision, PhysicsObject.CollisionStrength strength)
    {
        // The int Range excludes its upper end: with 3 clips the index is 0, 1 or 2.
        if (strength == PhysicsObject.CollisionStrength.Hard && HardHit.Length > 0)
            audioSource.PlayOneShot(HardHit[Random.Range(0, HardHit.Length)]);
    }
}
