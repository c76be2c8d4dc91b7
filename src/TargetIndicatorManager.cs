/*
 * At start, creates one indicator for the Finish-tagged goal and one for each Photon-tagged and
 * Projectile-tagged object, giving each the shared Canvas and its target.
 */
using UnityEngine;

public class TargetIndicatorManager : MonoBehaviour
{
    public GameObject GoalIndicator;
    public GameObject CollectibleIndicator;
    public GameObject ProjectileIndicator;
    public Transform Container;
    public Canvas Canvas;

    GameObject hud;

    // Start is called before the first frame update
    void Start()
    {
        hud = GameObject.FindGameObjectWithTag("HUD");
        CreateGoalIndicator();
    }

    private void CreateGoalIndicator()
    {
        // Without a Finish object the target is null, and TargetIndicator.Update then returns at
        // once.
        var goal = GameObject.FindGameObjectWithTag("Finish");
        var goalIndicator = Instantiate(GoalIndicator);
        goalIndicator.GetComponent<TargetIndicator>().Canvas = Canvas;
        goalIndicator.GetComponent<TargetIndicator>().Target = goal;

        // Objects are gathered only once, so any tagged later get no indicator.
        var collectibles = GameObject.FindGameObjectsWithTag("Photon");
        foreach (var collectible in collectibles)
        {
            var collectibleIndicator = Instantiate(CollectibleIndicator);
            collectibleIndicator.GetComponent<TargetIndicator>().Canvas = Canvas;


            collectibleIndicator.GetComponent<TargetIndicator>().Target = collectible;
        }

        var projectiles = GameObject.FindGameObjectsWithTag("Projectile");
        foreach (var projectile in projectiles)
        {
            var projectileIndicator = Instantiate(ProjectileIndicator);
            projectileIndicator.GetComponent<TargetIndicator>().Canvas = Canvas;
            projectileIndicator.GetComponent<TargetIndicator>().Target = projectile;
        }
    }
}
