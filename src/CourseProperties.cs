/*
 * Holds per-course editor settings. On Awake it instantiates the gameplay systems, tints their
 * Background child and reads the chapter and course numbers from the active scene name. Start then
 * records the course as last played, saving only when it changed. If a scene name fails the course
 * regex, the IDs stay unset and nothing is saved.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CourseProperties : MonoBehaviour
{
  public string CourseId { get; private set; }
  public int ChapterNumber { get; private set; }
  public int CourseNumber { get; private set; }

  public int PAR;
  public TextAsset Map;
  public StarOptions SecondStar;
  public AudioClip Music;
  public bool PlayIntro;
  public GameObject[] IntroObjects;
  public GameObject GameplaySystems;
  public Color BackgroundColor = Color.white;
  public Color WallColor = Color.black;

  private void OnValidate()
  {
    // Runs whenever inspector values change, so tagged walls that have a LineRenderer show the
    // current WallColor in the editor.
    var walls = GameObject.FindGameObjectsWithTag("Wall");

    foreach (var wall in walls)
    {
      var line = wall.GetComponent<LineRenderer>();
      if (line == null) continue;

      line.startColor = WallColor;
      line.endColor = WallColor;
    }
  }

  void Awake()
  {
    var systems = Instantiate(GameplaySystems);
    systems.transform.Find("Background").GetComponent<Renderer>().material.color = BackgroundColor;

    // Extracting chapter and course number + hack to avoid storing them
    string sceneName = SceneManager.GetActiveScene().name;
    if (!GlobalConstants.Courses.CourseNameRegex.IsMatch(sceneName))
    {
      return;
    }

    // For a scene named Scene-Course-2-5, CourseId becomes 2-5, ChapterNumber 2 and CourseNumber
    // 5.
    CourseId = sceneName.Substring("Scene-Course-".Length);
    ChapterNumber = int.Parse(CourseId.Split('-')[0]);
    CourseNumber = int.Parse(CourseId.Split('-')[1]);
  }

  void Start()
  {
    string sceneName = SceneManager.GetActiveScene().name;
    if (!GlobalConstants.Courses.CourseNameRegex.IsMatch(sceneName))
    {
      return;
    }

    if (SaveState.Current.LastPlayedCourseId != CourseId)
    {
      SaveState.Current.LastPlayedCourseId = CourseId;
      SaveState.Current.Save();
    }
  }
}
