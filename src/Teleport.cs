/*
 * Sends the player, and the suitcase if one exists, from this portal to its Target when either
 * comes within the event horizon. WaitAndTeleport parks the body, hidden and still, at the target
 * and points the camera at a star that FixedUpdate slides toward the target along TransitionCurve.
 * After TransitionTime it restores the stored velocity and spin. justTeleported is set on both
 * portals so neither sends again until a turn starts with no body inside. HandleObject sets
 * stillInside, and the turn-start handler reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static EventManager;

public class Teleport : MonoBehaviour
{

    public AudioClip EnterSfx;
    public AudioClip ExitSfx;

    private class Constants
    {
        /// <summary>
        /// 1.41 squared is 1.9881, just under the 2 used as the squared value.
        /// </summary>
        public const float EventHorizon = 1.41f;
        public const float EventHorizonSquared = 2f;
    }

    public Teleport Target;
    public AnimationCurve TransitionCurve;
    public float TransitionTime;

    private Rigidbody2D player;
    private Rigidbody2D suitcase;
    private Transform star;
    private AudioSource audioSource;
    private ParticleSystem effect;

    private bool stillInside;
    private bool justTeleported = false;

    private float teleportProgress;

    private void Start()
    {
        effect = transform.Find("Effect").GetComponent<ParticleSystem>();
        audioSource = GetComponent<AudioSource>();
        star = transform.Find("Star");
        player = GameObject.FindWithTag("Player").GetComponent<Rigidbody2D>();
        var suitcaseObject = FindObjectOfType<Suitcase>();
        if (suitcaseObject != null)
            suitcase = suitcaseObject.GetComponent<Rigidbody2D>();

        GlobalEvents.OnTurnStart += GlobalEvents_OnTurnStart;
    }

    private void OnDestroy()
    {
        GlobalEvents.OnTurnStart -= GlobalEvents_OnTurnStart;
    }

    /// <summary>
    /// Clears justTeleported only when no tracked body is inside, so a body left sitting on a
    /// portal does not start another teleport when the turn begins.
    /// </summary>
    private void GlobalEvents_OnTurnStart(int turn, Team team)
    {
        if (!stillInside)
            justTeleported = false;
    }

    private void FixedUpdate()
    {
        // Advances the star's slide; the curve input is clamped to 0 to 1, so with a
        // TransitionTime of 2 and progress of 1 the curve is read at 0.5.
        if (justTeleported && teleportProgress < TransitionTime)
        {
            teleportProgress += Time.deltaTime;

            float curveValue = TransitionCurve.Evaluate(Mathf.Clamp01(teleportProgress / TransitionTime));
            star.position = Vector3.Lerp(transform.position, Target.transform.position, curveValue);
        }

        HandleObject(player);
        if (suitcase != null)
            HandleObject(suitcase);
    }

    private void HandleObject(Rigidbody2D teleportingBody)
    {
        if (teleportingBody == null)
            return;
        
        Vector2 delta = new Vector2(transform.position.x, transform.position.y) - teleportingBody.position;
        // Both tests must pass, and the distance test is the one that decides: a distance of 1.412
        // passes the squared test (1.994) but fails the distance test.
        bool inRange = delta.sqrMagnitude < Constants.EventHorizonSquared && delta.magnitude < Constants.EventHorizon;
        if (inRange)
        {
            stillInside = true;
            if (!justTeleported)
                StartCoroutine(WaitAndTeleport(teleportingBody));
        }
        else if (teleportingBody == player)
        {
            // The player is checked first each step, so only its check clears the flag and the
            // suitcase's can only set it: the flag holds while either body is inside.
            stillInside = false;
        }
    }

    private void ShowEffect(Vector2 velocity)
    {
        effect.transform.right = velocity;
        effect.Play();
    }

    private IEnumerator WaitAndTeleport(Rigidbody2D teleportingBody)
    {
        // Both portals are marked before the body moves, so its arrival inside the Target's
        // horizon does not start a teleport back.
        justTeleported = true;
        Target.justTeleported = true;

        teleportProgress = 0;

        Vector2 velocity = teleportingBody.velocity;
        float angularVelocity = teleportingBody.angularVelocity;

        audioSource.PlayOneShot(EnterSfx);
        ShowEffect(-velocity);

        // The body is moved to the target and stopped at once. The player is then hidden by
        // scaling its Body child to zero and disabling its Slingshot after dropping everything;
        // the suitcase has its renderer turned off and is dropped by its carrier.
        teleportingBody.transform.position = Target.transform.position;
        teleportingBody.velocity = Vector2.zero;
        teleportingBody.angularVelocity = 0;

        if (teleportingBody == player)
        {
            var slingShot = teleportingBody.GetComponent<Slingshot>();
            slingShot.enabled = false;
            slingShot.DropAll();
            teleportingBody.transform.Find("Body").localScale = Vector3.zero;
        }
        else if (teleportingBody == suitcase)
        {
            teleportingBody.GetComponent<SVGImporter.SVGRenderer>().enabled = false;
            teleportingBody.GetComponent<ICanBeCarried>().Drop();
        }

        GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.ShowObjectOfInterest, star, true);

        // The exit sound and effect start 0.2 s before the end so they come just before the body
        // reappears; the exit effect faces along the stored velocity, and the entry effect faced
        // against it.
        yield return new WaitForSeconds(TransitionTime - 0.2f);

        audioSource.PlayOneShot(ExitSfx);
        Target.ShowEffect(velocity);

        yield return new WaitForSeconds(0.2f);

        GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.Auto, Target.transform, false);
        // Position is set again before the velocity and spin stored at entry are restored, so the
        // body leaves from the target's centre.
        teleportingBody.transform.position = Target.transform.position;
        teleportingBody.velocity = velocity;
        teleportingBody.angularVelocity = angularVelocity;

        if (teleportingBody == player)
        {
            teleportingBody.GetComponent<Slingshot>().enabled = true;
            teleportingBody.transform.Find("Body").localScale = Vector3.one;
        }
        else if (teleportingBody == suitcase)
        {
            teleportingBody.GetComponent<SVGImporter.SVGRenderer>().enabled = true;
        }

        // Adds a force of 20 along the restored direction; a body that entered at rest gets none,
        // because normalizing a zero vector gives zero.
        Vector2 newVelocity = teleportingBody.velocity.normalized * 20f;
        teleportingBody.AddForce(newVelocity);
    }

}
