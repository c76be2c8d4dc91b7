/*
 * Lets the player pick up the suitcase by touching it. The first collision with an object tagged
 * Player enables a joint to the player's rigidbody, calls the player's Slingshot to pick it up,
 * sets the game-state flag, and plays a grab effect and sound. Drop only disables the joint.
 * Grabbed returns to false on the next ready-to-launch event if the joint is off, so a dropped
 * suitcase cannot be grabbed again until then.
 */
using UnityEngine;
using SVGImporter;

public class Suitcase : MonoBehaviour, ICanBeCarried
{
    public GameObject GrabEffect;
    public Joint2D Handle;

    public bool Grabbed { get; private set; }

    private InGameStateManager state;


    private void Start()
    {
        state = FindObjectOfType<InGameStateManager>();
        Handle.enabled = false;
        Grabbed = false;

        EventManager.GlobalEvents.OnReadyToLaunch += GlobalEvents_OnReadyToLaunch;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnReadyToLaunch -= GlobalEvents_OnReadyToLaunch;
    }

    public void Drop()
    {
        Handle.enabled = false;
    }

    private void GlobalEvents_OnReadyToLaunch()
    {
        if (!Handle.enabled)
            Grabbed = false;
    }
    
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (Grabbed)
            return;

        if (collision.gameObject.tag != "Player")
            return;

        var player = collision.gameObject;
        Grabbed = true;
        player.GetComponent<Slingshot>().PickUp(gameObject);

        state.IsCarryingSuitcase = true;
        Handle.connectedBody = player.GetComponent<Rigidbody2D>();
        Handle.enabled = true;

        // Turns the suitcase so its up axis points toward the player.
        Vector3 direction = player.transform.position - transform.position;
        transform.up = direction;

        var contactPoint = PhysicsHelper.CalculateContactPoint(collision);
        // The grab effect is pooled and parented to the transform of the object that was hit, at
        // the computed contact point.
        this.PoolInstantiate(GrabEffect, contactPoint, Quaternion.identity, collision.transform);

        AudioSource source = GetComponent<AudioSource>();
        PlaySoundOnCollision sfx = GetComponent<PlaySoundOnCollision>();
        // Uses the first HardHit clip of the attached PlaySoundOnCollision as the grab sound.
        source.PlayOneShot(sfx.HardHit[0]);
    }
}
