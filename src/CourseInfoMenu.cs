/*
 * Fills the dialog with the course's name and its saved stars, keyed "chapter-course", then shows
 * it; Play starts the course it remembers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a course's name and best stars before it is played.
/// </summary>
public class CourseInfoMenu : MonoBehaviour
{
    public GameObject Dialog;
    public Text Title;
    public GameObject[] StarIcons;

    private Course course;

    public void ShowDialog(int chapter, Course course)
    {
        this.course = course;
        Title.text = FindObjectOfType<TextAssetManager>().GetCourseName(chapter, course.Number);

        int stars;
        // A course with no saved result leaves stars at 0, so every icon is off.
        SaveState.Current.CourseStars.TryGetValue(chapter + "-" + course.Number, out stars);
        for (int i = 0; i < StarIcons.Length; i++)
            StarIcons[i].SetActive(i < stars);

        Dialog.SetActive(true);
    }

    public void Play()
    {
        course.PlayCourse();
    }
}
