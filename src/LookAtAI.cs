/*
 * Moves this child object to a point Radius away from its parent. While the slingshot AI aims it
 * heads toward the aim point, and on the player's turn, with the AI not thinking, it heads toward
 * the player. Otherwise it returns to the center. Course clear stops following for good.
 */
using UnityEngine;

public class LookAtAI : MonoBehaviour
{
  public float Radius;

  AffectedByGravity affectedByGravity;
  SlingshotAI ai;
  Transform player;
  bool follow;
  InGameStateManager gameState;

  void Start()
  {
    gameState = FindObjectOfType<InGameStateManager>();
    affectedByGravity = GetComponentInParent<AffectedByGravity>();
    ai = GetComponentInParent<SlingshotAI>();
    player = GameObject.FindGameObjectWithTag("Player").transform;
    follow = true;

    EventManager.GlobalEvents.OnCourseClear += GlobalEvents_OnCourseClear;
  }

  void OnDestroy()
  {
    EventManager.GlobalEvents.OnCourseClear -= GlobalEvents_OnCourseClear;
  }

  void GlobalEvents_OnCourseClear()
  {
    follow = false;
  }

  // WARNING: don't use OnTriggerStay2D because for some reason the closest target can suddenly change.
  void FixedUpdate()
  {
    // Recenters at once whenever the body is moving or following has stopped.
    if (!follow || !affectedByGravity.IsStationary)
    {
      transform.localPosition = Vector3.zero;
      return;
    }

    Vector3 offsetFromParent;

    if (ai.IsAiming)
    {
      offsetFromParent = ai.LookingAt - transform.parent.position;
    }
    else if (!ai.IsThinking && gameState.CurrentTeam == Team.Player)
    {
      offsetFromParent = player.position - transform.parent.position;
    } else
    {
      offsetFromParent = Vector3.zero;
    }

    // Lerping by 0.75 each physics step closes most of the gap quickly. A zero offset normalizes
    // to zero, which pulls the object back onto the parent.
    transform.position = Vector3.Lerp(transform.position, transform.parent.position + (offsetFromParent.normalized * Radius), 0.75f);
  }
}
