/*
 * Comet launcher driven by Update. Each frame it decides whether launching is allowed: the body is
 * stationary, it is the player's turn, and the camera is in a default mode. It then runs press,
 * drag and release aiming through the input providers and launches with an impulse. After a
 * launch, one burst is allowed on a later button release while the comet moves. When the comet
 * comes back to rest after a launch, the shot count rises and the turn passes. CarriedProjectiles
 * is shared by PickUp, Launch, Burst and DropAll. Launch saves the pose that the undo event
 * restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Comet launcher
/// </summary>
public class Slingshot : MonoBehaviour
{
    /// <summary>
    /// Class which specifies some game constants
    /// </summary>
    private class Constants
    {
        /// <summary>
        /// in Newton
        /// </summary>
        public const float MinLaunchForce = 1;
        /// <summary>
        /// in Newton
        /// </summary>
        public const float MaxLaunchForce = 22;
        /// <summary>
        /// Impulse magnitude for the comet in Burst, and also for each dropped projectile, scaled
        /// by its mass.
        /// </summary>
        public const float BurstForce = 12;
        /// <summary>
        /// Fraction of the opposing gravity force added at launch when nothing is carried.
        /// </summary>
        public const float GravityAssistMultiplier = 0.5f;
    }

    /// <summary>
    /// Getter and setter for SlingshotControl.CarriedProjectiles property.
    /// </summary>
    public List<GameObject> CarriedProjectiles { get; set; }

    /// <summary>
    /// Each prefab is spawned at the burst position, facing opposite the burst velocity.
    /// </summary>
    public GameObject[] BurstEffects;
    /// <summary>
    /// Maps bubbleSize in 0..1 to a factor that Update multiplies by 2.1 for the bubble scale.
    /// </summary>
    public AnimationCurve BubbleCurve;
    /// <summary>
    /// Maps normalized aim power to how far the grab marker sits from the comet.
    /// </summary>
    public AnimationCurve PowerCurve;

    /// <summary>
    /// Burst picks one clip by random index, so it needs at least one entry.
    /// </summary>
    public AudioClip[] FartSounds;

    Rigidbody2D body;
    Camera mainCamera;

    GameObject arrow;
    GameObject cometBody;
    Transform grab;
    Transform bubble;
    Transform arrowBody;
    Transform arrowHead;
    AffectedByGravity affectedByGravity;
    ParticleSystem launchEffect;
    
    InGameStateManager gameState;
    GameplayCameraController gameplayCamera;
    AudioSource audioSource;

    /// <summary>
    /// holdingDown follows a press until its release. wasLaunched marks a launch whose turn has not
    /// been counted yet. canBurst allows one burst per launch.
    /// </summary>
    bool holdingDown;
    bool canLaunch;
    bool wasLaunched = false;
    bool canBurst;

    /// <summary>
    /// Grows by 2 per second while launching is allowed, so it reaches 1 after 0.5 s.
    /// </summary>
    float bubbleSize;
    /// <summary>
    /// Written by Launch and read back by the undo handler.
    /// </summary>
    Vector3 previousLaunchPosition;
    Quaternion previousLaunchRotation;

    /// <summary>
    /// Providers are checked in order, and the first one with input wins.
    /// </summary>
    InputProvider[] inputProviders;

    /// <summary>
    /// Getter and setter for SlingshotControl.LaunchForce.
    /// </summary>
    public float LaunchForce { get; set; }

    /// <summary>
    /// Getter and setter for SlingshotControl.IsAiming.
    /// </summary>
    public bool IsAiming { get; set; }

    /// <summary>
    /// Internal aiming state. The public IsAiming is refreshed every frame as canLaunch &amp;&amp;
    /// isAiming.
    /// </summary>
    bool isAiming = false;
    /// <summary>
    /// Viewport coordinates of the press that started the current aim.
    /// </summary>
    Vector3 aimOrigin;

    // Use this for initialization
    void Start()
    {
        // MouseAndTouch is the only provider.
        inputProviders = new InputProvider[]
        {
            new MouseAndTouch()
        };

        CarriedProjectiles = new List<GameObject>();
        body = GetComponent<Rigidbody2D>();
        mainCamera = Camera.main;

        gameState = FindObjectOfType<InGameStateManager>();
        gameplayCamera = FindObjectOfType<GameplayCameraController>();

        affectedByGravity = GetComponentInParent<AffectedByGravity>();

        arrow = transform.Find("Arrow").gameObject;
        arrowHead = arrow.transform.Find("Head");
        arrowBody = arrow.transform.Find("Body");
        grab = transform.Find("Grab");
        bubble = transform.Find("Bubble");
        cometBody = transform.Find("Body").gameObject;
        launchEffect = transform.Find("Launch").GetComponent<ParticleSystem>();
        audioSource = GetComponent<AudioSource>();

        canLaunch = false;
        canBurst = false;
        wasLaunched = false;

        // Collapses the arrow and grab visuals before the first frame.
        HideAim();

        // OnDestroy removes these same handlers, so the global events stop calling into a
        // destroyed object.
        EventManager.GlobalEvents.OnCourseClear += GlobalEvents_OnCourseClear;
        EventManager.GlobalEvents.OnUndoLastMove += GlobalEvents_OnUndoLastMove;
    }

    void OnDestroy()
    {
        EventManager.GlobalEvents.OnCourseClear -= GlobalEvents_OnCourseClear;
        EventManager.GlobalEvents.OnUndoLastMove -= GlobalEvents_OnUndoLastMove;
    }

    /// <summary>
    /// Calls Drop on each carried object through ICanBeCarried, then empties the list and clears
    /// the suitcase flag.
    /// </summary>
    public void DropAll()
    {
        for (int i = 0; i < CarriedProjectiles.Count; i++)
        {
            CarriedProjectiles[i].GetComponent<ICanBeCarried>().Drop();
        }

        CarriedProjectiles.Clear();

        gameState.IsCarryingSuitcase = false;
    }

    private void GlobalEvents_OnCourseClear()
    {
        canLaunch = false;
        HideAim();
    }

    private void GlobalEvents_OnUndoLastMove()
    {
        // Undo puts the comet back where it was launched from, motionless and asleep, and drops
        // anything carried. The next Update recomputes canLaunch from the game state.
        transform.position = previousLaunchPosition;
        transform.rotation = previousLaunchRotation;

        body.velocity = Vector2.zero;
        body.angularVelocity = 0;
        body.Sleep();

        DropAll();

        canLaunch = true;
        canBurst = true;

        HideAim();
    }

    // Update is called once per frame
    void Update()
    {
        // The bubble only grows while launchable on the player's turn. Otherwise it snaps to 0.
        if (canLaunch && gameState.CurrentTeam == Team.Player)
        {
            bubbleSize = Mathf.Clamp01(bubbleSize + Time.deltaTime * 2f);
        }
        else
        {
            bubbleSize = 0;
        }

        // Example: bubbleSize 0.5 with a curve value of 0.5 gives a scale of 1.05.
        float scale = 2.1f * BubbleCurve.Evaluate(bubbleSize);
        
        bubble.localScale = Vector3.one * scale;

        // The previous value lets the code below detect when launching becomes allowed or stops
        // being allowed.
        bool wasLaunchable = canLaunch;

        var camera = gameplayCamera;
        bool cameraIsInDefaultMode =
            camera.Mode == GameplayCameraController.CameraMode.ShowPlayer ||
            camera.Mode == GameplayCameraController.CameraMode.FollowPlayer ||
            camera.Mode == GameplayCameraController.CameraMode.PlayerCloseUp ||
            camera.Mode == GameplayCameraController.CameraMode.Auto;

        canLaunch = affectedByGravity.IsStationary && (gameState.CurrentTeam == Team.Player) && cameraIsInDefaultMode;

        // On the edge into launchable, a launch still pending is counted here: the comet has come
        // to rest, so the shot ends and the next team takes the turn.
        if (canLaunch && !wasLaunchable)
        {
            EventManager.GlobalEvents.BroadcastReadyToLaunchEvent();
            
            if (wasLaunched)
            {
                wasLaunched = false;
                canBurst = false;

                gameState.Shots++;
                
                gameState.CurrentTeam = gameState.NextTeam();
                EventManager.GlobalEvents.BroadcastTurnStartEvent(gameState.Shots, gameState.CurrentTeam);
            }
        }
        else if (!canLaunch && wasLaunchable)
        {
            EventManager.GlobalEvents.BroadcastStartedMovingEvent();
        }

        // The release is read once and shared by the burst check and the aim branches.
        bool buttonIsReleased = GetButtonUp();
        // This runs before any Launch in the same frame, so the release that launches cannot also
        // trigger a burst.
        if (!canLaunch && canBurst && buttonIsReleased)
        {
            Burst();
        }

        IsAiming = canLaunch && isAiming;

        // While not launchable, the aim stays hidden and no further input is handled.
        if (!canLaunch)
        {
            HideAim();
            return;
        }

        if (isAiming)
        {
            Vector3 screenMoveVector = ViewportVectorToTouch();
            // A drag under 0.08 viewport units is a dead zone. The aim hides, and a release here
            // ends aiming without launching.
            if (screenMoveVector.magnitude < 0.08f)
            {
                HideAim();

                if (launchEffect.isPlaying)
                {
                    launchEffect.Stop();
                }

                if (buttonIsReleased)
                {
                    cometBody.transform.localPosition = Vector3.zero;

                    isAiming = false;
                    holdingDown = false;

                    EventManager.GlobalEvents.BroadcastAimEndEvent();
                }

                return;
            }
            else
            {
                Vector3 gameSpaceMoveVector = WorldVectorToTouch();
                // The launch direction is opposite the drag, as with a pulled slingshot.
                Vector3 direction = -gameSpaceMoveVector.normalized;

                // Drag length in world units divided by 7, clamped to 0.2..4. For example, 14
                // gives 2 and 35 is capped at 4.
                float magnitude = Mathf.Clamp(gameSpaceMoveVector.magnitude / 7f, 0.2f, 4f);
                LaunchForce = magnitude;

                ShowAim(direction, magnitude);

                // Shake amplitude is drag/200, clamped to 0.03..0.07. For example, a drag of 10
                // gives ±0.05.
                float offset = Mathf.Clamp(gameSpaceMoveVector.magnitude / 200, 0.03f, 0.07f);
                cometBody.transform.localPosition = new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset));

                if (buttonIsReleased)
                {
                    cometBody.transform.localPosition = Vector3.zero;

                    Launch(direction, magnitude);
                    isAiming = false;
                    holdingDown = false;

                    HideAim();
                }
            }
        }
        else
        {
            // A press that is no longer aiming only waits for its release, which ends the aim.
            if (holdingDown)
            {
                if (buttonIsReleased)
                {
                    holdingDown = false;
                    HideAim();

                    EventManager.GlobalEvents.BroadcastAimEndEvent();
                }
                
                return;
            }
            
            // A new press starts aiming and records its position in viewport space.
            if (GetButtonDown())
            {
                isAiming = true;
                holdingDown = true;
                aimOrigin = mainCamera.ScreenToViewportPoint(GetAim());

                EventManager.GlobalEvents.BroadcastAimStartEvent();
            }
        }

        // The launch particles play exactly while the arrow is visible.
        if (!arrow.activeInHierarchy && launchEffect.isPlaying)
        {
            launchEffect.Stop();
        }
        else if (arrow.activeInHierarchy && !launchEffect.isPlaying)
        {
            launchEffect.Play();
        }
    }

    void ShowAim(Vector3 direction, float power)
    {
        // The caller clamps power to 0.2..4, so normalizedPower runs 0.05..1.
        float normalizedPower = power / 4f;

        Vector3 targetDirection = -direction;

        arrow.transform.right = targetDirection;

        arrowHead.localScale = Vector3.one * 1.5f;
        // The grab scale is 0.75·(0.75 + 0.5·p). For example, p = 1 gives about 0.94.
        grab.localScale = Vector3.one * 0.75f * (0.75f + normalizedPower * 0.5f);

        // The grab distance is 18 × PowerCurve(p) along the drag direction.
        var distance = 2 * targetDirection * PowerCurve.Evaluate(normalizedPower) * 9; 

        grab.position = transform.position + distance;
        arrowBody.position = arrowHead.position + 0.5f * targetDirection;

        // Example: a curve value of 0.5 gives distance 9, so the body's x scale is (9 − 2) / 2.5 =
        // 2.8.
        arrowBody.localScale = new Vector3((distance.magnitude - 2) / 2.5f, 0.52f, 1);

        var emission = launchEffect.emission;
        // The emission rate scales with power, up to 16 per second at full power.
        emission.rateOverTime = 16f * normalizedPower;

        launchEffect.transform.right = targetDirection;

        arrow.SetActive(true);
    }

    /// <summary>
    /// Also resets LaunchForce to 0, so observers see no force while not aiming.
    /// </summary>
    void HideAim()
    {
        LaunchForce = 0;

        arrow.SetActive(false);

        grab.localScale = Vector3.zero;

        arrowBody.position = transform.position;
        arrowBody.localScale = Vector3.zero;
        arrowHead.localScale = Vector3.one;
    }

    /// <summary>
    /// Drag vector in viewport units from the press origin to the current aim point, with z zeroed.
    /// </summary>
    Vector3 ViewportVectorToTouch()
    {
        Vector2 fingerPosition = GetAim();

        Vector3 fingerVector = mainCamera.ScreenToViewportPoint(fingerPosition);
        fingerVector.z = 0;

        return fingerVector - aimOrigin;
    }

    Vector3 WorldVectorToTouch()
    {
        Vector2 fingerPosition = GetAim();

        Vector3 fingerVector = mainCamera.ScreenToWorldPoint(fingerPosition);
        fingerVector.z = 0;

        // The origin is kept in viewport space and converted each frame, so the drag is measured
        // from the same screen spot even if the camera moves.
        Vector3 origin = mainCamera.ViewportToWorldPoint(aimOrigin);
        origin.z = 0;

        return fingerVector - origin;
    }

    void Launch(Vector3 direction, float scale)
    {
        // Store comet's current position to support undoing move later
        previousLaunchPosition = transform.position;
        previousLaunchRotation = transform.rotation;

        arrow.SetActive(false);

        // The force is 1 + 11·scale. For example, scale 0.2 gives 3.2, scale 2 gives 23 and scale
        // 4 gives 45.
        float force = Constants.MinLaunchForce + scale * 0.5f * Constants.MaxLaunchForce;

        Vector3 cometShootingForce = direction * force;

        body.AddForce(cometShootingForce, ForceMode2D.Impulse);

        // Under a gravity source, the launch adds a counter-force against the current pull.
        if (affectedByGravity.CurrentGravitySource != null)
        {
            Vector3 gravity = PhysicsHelper.CalculateGravitationalForce(affectedByGravity, affectedByGravity.CurrentGravitySource);

            // With nothing carried, the comet gets half the opposing gravity. Otherwise each
            // carried body gets the full opposing gravity, and the comet gets an extra 0.33 of its
            // launch impulse per item. For example, two items add 0.66.
            if (CarriedProjectiles.Count == 0)
            {
                body.AddForce(-gravity * Constants.GravityAssistMultiplier);
            }
            else
            {
                for (int i = 0; i < CarriedProjectiles.Count; i++)
                {
                    CarriedProjectiles[i].GetComponent<Rigidbody2D>().AddForce(-gravity);
                    body.AddForce(cometShootingForce * 0.33f, ForceMode2D.Impulse);
                }
            }
        }

        EventManager.GlobalEvents.BroadcastLaunchEvent(direction, force);

        // These enable one burst and mark the shot as pending until the comet comes to rest.
        canBurst = true;
        wasLaunched = true;
    }

    /// <summary>
    /// Picks up object and adds it to the carried projectiles
    /// </summary>
    /// <param name="projectile"></param>
    public void PickUp(GameObject projectile)
    {
        // Cannot carry the same debri twice
        if (CarriedProjectiles.Contains(projectile))
        {
            // A projectile already in the list is ignored, so no entry appears twice.
            return;
        }

        CarriedProjectiles.Add(projectile);
    }

    void Burst()
    {
        canBurst = false;

        // The burst follows the current heading at magnitude 12. A resting body has a zero
        // normalized velocity.
        var velocity = body.velocity.normalized * Constants.BurstForce;
        float torque = Mathf.Sign(body.angularVelocity) * 400f;

        if (affectedByGravity.CurrentGravitySource != null)
        {
            Vector3 normalToCenter = (transform.position - affectedByGravity.CurrentGravitySource.transform.position).normalized;
            // Under a gravity source, the burst heads halfway toward the outward normal. Example:
            // heading (12,0) with the outward normal (0,12) gives (6,6).
            velocity = Vector2.Lerp(velocity, normalToCenter * Constants.BurstForce, 0.5f);
        }

        body.AddForce(velocity, ForceMode2D.Impulse);
        body.AddTorque(torque);

        for (int i = 0; i < CarriedProjectiles.Count; i++)
        {
            CarriedProjectiles[i].GetComponent<ICanBeCarried>().Drop();

            var rigidBody = CarriedProjectiles[i].GetComponent<Rigidbody2D>();

            // Each dropped item is pushed away from the comet with an impulse of 12 × its mass.
            // The comet gets the equal and opposite recoil.
            var debriVelocity = (rigidBody.position - body.position).normalized * Constants.BurstForce * rigidBody.mass;
            rigidBody.AddForce(debriVelocity, ForceMode2D.Impulse);

            body.AddForce(-debriVelocity, ForceMode2D.Impulse);
        }

        if (BurstEffects.Length > 0)
        {
            for (int i = 0; i < BurstEffects.Length; i++)
            {
                var effect = this.PoolInstantiate(BurstEffects[i], transform.position, Quaternion.identity, null);
                effect.transform.right = velocity.normalized * -1;
            }
        }

        // The integer Random.Range excludes the upper bound, so any index in the array can be
        // chosen.
        var fart = FartSounds[UnityEngine.Random.Range(0, FartSounds.Length)];
        audioSource.PlayOneShot(fart);

        // The list is cleared only after every item has been dropped and pushed.
        CarriedProjectiles.Clear();

        gameState.IsCarryingSuitcase = false;
        
        StartCoroutine(BurstFacialExpression());
    }

    /// <summary>
    /// Shows the ChargingUp face for 0.33 s, then Default. Nothing happens if there is no
    /// FacialExpressions child.
    /// </summary>
    IEnumerator BurstFacialExpression()
    {
        var face = GetComponentInChildren<FacialExpressions>();

        if (face == null)
            yield break;

        face.SetExpression(FacialExpressions.ExpressionType.ChargingUp);
        yield return new WaitForSeconds(.33f);
        face.SetExpression(FacialExpressions.ExpressionType.Default);
    }

    /// <summary>
    /// Vector2.zero counts as no input from a provider. With no input at all, the comet's world
    /// position is returned and used by callers as a screen point.
    /// </summary>
    Vector2 GetAim()
    {
        for (int i = 0; i < this.inputProviders.Length; i++)
        {
            var aimPosition = this.inputProviders[i].AimPosition;
            if (aimPosition != Vector2.zero)
            {
                return aimPosition;
            }
        }

        return this.transform.position;
    }

    /// <summary>
    /// True when any provider reports a press this frame.
    /// </summary>
    bool GetButtonDown()
    {
        for (int i = 0; i < this.inputProviders.Length; i++)
        {
            if (this.inputProviders[i].LaunchButtonPressed)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any provider reports a release this frame.
    /// </summary>
    bool GetButtonUp()
    {
        for (int i = 0; i < this.inputProviders.Length; i++)
        {
            if (this.inputProviders[i].LaunchButtonWasReleased)
            {
                return true;
            }
        }

        return false;
    }
}
