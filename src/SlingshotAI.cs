/*
 * Runs the computer side of a turn-based slingshot. When the body rests on the AI's turn, Update
 * starts an aim. FixedUpdate then sweeps one scan angle per physics step, scores candidate points
 * by obstacle raycasts and by their distance from the next route waypoint and the goal, and keeps
 * the best. Update waits, charges for a time set by that target and launches with an impulse plus
 * brief thrust. When the body next comes to rest, the turn passes on.
 */
using System.Linq;
using UnityEngine;

public class SlingshotAI : MonoBehaviour
{
  /// <summary>
  /// The launch impulse is MinLaunchForce plus the charge scale times the LaunchForce field. Thrust
  /// lasts ThrustDuration physics steps, because FixedUpdate counts it down by one each step.
  /// </summary>
  private class Constants
  {
    public const float MinLaunchForce = 4f;
    public const float MaxLaunchForce = 32f;
    public const float GravityAssistMultiplier = 2.5f;
    public const float ThrustDuration = 20f;
    public const float ThrustForce = 16f;
  }

  #region Exposed editor values

  [Range(0f, 2f)]
  public float AimRandomFactor;

  [Range(10f, 500f)]
  public float ScanDistance;

  [Range(10f, 50f)]
  public float LaunchForce;

  [Range(90, 360)]
  public int ScanAccuracy;

  [Range(0f, 500f)]
  public float MaxObstacleDistance;

  [Range(0f, 100f)]
  public float ObstacleScore;

  [Range(0f, 100f)]
  public float DistanceScore;

  [Range(0f, 100f)]
  public float RouteScore;

  public AnimationCurve BubbleCurve;
  #endregion

  /// <summary>
  /// Empty marks a freshly reset target whose waypoint hasn't been fetched yet. LaunchForce holds
  /// the scan multiplier, 0.5 or 1, which later sets the charge time and strength.
  /// </summary>
  struct ConsideredTarget
  {
    public bool Empty;
    public Vector3 Position;
    public float Score;
    public float LaunchForce;
  }

  struct Waypoint
  {
    public float Score;
    public Vector3 Position;
  }

  private int scanCount;
  private Rigidbody2D body;
  private GameObject rockyBody;
  private Transform bubble;
  private Transform goal;
  private AffectedByGravity affectedByGravity;
  private ParticleSystem launchEffect;
  private InGameStateManager gameState;
  private EdgeCollider2D route;
  private Vector2[] gameArea;

  private bool isAiming;
  private bool canLaunch;
  /// <summary>
  /// True after a launch until the body next comes to rest on the AI's turn, when the turn is
  /// handed over. Start sets it, so the first rest also hands over.
  /// </summary>
  private bool wasLaunched;
  private bool readyToLaunch;
  private float bubbleSize;
  private Waypoint nextWaypoint;
  private ConsideredTarget bestTarget;
  private float aimTime, waitTime;
  private bool thinking;

  private float remainingThrust;
  private Vector3 thrustDirection;

  /// <summary>
  /// hitsBuffer takes up to 4 hits per ray, and scanHits gathers the hits of the five rays, so at
  /// most 20 of its 24 slots fill.
  /// </summary>
  private RaycastHit2D[] scanHits;
  private RaycastHit2D[] hitsBuffer;

  public bool IsThinking { get { return thinking; } }
  /// <summary>
  /// True only after thinking and the one-second wait, once the charge timer has started.
  /// </summary>
  public bool IsAiming { get { return canLaunch && isAiming && aimTime > 0; } }
  public Vector3 LookingAt { get { return bestTarget.Position; } }

  #region Unity events
  void Start()
  {
    body = GetComponent<Rigidbody2D>();
    gameState = FindObjectOfType<InGameStateManager>();
    affectedByGravity = GetComponentInParent<AffectedByGravity>();
    bubble = transform.Find("Bubble");
    rockyBody = transform.Find("Body").gameObject;
    launchEffect = transform.Find("Launch").GetComponent<ParticleSystem>();
    goal = GameObject.FindGameObjectWithTag("Finish").transform;

    var area = GameObject.FindGameObjectWithTag("Wall").GetComponent<EdgeCollider2D>();
    // Wall points are shifted by the wall's position only, giving world-space polygon vertices
    // that ignore the wall's rotation and scale.
    gameArea = area.points.Select(p => new Vector2(area.transform.position.x, area.transform.position.y) + p).ToArray();
    var routeObj = GameObject.FindGameObjectWithTag("Route");
    route = routeObj ? routeObj.GetComponent<EdgeCollider2D>() : null;

    canLaunch = false;
    wasLaunched = true;
    hitsBuffer = new RaycastHit2D[4];
    scanHits = new RaycastHit2D[24];

    EventManager.GlobalEvents.OnCourseClear += GlobalEvents_OnCourseClear;
  }

  void OnDestroy()
  {
    EventManager.GlobalEvents.OnCourseClear -= GlobalEvents_OnCourseClear;
  }

  void GlobalEvents_OnCourseClear()
  {
    canLaunch = false;
  }

  void FixedUpdate()
  {
    if (remainingThrust > 0)
    {
      --remainingThrust;
      body.AddForce(thrustDirection * Constants.ThrustForce);
    }

    // Scanning continues on the AI's turn until ScanAccuracy angles are covered. Update resets
    // scanCount to start a new scan.
    thinking = gameState.CurrentTeam == Team.AI && scanCount < ScanAccuracy;

    if (thinking)
    {
      // On the first step of a scan, the placeholder target is aimed at the next waypoint. Its
      // Score stays float.MinValue, so any scored candidate replaces it.
      if (bestTarget.Empty)
      {
        nextWaypoint = FindNextWaypoint();
        bestTarget.Position = nextWaypoint.Position;
        bestTarget.Empty = false;
      }

      // The base angle is the angle between the two position vectors as seen from the world
      // origin, plus a share of a full turn. With ScanAccuracy 180 and scanCount 45 that share is
      // π/2, so the sweep covers one full circle.
      float angle = Vector3.Angle(transform.position, nextWaypoint.Position) * Mathf.Deg2Rad + (float)scanCount / ScanAccuracy * Mathf.PI * 2;
      bool candidateOutOfBounds = false;

      // Draw scanning rays
      for (float r = -3; r <= 3; r++)
      {
        // This loop only draws debug lines: the center ray in red and the rays offset three units
        // to either side in blue.
        float distance = ScanDistance;
        var direction = transform.position + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, 0);
        var center = new Vector3(Mathf.Cos(angle + Mathf.PI / 2), Mathf.Sin(angle + Mathf.PI / 2)) * r * 1f;

        if (r == 0 || r == -3 || r == 3)
        {
          Debug.DrawLine(transform.position + center, direction, r == 0 ? Color.red : Color.blue);
        }
      }

      // Prune candidates that would be out of bounds when launched
      for (float i = 0.25f; i <= 1; i *= 2)
      {
        // Probes points at 4.5, 9 and 18 units. If any lies outside the wall polygon, the angle
        // counts as scanned but is not scored.
        float distance = 18f * i;
        var candidate = transform.position + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, 0);
        candidateOutOfBounds = candidateOutOfBounds || IsPointOutOfBounds(candidate);

        if (candidateOutOfBounds)
        {
          scanCount += 1;
          return;
        }

      }

      // Scores candidates at one and at two ScanDistances. Within the inspector ranges, every
      // score term is zero or negative, so the best score is the one closest to zero.
      for (float i = 0.5f; i <= 1; i *= 2)
      {
        float scanIntensity = ScanDistance * (i / 0.5f);

        var candidate = transform.position + new Vector3(Mathf.Cos(angle) * scanIntensity, Mathf.Sin(angle) * scanIntensity, 0);
        var scanIterationDistanceScore = -Vector3.Distance(candidate, nextWaypoint.Position) * RouteScore;
        var scanIterationDirectionScore = -Vector3.Distance(candidate, goal.position) * DistanceScore;
        var candidateAdjacentObstacles = false;

        float score = CalculateObstacleScore(candidate, angle, scanIntensity, out candidateAdjacentObstacles) +
          scanIterationDirectionScore + scanIterationDistanceScore;

        if (score > bestTarget.Score)
        {
          angle += Random.Range(-AimRandomFactor * 2, AimRandomFactor * 2) * Mathf.Deg2Rad;
          // Position stores direction and strength, not the candidate point. With LaunchForce 20
          // and i = 1, the target sits 10 units out, shifted by up to 5·AimRandomFactor either
          // way.
          float scanIterationForce = LaunchForce * i * 0.5f;
          scanIterationForce += Random.Range(-AimRandomFactor * 5, AimRandomFactor * 5);
            
          bestTarget = new ConsideredTarget()
          {
            Score = score,
            Position = transform.position + new Vector3(Mathf.Cos(angle) * scanIterationForce, Mathf.Sin(angle) * scanIterationForce, 0),
            LaunchForce = i
          };
        }
      }

      scanCount += 1;
    }
  }

  bool IsPointOutOfBounds(Vector3 targetCandidate)
  {
    return !GeometryHelper.IsPointInPolygon(targetCandidate, gameArea);
  }

  /// <summary>
  /// Casts five parallel rays toward the candidate, offset sideways from -1.5 to 1.5 units and
  /// reaching out to scanRange. It subtracts a penalty for each solid hit, so the result is zero or
  /// less.
  /// </summary>
  float CalculateObstacleScore(Vector3 targetCandidate, float angle, float scanRange, out bool adjacentObstacle)
  {
    float result = 0;
    int count = 0;

    for (float i = -2; i <= 2; i++)
    {
      Vector3 center = new Vector3(Mathf.Cos(angle + Mathf.PI / 2), Mathf.Sin(angle + Mathf.PI / 2)) * i * 0.75f;
      int hitsCount = Mathf.Clamp(Physics2D.RaycastNonAlloc(transform.position + center, (targetCandidate - transform.position).normalized, this.hitsBuffer, scanRange), 0, hitsBuffer.Length);
      // The whole 4-slot buffer is copied, but count advances only by the real hits, so only the
      // first count entries are ever read.
      this.hitsBuffer.CopyTo(this.scanHits, count);
      count += hitsCount;
    }

    int adjacentCount = 0;

    for (int i = 0; i < count; i++)
    {
      Collider2D collider = scanHits[i].collider;

      // Triggers, other AI bodies and anything with an Effector2D add no penalty.
      if (collider == null || collider.isTrigger)
        continue;

      if (collider.CompareTag("AI"))
        continue;

      // Ugly hack to avoid projectiles we don't want to steer clear of
      Effector2D effector = collider.gameObject.GetComponent<Effector2D>();

      if (effector)
        continue;

      float distance = scanHits[i].distance;
      // Nearer hits weigh more: with ScanDistance 100, a hit at 25 gives 0.75. The debug color is
      // taken before any later halving.
      float intensity = 1 - Mathf.Clamp01(distance / ScanDistance);
      var color = new Color(intensity, 0, 1 - intensity);

      if (distance > MaxObstacleDistance)
      {
        intensity *= 0.5f;
      }

      Rigidbody2D obstacleBody = collider.gameObject.GetComponent<Rigidbody2D>();

      if (obstacleBody != null)
      {
        if (obstacleBody.mass <= this.body.mass)
        {
          // Ignore collisions with objects of equivalent or lesser mass
          intensity = 0;
        } else if (obstacleBody.mass < this.body.mass * 3)
        {
          // "Ignore" collisions with bodies of slightly lesser mass
          intensity *= 0.5f;
        }
      }

      if (intensity >= 0.65f && distance < MaxObstacleDistance * 0.5f)
      {
        adjacentCount += 1;
      }

      Debug.DrawLine(scanHits[i].point + new Vector2(-0.25f, -0.25f), scanHits[i].point + new Vector2(0.25f, 0.25f), color, 5);
      Debug.DrawLine(scanHits[i].point + new Vector2(-0.25f, 0.25f), scanHits[i].point + new Vector2(0.25f, -0.25f), color, 5);

      if (intensity > 0)
      {
        // Each hit subtracts 1000 × intensity × ObstacleScore, so intensity 0.75 with
        // ObstacleScore 10 costs 7500.
        result -= 1000 * intensity * ObstacleScore;
      }
    }

    adjacentObstacle = adjacentCount >= 9;
    return result;
  }

  /// <summary>
  /// Without a route, the goal is the waypoint. Otherwise it finds the route point nearest the
  /// body, among all but the last, and returns the point after it, provided that nearest point is
  /// closer than the goal. Score is that nearest distance. Example: with points A, B and C, A 5
  /// units away and the goal 30 away, it returns B with Score 5.
  /// </summary>
  Waypoint FindNextWaypoint()
  {
    if (route == null)
    {
      return new Waypoint()
      {
        Score = 0f,
        Position = goal.position
      };
    }

    float nextWayPointDistance = Vector3.Distance(transform.position, goal.transform.position);
    int index = 0;
    Vector3 nextWayPoint = goal.transform.position;
    Vector2 pos = new Vector2(route.transform.position.x, route.transform.position.y);

    for (int i = 0; i < route.points.Length - 1; i++)
    {
      float distance = Vector3.Distance(transform.position, pos + route.points[i]);

      if (distance < nextWayPointDistance)
      {
        nextWayPointDistance = distance;
        index = i;

        nextWayPoint = pos + route.points[index + 1];
      }
    }

    return new Waypoint()
    {
      Score = nextWayPointDistance,
      Position = nextWayPoint
    };
  }

  void Update()
  {
    // The bubble grows over half a second while the shot is prepared and shrinks over a quarter
    // second otherwise. BubbleCurve maps the 0 to 1 size to a scale of up to 2.1 times the curve
    // value.
    if (canLaunch && gameState.CurrentTeam == Team.AI && IsThinking)
    {
      // Bubble grows while slingshot is preparing shot
      bubbleSize = Mathf.Clamp01(bubbleSize + Time.deltaTime * 2);
    }
    else
    {
      bubbleSize = Mathf.Clamp01(bubbleSize - Time.deltaTime * 4);
    }

    float scale = 2.1f * BubbleCurve.Evaluate(bubbleSize);
    bubble.localScale = Vector3.one * scale;

    bool wasAbleToLaunch = canLaunch;
    // Recomputed every frame. Launching needs the body at rest on the AI's turn, so the rising
    // edge below fires when the body settles.
    canLaunch = affectedByGravity.IsStationary && gameState.CurrentTeam == Team.AI;

    if (canLaunch && !wasAbleToLaunch)
    {
      EventManager.GlobalEvents.BroadcastReadyToLaunchEvent();

      // Coming to rest after its own launch ends the AI's turn.
      if (wasLaunched)
      {
        wasLaunched = false;
        isAiming = false;
        gameState.CurrentTeam = gameState.NextTeam();
        EventManager.GlobalEvents.BroadcastTurnStartEvent(gameState.Shots, gameState.CurrentTeam);
        // When the turn has passed on, aiming waits for the AI's next turn.
        canLaunch = gameState.CurrentTeam == Team.AI;
      }
    }

    bool animateLaunchEffect = isAiming && !IsThinking && gameState.CurrentTeam == Team.AI;

    if (!animateLaunchEffect && remainingThrust <= 0 && launchEffect.isPlaying)
    {
      launchEffect.Stop();
    }
    else if (animateLaunchEffect || remainingThrust > 0)
    {
      if (!launchEffect.isPlaying)
      {
        launchEffect.Play();
      }
    }

    if (!canLaunch)
    {
      return;
    }

    if (isAiming)
    {
      waitTime += Time.deltaTime;

      // Waits until scanning has finished and at least one second has passed since aiming began.
      if (thinking || waitTime < 1.0f)
      {
        return;
      }

      aimTime += Time.deltaTime;

      // Charge time is 1.25 s for a near (0.5) target and 2.5 s for a far (1) one.
      float timeToReachChosenTarget = bestTarget.LaunchForce * 2.5f;
      float normalizedTime = Mathf.Clamp01(aimTime / timeToReachChosenTarget);

      var directionToChosenTarget = bestTarget.Position - transform.position;
      var direction = directionToChosenTarget.normalized;
      // The strength scale is 1.75 for 0.5 and is clamped to 2 for 1. It is multiplied by a factor
      // that rises from 0.15 to 1, reaching 1 once 85% of the charge time has passed.
      float forceToReachChosenTarget = Mathf.Clamp(bestTarget.LaunchForce * 3.5f, 0.2f, 2f) * Mathf.Clamp(normalizedTime + 0.15f, 0.15f, 1f);
      ShowAim(direction, forceToReachChosenTarget);

      // The shake grows with the target offset, from 0.03 up to 0.07 at 14 units or more.
      float aimShakeFactor = Mathf.Clamp(directionToChosenTarget.magnitude / 200f, 0.03f, 0.07f);
      rockyBody.transform.localPosition = new Vector3(Random.Range(-aimShakeFactor, aimShakeFactor), Random.Range(-aimShakeFactor, aimShakeFactor));

      readyToLaunch = normalizedTime >= 1f;

      if (readyToLaunch)
      {
        EventManager.GlobalEvents.BroadcastAimEndEvent();
        rockyBody.transform.localPosition = Vector3.zero;
        Launch(direction, forceToReachChosenTarget);
        isAiming = false;
      }
    }
    else if (canLaunch && !wasLaunched)
    {
      // Starts a new aim. The float.MinValue score lets the first scored candidate win, and Empty
      // makes FixedUpdate fetch the next waypoint.
      isAiming = true;
      aimTime = 0f;
      waitTime = 0f;

      bestTarget = new ConsideredTarget()
      {
        Score = float.MinValue,
        Position = transform.position,
        LaunchForce = 1f,
        Empty = true
      };
      scanCount = 0;

      EventManager.GlobalEvents.BroadcastAimStartEvent();
    }
  }

  #endregion

  #region Interactivity

  void ShowAim(Vector3 direction, float power)
  {
    // The emission rate is 16 × 0.66 × power, about 21 per second at power 2, and the effect
    // points opposite the aim.
    var scale = power * 0.66f;
    var offset = -direction;
    
    var emission = launchEffect.emission;
    emission.rateOverTime = 16f * scale;

    launchEffect.transform.right = offset;
  }

  void Launch(Vector3 direction, float scale)
  {
    // Example: scale 1.75 with LaunchForce 20 gives an impulse of 4 + 35 = 39.
    float force = Constants.MinLaunchForce + (scale * LaunchForce);
    var directionalForce = direction * force;
    body.AddForce(directionalForce, ForceMode2D.Impulse);

    // Adding a little thruster for the direction of the launch
    remainingThrust = Constants.ThrustDuration;
    thrustDirection = direction;

    // Workaround for the AI not being where it wanted if the planet is gravitating it toward any direction
    if (affectedByGravity.CurrentGravitySource != null)
    {
      // Applies, for this physics step, a force against the current gravity pull that is 2.5 times
      // as strong.
      var gravityForce = PhysicsHelper.CalculateGravitationalForce(affectedByGravity, affectedByGravity.CurrentGravitySource);
      body.AddForce(-gravityForce * Constants.GravityAssistMultiplier);
    }

    EventManager.GlobalEvents.BroadcastLaunchEvent(direction, force);
    // Marks the shot, so the next rest on the AI's turn hands the turn over.
    wasLaunched = true;
  }

  #endregion
}
