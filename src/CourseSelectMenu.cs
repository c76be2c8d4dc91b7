using UnityEngine;

public class CourseSelectMenu : MonoBehaviour
{
    public AudioClip RevealPathSfx;

    /// <summary>
    /// Loads "Scene-Course-chapter-course" through the loading screen.
    /// </summary>
    public void StartGame(int chapter, int course)
    {
        StartCoroutine(new SceneLoadingHelper().LoadScene(string.Format("Scene-Course-{0}-{1}", chapter, course)));
    }
}
