/*
 * Tests course scenes: identification and saving, the pause menu, star awards on course clear and
 * the goal behind the second star. Each test loads a course through GameTest and drives it with
 * taps, clicks, drags or direct broadcasts on EventManager.GlobalEvents. InGameStateManager fields
 * such as Shots and Collectibles are set by hand to choose an outcome. Star totals are checked
 * both through the OnStarCountChanged event and through SaveState.Current.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : GameTest
{
    /// <summary>
    /// Reads the first Text under a child path of the pause menu, such as "Score Bar/Time".
    /// </summary>
    static Text PauseText(string path) => Named("Pause Menu").transform.Find(path).GetComponentInChildren<Text>();

    [Fact]
    public void ACourseSceneKnowsItsChapterAndCourseAndIsSavedAsLastPlayed()
    {
        // Chapter and course numbers come from the scene name "2-5", not from the 1-1.json file
        // passed in.
        LoadCourse("Scene-Course-2-5", "1-1.json");
        var course = Find<CourseProperties>();
        Assert.Equal("2-5", course.CourseId);
        Assert.Equal(2, course.ChapterNumber);
        Assert.Equal(5, course.CourseNumber);
        Assert.Equal("Plutoids - 5", PauseText("Title").text);
        // Loading the course records its id in save.json as the last one played.
        Assert.Contains("\"2-5\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
    }

    [Fact]
    public void ThePauseMenuStopsTimeSetsVolumesShowsTheScoreAndRestarts()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"),
            "{ \"MusicVolume\": 0.6, \"SfxVolume\": 0.3, \"Fullscreen\": true, \"CurrentLanguage\": \"en\" }");
        Load("Scene-Course-1-1");
        Assert.Equal("-1", PauseText("Score Bar/Time").text);
        Assert.Equal("0/0", PauseText("Score Bar/Candy").text);
        // Trace: 2 shots show "0" and 4 show "+2", so for these cases the display is shots minus
        // 2, with a plus sign when above zero.
        foreach (var (shots, score) in new[] { (2, "0"), (4, "+2") })
        {
            State.Shots = shots;
            EventManager.GlobalEvents.BroadcastTurnStartEvent(shots, Team.Player);
            Assert.Equal(score, PauseText("Score Bar/Time").text);
        }

        var pause = Find<PauseMenu>();
        Tap("Menu");
        Assert.True(Find<InGameMenu>().IsOpen);
        // While the menu is open, time stops and the pause panel is shown at full scale; Resume
        // restores time and scales it to zero.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Vector3.one, pause.transform.localScale);
        // The sliders start from the settings file written above, not from defaults.
        Assert.Equal(0.3f, pause.SfxVolume.value);
        Assert.Equal(0.6f, pause.MusicVolume.value);
        pause.SfxVolume.value = 0.8f;
        pause.MusicVolume.value = 0.4f;
        Assert.Equal(0.8f, AudioListener.volume);
        Assert.Equal(0.4f, Find<BackgroundMusic>().Volume);
        Click("Resume Button");
        Assert.False(Find<InGameMenu>().IsOpen);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Vector3.zero, pause.transform.localScale);
        // Resuming writes the changed SFX volume back to settings.json.
        Assert.Contains("0.8", File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.json")));

        var before = Find<CourseProperties>();
        Click("Restart Button");
        Host.RunFrame();
        Assert.Equal("Scene-Course-1-1", SceneManager.GetActiveScene().name);
        // Restart reloads the scene, so a new CourseProperties instance replaces the old one.
        Assert.NotEqual(before, Find<CourseProperties>());
    }

    [Fact]
    public void ClearingACourseAwardsAndKeepsTheBestStars()
    {
        var totals = new List<int>();
        // Kept in a variable so the same delegate can be removed in finally; the handler would
        // otherwise stay on the static event for later tests.
        System.Action<int> onStars = totals.Add;
        EventManager.GlobalEvents.OnStarCountChanged += onStars;
        try
        {
            Load("Scene-Course-1-1");
            var clear = Find<CourseClearMenu>();
            Run(1);
            // A downward drag launches the player; RunUntil then waits up to 8 seconds for the
            // clear menu.
            Drag(new Vector2(0, -160));
            Assert.True(RunUntil(() => clear.IsOpen, 8));
            Assert.Equal(3, clear.StarIcons.Count(star => star.activeSelf));
            Assert.All(clear.StarIcons, star => Assert.True(star.activeSelf));
            // The event fired once, with a total of 3.
            Assert.Equal(new[] { 3 }, totals);
            Tap("Menu");
            Assert.False(Find<InGameMenu>().IsOpen);
            Click("Continue Button");
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Scene-CourseSelect", 6));

            Load("Scene-Course-1-1");
            // Five shots earn only 2 stars on replay. The event does not fire again, and the saved
            // best and total both stay at 3.
            State.Shots = 5;
            Find<Wormhole>().BroadcastCourseClear();
            Assert.Equal(2, Find<CourseClearMenu>().StarIcons.Count(star => star.activeSelf));
            Assert.False(Find<CourseClearMenu>().StarIcons[2].activeSelf);
            Assert.Equal(new[] { 3 }, totals);
            Assert.Equal(3, SaveState.Current.CourseStars["1-1"]);
            Assert.Equal(3, SaveState.Current.TotalStars);
        }
        finally
        {
            EventManager.GlobalEvents.OnStarCountChanged -= onStars;
        }
    }

    [Fact]
    public void TheSecondStarFollowsTheCoursesGoal()
    {
        Load("Scene-Course-1-2");
        var course = Find<CourseProperties>();
        var clear = Find<CourseClearMenu>();
        var state = State;
        // Nine shots are fixed for every case, giving one star before the goal is checked.
        state.Shots = 9;
        var cases = new (StarOptions goal, System.Action<InGameStateManager> play, int stars)[]
        {
            (StarOptions.Candy, s => { }, 1),
            (StarOptions.Candy, s => s.Collectibles = 1, 2),
            (StarOptions.Astronauts, s => s.Collectibles = 0, 1),
            (StarOptions.Race, s => s.RockyFinished = true, 1),
            (StarOptions.Race, s => s.RockyFinished = false, 2),
            (StarOptions.Luggage, s => s.IsCarryingSuitcase = false, 1),
            (StarOptions.Luggage, s => s.IsCarryingSuitcase = true, 2),
            (StarOptions.Satellites, s => s.SatelliteDestroyed = true, 1),
            (StarOptions.Satellites, s => s.SatelliteDestroyed = false, 2),
        };
        // The same state is reused and each play action changes only its own field, so
        // Collectibles is still 1 when the Astronauts case starts and that case sets it back to 0.
        foreach (var (goal, play, stars) in cases)
        {
            course.SecondStar = goal;
            play(state);
            // Each broadcast recounts the stars shown in the same clear menu.
            EventManager.GlobalEvents.BroadcastCourceClearEvent();
            Assert.Equal(stars, clear.StarIcons.Count(star => star.activeSelf));
        }
    }
}
