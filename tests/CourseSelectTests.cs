/*
 * Tests for the course select map. Each test writes a save.json before the map loads, so the map
 * starts from a chosen save state. The tests then press buttons by object name and advance
 * simulated time. They check titles, SvgNumber digits, button interactability and
 * SaveState.Current. LoadCourseSelect swaps the shipped scene for one built by
 * Scenes.CourseSelect, so the test sets the chapter layout itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CourseSelectTests : GameTest
{
    /// <summary>
    /// Writes into Application.persistentDataPath, which the GameTest constructor points at a new
    /// temp folder, so each test starts from exactly this JSON.
    /// </summary>
    static void Save(string json) => File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.json"), json);

    static string Title => Named("Title").GetComponent<Text>().text;

    static void LoadCourseSelect()
    {
        // The dictionary goes as is to Scenes.CourseSelect. The second test expects this layout to
        // keep chapter 2 locked at 2 stars on 1-1 and to open it at 3.
        Host.RegisterScene("Course Select", () => Scenes.CourseSelect(new Dictionary<int, int> { { 1, 2 }, { 2, 2 } }));
        Load("Course Select");
        Run(0.5f);
    }

    [Fact]
    public void TheMapOpensOnTheLastPlayedChapterAndMovesOnePastTheUnlockedOnes()
    {
        // With LastPlayedCourseId 2-1 the map is expected to open on Plutoids. Star counts are
        // shown as three digits, so 3 used stars reads 003.
        Save("{ \"UsedStars\": 3, \"LastPlayedCourseId\": \"2-1\", \"CourseStars\": { \"1-1\": 3 } }");
        Load("Scene-CourseSelect");
        Run(0.5f);
        Assert.Equal("Plutoids", Title);
        Assert.Equal("003", Digits(Named("Total Stars").GetComponent<SvgNumber>()));
        Assert.Equal("006", Digits(Named("Chapter 3").GetComponentInChildren<SvgNumber>()));

        // The first Next reaches Neptune. A second Next stays there, which is the "one past the
        // unlocked ones" limit in the test name. Precision 0 compares the comet's x rounded to a
        // whole number.
        Click("Next Button");
        Run(1);
        Assert.Equal("Neptune", Title);
        Assert.Equal(780, Named("Comet").GetComponent<RectTransform>().anchoredPosition.x, 0);
        Click("Next Button");
        Run(1);
        Assert.Equal("Neptune", Title);
        Click("Previous Button");
        Run(1);
        Assert.Equal("Plutoids", Title);
    }

    [Fact]
    public void ALockedChapterUnlocksWhenTheStarsReachItsRequirement()
    {
        Save("{ \"LastPlayedCourseId\": \"1-1\", \"CourseStars\": { \"1-1\": 2 } }");
        LoadCourseSelect();
        // With only 2 stars the title is still Plutoids after 3 seconds, and no stars are spent.
        Click("Next Button");
        Run(3);
        Assert.Equal("Plutoids", Title);
        Assert.False(Named("Course 1").GetComponent<Button>().interactable);
        Assert.Equal(0, SaveState.Current.UsedStars);

        // A new empty folder keeps anything the first half wrote from carrying into the second
        // load.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Save("{ \"LastPlayedCourseId\": \"1-1\", \"CourseStars\": { \"1-1\": 3 } }");
        LoadCourseSelect();
        Click("Next Button");
        Run(1);
        // The unlock plays out over time. After 1 s course 1 is still not interactable. After 2 s
        // the 3 stars are spent, the lock is hidden and only Path 3a is shown. After 3 more
        // seconds the reveal sound has played exactly once and course 1 can be clicked.
        var locked = Named("Chapter 2").GetComponentInChildren<LockedChapter>();
        Assert.False(Named("Course 1").GetComponent<Button>().interactable);
        Run(1);
        Assert.Equal(3, SaveState.Current.UsedStars);
        Assert.False(locked.Lock.activeSelf);
        Assert.False(Named("Path 3a").GetComponent<Animator>().GetBool("IsHidden"));
        Assert.True(Named("Path 3b").GetComponent<Animator>().GetBool("IsHidden"));
        Run(3);
        Assert.Equal(Find<CourseSelectMenu>().RevealPathSfx, locked.GetComponent<AudioSource>().PlayedOneShots.Single());
        Assert.True(Named("Course 1").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ACoursesInfoShowsItsBestStarsAndPlayingLoadsItThroughTheLoadingScreen()
    {
        Save("{ \"CourseStars\": { \"1-1\": 2 } }");
        Load("Scene-CourseSelect");
        Run(0.5f);
        var list = Find<CourseList>();
        // With 2 stars on 1-1, the second child of the course list is shown and the third is not,
        // and course 2 is already interactable.
        Assert.True(list.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(list.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(Named("Course 2").GetComponent<Button>().interactable);
        Assert.Equal(Named("Chapter 1").GetComponent<Chapter>().CourseIcons[0], Named("Course 1").GetComponent<Image>().sprite);

        Click("Course 1");
        Assert.Equal("Awakening - 1", Named("Course Name").GetComponent<Text>().text);
        Assert.True(Named("Star 2").activeSelf);
        // GameObject.Find also returns null for inactive objects, so this only shows that Star 3
        // is not active.
        Assert.Null(Named("Star 3"));
        Click("Play Button");
        Assert.Equal(1, Find<ChapterList>().LastPlayedCourse);
        // Checked before any frame runs: pressing Play records course 1 as last played and
        // disables every Button at once.
        Assert.All(Object.FindObjectsOfType<Button>(), button => Assert.False(button.enabled));

        // Two frames pass before the loading screen becomes the active scene.
        Host.RunFrame();
        Host.RunFrame();
        Assert.Equal("Scene-LoadingScreen", SceneManager.GetActiveScene().name);
        var progress = Named("Progress").GetComponent<RectTransform>();
        float highest = 0;
        Assert.True(RunUntil(() =>
        {
            // Unity's overloaded null check turns true once the loading screen's bar is destroyed,
            // so only live heights are sampled. The tallest sampled height must fall between 60
            // and 75.
            if (progress != null)
                highest = Mathf.Max(highest, progress.rect.height);
            return SceneManager.GetActiveScene().name == "Scene-Course-1-1";
        }, 5));
        Assert.InRange(highest, 60, 75);
    }
}
