/*
 * Acts as the level goal. Each physics step it checks the player and the AI body, and pulls any
 * body inside the event horizon toward the centre while damping it. A body that settles slowly
 * enough close to the centre is snapped there, frozen, shrunk to nothing and replaced by a pooled
 * effect. The player's arrival clears the course with fireworks, a music fade, a sound, a zoom
 * onto the goal and, four seconds later, a course-clear broadcast. The AI's arrival marks it as
 * finished and passes the turn after 2.5 seconds.
 */
using UnityEngine;
using System.Collections;
using static EventManager;

public class Wormhole : MonoBehaviour
{
    public AudioClip CourseClearSfx;
    public GameObject PlayerEffect;
    public GameObject RockyEffect;

    private class Constants
    {
        public const float Range = 16f;
        public const float EventHorizon = 0.65f;
        public const float VelocityThreshold = 2f;
    }

    private Rigidbody2D player;
    private Rigidbody2D ai;
    private bool aiSuckedIn;
    private bool courseClear;
    private ParticleSystem fireworks;
    private InGameStateManager gameState;


    private void Start()
    {
        gameState = FindObjectOfType<InGameStateManager>();
        player = GameObject.FindWithTag("Player").GetComponent<Rigidbody2D>();
        var aiObject = GameObject.FindWithTag("AI");
        if (aiObject != null)
            ai = aiObject.GetComponent<Rigidbody2D>();
        fireworks = transform.Find("Fireworks").GetComponentInChildren<ParticleSystem>();
    }

    private void FixedUpdate()
    {
        HandleObject(player);
        HandleObject(ai);
    }

    private void HandleObject(Rigidbody2D suckedBody)
    {
        if (suckedBody == null)
            return;
        // Once the AI has been sucked in it is ignored, while the player is still handled after
        // the course is clear.
        if (suckedBody == ai && aiSuckedIn)
            return;

        Vector2 delta = new Vector2(transform.position.x, transform.position.y) - suckedBody.position;
        // Both tests must pass; the distance test decides, since 0.65 squared is 0.4225, which is
        // below the 1 used by the squared test.
        bool inRange = delta.sqrMagnitude < 1f && delta.magnitude < Constants.EventHorizon;
        if (inRange)
        {
            Vector3 direction = (transform.position - suckedBody.transform.position).normalized;
            // Each step adds a force of 120 toward the centre and cuts velocity and spin to 85%;
            // leaving the force aside, a body entering at speed 4 drops below the threshold of 2
            // after five steps.
            Vector3 suckForce = direction * 120f;
            suckedBody.AddForce(suckForce);
            suckedBody.velocity *= 0.85f;
            suckedBody.angularVelocity *= 0.85f;

            float distance = (suckedBody.transform.position - transform.position).magnitude;
            if (!courseClear)
            {
                // Capture needs a speed below 2 and a distance under 0.15; once the course is
                // clear no body is captured, the AI included.
                if (suckedBody.velocity.magnitude < Constants.VelocityThreshold && distance < 0.15f)
                {
                    suckedBody.transform.position = transform.position;
                    suckedBody.velocity = Vector2.zero;
                    suckedBody.angularVelocity = 0;

                    if (suckedBody == player)
                    {
                        suckedBody.GetComponent<Slingshot>().enabled = false;
                        SuckIn(suckedBody, PlayerEffect);
                        OnCourseClear();
                    }
                    else if (suckedBody == ai)
                    {
                        suckedBody.GetComponent<SlingshotAI>().enabled = false;
                        aiSuckedIn = true;
                        gameState.RockyFinished = true;
                        SuckIn(suckedBody, RockyEffect);
                        StartCoroutine(WaitAndSwitchTurn());
                    }
                }
            }
        }
    }

    public void StartFireworks()
    {
        fireworks.Play(true);
    }

    public void StopFireworks()
    {
        fireworks.Stop();
    }

    public void BroadcastCourseClear()
    {
        GlobalEvents.BroadcastCourceClearEvent();
    }

    private void SuckIn(Rigidbody2D suckedBody, GameObject effect)
    {
        suckedBody.transform.localScale = Vector3.zero;
        // A kinematic body is not moved by added forces, so the pull above no longer affects it.
        suckedBody.isKinematic = true;

        // The effect is spawned as a child of the wormhole, placed at its centre and given the
        // body's rotation before its SuckedIn state plays.
        var transitionEffect = this.PoolInstantiate(effect, transform, false);
        transitionEffect.transform.localPosition = Vector3.zero;
        transitionEffect.transform.rotation = suckedBody.transform.rotation;
        transitionEffect.GetComponent<Animator>().Play("SuckedIn");
    }

    private IEnumerator WaitAndSwitchTurn()
    {
        yield return new WaitForSeconds(2.5f);
        // Passes the turn to the next team and broadcasts a turn start with the current shot
        // count.
        gameState.CurrentTeam = gameState.NextTeam();
        GlobalEvents.BroadcastTurnStartEvent(gameState.Shots, gameState.CurrentTeam);
    }

    /// <summary>
    /// Fireworks run for 2.5 s, and after a further 1.5 s the course-clear event is sent, 4 s after
    /// the capture in all.
    /// </summary>
    private IEnumerator FireworksAndCourseClear()
    {
        StartFireworks();
        yield return new WaitForSeconds(2.5f);
        StopFireworks();
        yield return new WaitForSeconds(1.5f);
        BroadcastCourseClear();
    }

    private void OnCourseClear()
    {
        courseClear = true;
        StartCoroutine(FireworksAndCourseClear());

        FindObjectOfType<BackgroundMusic>().FadeOut();
        // The course-clear sound plays from the player's own audio source while the background
        // music fades out.
        player.gameObject.GetComponent<AudioSource>().PlayOneShot(CourseClearSfx);

        GlobalEvents.BroadcastCameraModeChangeEvent(GameplayCameraController.CameraMode.ZoomIntoGoal, null, true);
    }
}
