/*
 * Holds per-course round state: shots, collectibles, par and flags. Start reads the par and the
 * collectible total, which come from astronauts or Photon-tagged objects. It treats an AI-tagged
 * object as a sign of a race and broadcasts the first turn. Update opens the in-game menu on the
 * Menu button unless that menu or the clear menu is already open.
 */
using UnityEngine;

public class InGameStateManager : MonoBehaviour
{
    private bool isRace;
    private int aiShots;

    public int Shots { get; set; }
    public int Collectibles { get; set; }

    public int Par { get; set; }
    public int CollectiblesTotal { get; set; }
    public bool IsCarryingSuitcase { get; set; }
    public bool RockyFinished { get; set; }
    public bool SatelliteDestroyed { get; set; }
    public Team CurrentTeam { get; set; }

    public void Start()
    {
        var course = FindObjectOfType<CourseProperties>();
        Par = course.PAR;
        if (course.SecondStar == StarOptions.Astronauts)
        {
            CollectiblesTotal = FindObjectsOfType<Astronaut>().Length;
        }
        else
        {
            CollectiblesTotal = GameObject.FindGameObjectsWithTag("Photon").Length;
        }

        isRace = GameObject.FindGameObjectWithTag("AI") != null;
        aiShots = -1;
        CurrentTeam = isRace ? Team.AI : Team.Player;
        Shots = 1;
        EventManager.GlobalEvents.BroadcastTurnStartEvent(1, CurrentTeam);
    }

    public void Update()
    {
        if (Input.GetButtonUp("Menu"))
        {
            var menu = FindObjectOfType<InGameMenu>();
            var clearMenu = FindObjectOfType<CourseClearMenu>();
            if (!menu.IsOpen && !clearMenu.IsOpen)
            {
                menu.ShowMenu();
            }
        }
    }

    /// <summary>
    /// In a race, a Player turn is followed by two AI turns if callers store the result in
    /// CurrentTeam. A race starts with the AI and aiShots at -1, so the opening AI turn gets two
    /// more. After RockyFinished, and outside races, the result is always Player.
    /// </summary>
    public Team NextTeam()
    {
        if (isRace && RockyFinished)
        {
            return Team.Player;
        }

        if (isRace && CurrentTeam == Team.Player)
        {
            aiShots = 0;
            return Team.AI;
        }

        if (isRace && aiShots < 1)
        {
            aiShots++;
            return Team.AI;
        }

        return Team.Player;
    }
}
