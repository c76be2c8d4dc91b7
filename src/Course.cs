/*
 * Course button actions. ShowInfo opens the info dialog for this course in the CourseList's
 * current chapter. PlayCourse records the chapter and course as last played, disables every Button
 * found, then starts the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class Course : MonoBehaviour
{
    public int Number;

    public void ShowInfo()
    {
        var chapter = FindObjectOfType<CourseList>().Chapter;
        FindObjectOfType<CourseInfoMenu>().ShowDialog(chapter, this);
    }

    public void PlayCourse()
    {
        var chapterList = FindObjectOfType<ChapterList>();
        var courseList = FindObjectOfType<CourseList>();
        var chapter = courseList.Chapter;
        var course = Number;
        chapterList.LastPlayedChapter = courseList.Chapter;
        chapterList.LastPlayedCourse = Number;
        foreach (var button in FindObjectsOfType<Button>())
        {
            button.enabled = false;
        }

        FindObjectOfType<CourseSelectMenu>().StartGame(chapter, course);
    }
}
