using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The course buttons of the selected chapter: one child per course, numbered from 1; courses up
/// to Progress can be played, and a Progress of -1 locks them all.
/// </summary>
public class CourseList : MonoBehaviour
{
    public int Chapter;
    public int Count;
    public int Progress;
    public Color ThemeColor;
    public Sprite[] CourseIcons;

    public void Refresh()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i).gameObject;
            child.SetActive(i < Count);
            if (i >= Count)
                continue;

            var course = child.GetComponent<Course>();
            course.Number = i + 1;
            var image = child.GetComponent<Image>();
            image.color = ThemeColor;
            if (CourseIcons != null && i < CourseIcons.Length)
                image.sprite = CourseIcons[i];
            child.GetComponent<Button>().interactable = course.Number <= Progress;
        }
    }
}
