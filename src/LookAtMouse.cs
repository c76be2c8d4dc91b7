/*
 * Places this object at Radius from its parent to show an aim direction while the slingshot is
 * aiming. During the AI's turn in a race it points toward the AI-tagged object; otherwise it
 * points away from the mouse in world space. When not aiming, or after the course is cleared, it
 * returns to its parent's origin.
 */
using UnityEngine;

public class LookAtMouse : MonoBehaviour
{
    public float Radius;

    private AffectedByGravity affectedByGravity;
    private Camera mainCamera;
    private InGameStateManager gameState;
    private Transform rocky;
    private Slingshot slingshot;
    private bool follow;

    // Start is called before the first frame update
    void Start()
    {
        affectedByGravity = GetComponentInParent<AffectedByGravity>();
        mainCamera = Camera.main;
        gameState = FindObjectOfType<InGameStateManager>();
        slingshot = GetComponentInParent<Slingshot>();
        var rockyObject = GameObject.FindGameObjectWithTag("AI");
        if (rockyObject != null)
        {
            rocky = rockyObject.transform;
        }

        follow = true;
        EventManager.GlobalEvents.OnCourseClear += GlobalEvents_OnCourseClear;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnCourseClear -= GlobalEvents_OnCourseClear;
    }

    private void GlobalEvents_OnCourseClear()
    {
        follow = false;
    }

    void FixedUpdate()
    {
        if (!follow || !slingshot.IsAiming)
        {
            transform.localPosition = Vector3.zero;
            return;
        }

        if (rocky != null && gameState.CurrentTeam == Team.AI)
        {
            var direction = rocky.position - transform.parent.position;
            // A lerp factor of 0.75 covers 75% of the remaining gap each physics step.
            transform.position = Vector3.Lerp(transform.position, transform.parent.position + direction.normalized * Radius, 0.75f);
        }
        else
        {
            Vector3 mouseScreenPos = Input.mousePosition;
            Vector3 pos = mainCamera.ScreenToWorldPoint(mouseScreenPos);
            // Zeroing z keeps the direction in the 2D plane.
            pos.z = 0;

            var direction = pos - transform.parent.position;
            // IsAiming was already checked above, so this always reverses the direction and the
            // object sits on the side opposite the cursor.
            if (slingshot.IsAiming)
            {
                direction *= -1;
            }

            transform.position = Vector3.Lerp(transform.position, transform.parent.position + direction.normalized * Radius, 0.75f);

        }
    }
}
