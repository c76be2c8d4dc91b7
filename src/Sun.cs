/*
 * Checks each frame whether the player is within burn range, and burns it once. Burning freezes
 * and hides the player, spawns a pooled spinning effect that carries on its motion, and makes the
 * face sad. Three seconds later a coroutine restores the player, removes the effect and broadcasts
 * an undo-last-move event. One second after that it resets the face. The burnedObjects list blocks
 * a second burn of the same object while its coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static EventManager;

public class Sun : MonoBehaviour
{
    public GameObject PlayerEffect;

    private class Constants
    {
        public const float BurnRange = 75f;
        public static readonly float BurnRangeSquared = Mathf.Pow(BurnRange, 2);
    }

    private List<GameObject> burnedObjects;
    private FacialExpressions face;
    private Transform player;

    private float burnRangeSquared;


    private void Start()
    {
        burnedObjects = new List<GameObject>();

        face = GetComponentInChildren<FacialExpressions>();
        player = GameObject.FindGameObjectWithTag("Player").transform;

        var burnCollider = GetComponent<CircleCollider2D>();
        // The burn radius comes from the object's circle collider if there is one, otherwise from
        // the 75-unit constant, which squares to 5625.
        burnRangeSquared = (burnCollider != null) ? Mathf.Pow(burnCollider.radius, 2) : Constants.BurnRangeSquared;
    }

    private void Update()
    {
        Vector3 delta = player.position - transform.position;
        if (delta.sqrMagnitude < burnRangeSquared)
            Burn(player.gameObject);
    }

    private void Burn(GameObject burnedObject)
    {
        if (burnedObjects.Contains(burnedObject))
            return;
        // Only objects tagged Player or AI are burned; Update only ever passes the player.
        if (burnedObject.tag != "Player" && burnedObject.tag != "AI")
            return;

        face.SetExpression(FacialExpressions.ExpressionType.Sad);

        burnedObjects.Add(burnedObject);

        var burnedBody = burnedObject.GetComponent<Rigidbody2D>();
        var effect = this.PoolInstantiate(PlayerEffect, burnedObject.transform.position, burnedObject.transform.rotation);
        // The effect takes the player's rotation while its Face child is kept upright.
        effect.transform.Find("Face").rotation = Quaternion.identity;
        var effectBody = effect.GetComponent<Rigidbody2D>();
        // The effect moves on at 75% of the player's velocity and spins at 360 degrees per second.
        effectBody.velocity = burnedBody.velocity * 0.75f;
        effectBody.angularVelocity = 360f;

        burnedBody.velocity = Vector2.zero;
        burnedBody.angularVelocity = 0f;
        // Turning simulation off takes the player out of physics; children whose names start with
        // Trail stay active, and all others are hidden.
        burnedBody.simulated = false;
        foreach(Transform child in burnedObject.transform)
        {
            if (!child.gameObject.name.StartsWith("Trail"))
                child.gameObject.SetActive(false);
        }
        
        StartCoroutine(WaitAndUndoMove(burnedBody, effect));
    }

    private IEnumerator WaitAndUndoMove(Rigidbody2D playerBody, GameObject effect)
    {
        yield return new WaitForSeconds(3f);
        playerBody.simulated = true;
        // Passing true includes inactive children, so every child is reactivated, including any
        // that were already inactive before the burn.
        foreach(var child in playerBody.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.SetActive(true);
        }

        player.GetComponentInChildren<LookAtMouse>().enabled = true;
        // Turning LookAtVelocity off and on again makes Unity call its OnDisable and OnEnable
        // handlers, if it has them.
        player.GetComponentInChildren<LookAtVelocity>().enabled = false;
        player.GetComponentInChildren<LookAtVelocity>().enabled = true;

        this.PoolDestroy(effect);
        // Removing the player from the list allows it to be burned again.
        burnedObjects.Remove(playerBody.gameObject);
        GlobalEvents.BroadCastUndoLastMoveEvent();

        yield return new WaitForSeconds(1f);
        face.SetExpression(FacialExpressions.ExpressionType.Default);
    }
}
