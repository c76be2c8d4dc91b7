/*
 * Editor-set data for one chapter marker on the chapter map.
 */
using UnityEngine;

public class Chapter : MonoBehaviour
{
    public int Number;
    public int Progress;
    public int CourseCount;
    public string Name;
    public Color ThemeColor;
    public int RequiredStars;
    public Sprite[] CourseIcons;
}
