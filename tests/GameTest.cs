/*
 * Shared base for the game tests. It holds each test's setup and checks, plus helpers that drive
 * scenes, time and input through the simulated Host. Host, Application.persistentDataPath and the
 * console are shared static state, so tests run one at a time. Every test gets a new temp save
 * folder, a random seed of 1 and the example courses registered.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh with the example's scenes and an empty save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string Courses = Path.Combine(AppContext.BaseDirectory, "Courses");
    /// <summary>The screen point of the comet while the camera follows it.</summary>
    protected static readonly Vector2 ScreenCentre = new Vector2(640, 360);

    protected GameTest()
    {
        Host.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        UnityEngine.Random.InitState(1);
        Scenes.Register(Courses);
    }

    public void Dispose()
    {
        // Errors are copied before Reset clears them. Reset runs before the assert, so a failing
        // test still leaves the host clean.
        var errors = Host.Errors.ToList();
        Host.Reset();
        Assert.Empty(errors);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // LoadScene alone does not run the scene. The two frames let it become active before the
        // caller asserts.
        Host.RunFrame();
        Host.RunFrame();
    }

    /// <summary>Loads a course scene built from an example course file, then adds more to it.</summary>
    protected static void LoadCourse(string scene, string courseFile, Action addMore = null)
    {
        var json = File.ReadAllText(Path.Combine(Courses, courseFile));
        Host.RegisterScene(scene, () =>
        {
            Scenes.Course(json);
            addMore?.Invoke();
        });
        Load(scene);
    }

    protected static void Run(float seconds) => Host.Run(seconds);

    protected static bool RunUntil(Func<bool> condition, float seconds)
    {
        // Steps at 1/60 s per frame, checking before each frame and once after the loop. A 5 s
        // limit runs about 300 frames.
        for (float time = 0; time < seconds; time += 1 / 60f)
        {
            if (condition())
                return true;
            Host.RunFrame();
        }
        return condition();
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static GameObject Named(string name) => GameObject.Find(name);

    /// <summary>
    /// Invokes the listeners directly, which skips the Button's interactable and enabled checks.
    /// Tests assert those separately.
    /// </summary>
    protected static void Click(string name) => Named(name).GetComponent<Button>().onClick.Invoke();

    protected static void Tap(string button)
    {
        Host.Press(button);
        Host.RunFrame();
        Host.Release(button);
        Host.RunFrame();
    }

    /// <summary>Presses "Tap" at the comet, drags by the given screen offset and releases.</summary>
    protected static void Drag(Vector2 offset)
    {
        // The tap starts at ScreenCentre and is held 0.1 s at each end. For WeakShot the release
        // point is (640, 300).
        Input.mousePosition = ScreenCentre;
        Host.Press("Tap");
        Run(0.1f);
        Input.mousePosition = ScreenCentre + offset;
        Run(0.1f);
        Host.Release("Tap");
        Host.RunFrame();
    }

    /// <summary>
    /// Joins the frame index of every digit animator, inactive ones included, in hierarchy order.
    /// Frames 0, 0, 3 give "003".
    /// </summary>
    protected static string Digits(SvgNumber number) =>
        string.Concat(number.GetComponentsInChildren<SVGImporter.SVGFrameAnimator>(true).Select(d => d.frameIndex));

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.02f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"Expected {expected}, got {actual}");

    /// <summary>
    /// Looked up by tag on each use, so it stays valid after a reload.
    /// </summary>
    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    protected static InGameStateManager State => Find<InGameStateManager>();
}
