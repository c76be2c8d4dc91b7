/*
 * When the shared course-clear event fires, opens the modal dialog, counts stars from the game
 * state and the course's settings, saves the result if it beats the best and shows that many star
 * icons. Start subscribes and OnDestroy unsubscribes, so a destroyed menu is no longer called.
 */
using UnityEngine;

/// <summary>
/// Opens when the course is cleared, awards its stars (the clear, the second-star goal, the PAR)
/// and keeps the course's best in the save state.
/// </summary>
public class CourseClearMenu : MonoBehaviour
{
    public GameObject[] StarIcons;

    public bool IsOpen { get; private set; }

    private void Start()
    {
        EventManager.GlobalEvents.OnCourseClear += GlobalEvents_OnCourseClear;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnCourseClear -= GlobalEvents_OnCourseClear;
    }

    private void GlobalEvents_OnCourseClear()
    {
        IsOpen = true;
        StartCoroutine(new MenuAnimationHelper().ShowModalDialog());
        EventManager.GlobalEvents.BroadcastModalDialogOpenedEvent(ModalDialogType.CourseClear);

        // Both are looked up when the course is cleared; if either is missing, the lines below
        // throw.
        var state = FindObjectOfType<InGameStateManager>();
        var course = FindObjectOfType<CourseProperties>();
        // From 1 to 3: clearing gives 1, and the second-star goal and PAR add one each, so 4 shots
        // with PAR 4 and the goal met give 3.
        int stars = 1;
        if (SecondStarEarned(course.SecondStar, state))
            stars++;
        if (state.Shots <= course.PAR)
            stars++;

        var save = SaveState.Current;
        int best;
        // Saves only a first result or a better one; an equal result is not saved, and a course
        // with no CourseId is never saved.
        if (course.CourseId != null && (!save.CourseStars.TryGetValue(course.CourseId, out best) || stars > best))
        {
            save.CourseStars[course.CourseId] = stars;
            save.Save();
            EventManager.GlobalEvents.BroadcastStarCountChangedEvent(save.TotalStars);
        }

        for (int i = 0; i < StarIcons.Length; i++)
            StarIcons[i].SetActive(i < stars);
    }

    private static bool SecondStarEarned(StarOptions goal, InGameStateManager state)
    {
        switch (goal)
        {
            case StarOptions.Race:
                return !state.RockyFinished;
            case StarOptions.Luggage:
                return state.IsCarryingSuitcase;
            case StarOptions.Satellites:
                return !state.SatelliteDestroyed;
            default:
                // Any other goal needs every collectible; with none in the course it is always
                // earned.
                return state.Collectibles >= state.CollectiblesTotal;
        }
    }

    public void Continue()
    {
        StartCoroutine(new SceneLoadingHelper().LoadScene("Scene-CourseSelect"));
    }
}
