/*
 * Shows the course PAR on the Star/PAR number once at start, and at the start of each non-AI turn
 * shows the turn number and plays the Ping animation.
 */
using SVGImporter;

using UnityEngine;
using UnityEngine.UI;


public class ShotsIndicator : MonoBehaviour
{
    SvgNumber svgNumber;
    Animator animator;
    void Start()
    {
        svgNumber = GetComponentInChildren<SvgNumber>();
        animator = GetComponent<Animator>();

        SvgNumber svgPar = transform.Find("Star").Find("PAR").GetComponent<SvgNumber>();

        var course = FindObjectOfType<CourseProperties>();
        svgPar.SetValue(course.PAR);

        EventManager.GlobalEvents.OnTurnStart += GlobalEvents_OnTurnStart;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnTurnStart -= GlobalEvents_OnTurnStart;
    }

    private void GlobalEvents_OnTurnStart(int turn, Team team)
    {
        // AI turns leave the counter and animation unchanged.
        if (team == Team.AI)
            return;

        svgNumber.SetValue(turn);
        animator.Play("Ping");
    }
}
