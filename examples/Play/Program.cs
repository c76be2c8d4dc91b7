// The Unity player's part: registers the scenes, loads the main menu and plays the input actions
// read one a line from standard input, in frames of 1/60 s.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One simulated frame of 1/60 s; every action other than show and unknown ones advances the
    /// game by at least one such frame.
    /// </summary>
    const float FrameLength = 1 / 60f;
    /// <summary>
    /// Name of the last active scene Run reported; it starts null, so the first frame always prints
    /// the main menu's load.
    /// </summary>
    static string loadedScene;

    public static void Main()
    {
        // Saves go to a folder beside the program, set before the first scene is loaded.
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "SaveData");
        Scenes.Register(Path.Combine(AppContext.BaseDirectory, "Courses"));
        SceneManager.LoadScene("Scene-MainMenu");
        // One frame so the main menu's load is reported before any input line is read.
        Run(FrameLength);

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are neither echoed nor run.
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            // Echoed first so each action appears in the output before anything it causes.
            Console.WriteLine("> " + line);
            Act(words[0], words.Skip(1).ToArray());
        }
    }

    static void Run(float seconds)
    {
        // Runs whole frames while time is below seconds; the 1e-4 slack stops float rounding from
        // adding a frame: wait 0.05 runs 3 frames even if three steps sum to 0.0499999, and a zero
        // or negative wait runs none.
        for (float time = 0; time < seconds - 1e-4f && !Host.QuitRequested; time += FrameLength)
        {
            Host.RunFrame(FrameLength);
            var scene = SceneManager.GetActiveScene().name;
            // Checked after every frame, so a change of scene is printed once, on the frame it
            // happens.
            if (scene != loadedScene)
            {
                loadedScene = scene;
                Console.WriteLine("== Scene loaded: " + scene);
            }
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on any locale; a malformed number throws out of
    /// Main and ends the run.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Act(string action, string[] args)
    {
        // Arguments joined with single spaces form the object name, so names containing spaces
        // need no quoting.
        var name = string.Join(" ", args);
        switch (action)
        {
            case "click":
                var button = GameObject.Find(name)?.GetComponent<Button>();
                // A missing object or a button that is disabled or not interactable is reported
                // instead of clicked.
                if (button != null && button.interactable && button.enabled)
                    button.onClick.Invoke();
                else
                    Console.WriteLine(name + " can't be clicked");
                break;
            case "slide":
                // The last word is the value and the words before it the name: "slide Sfx Slider
                // 0.5" sets the object "Sfx Slider" to 0.5.
                GameObject.Find(string.Join(" ", args.SkipLast(1))).GetComponent<Slider>().value = Number(args.Last());
                break;
            case "toggle":
                var toggle = GameObject.Find(name).GetComponent<Toggle>();
                // Flips the current state rather than setting a given one.
                toggle.isOn = !toggle.isOn;
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(args[0]), Number(args[1]));
                break;
            case "press":
            case "release":
                // With three or more arguments the second and third give the mouse position, set
                // before the key or button named first is pressed or released.
                if (args.Length >= 3)
                    Input.mousePosition = new Vector3(Number(args[1]), Number(args[2]));
                if (action == "press")
                    Host.Press(args[0]);
                else
                    Host.Release(args[0]);
                break;
            case "wait":
                Run(Number(args[0]));
                // Returns early because Run has already advanced the time.
                return;
            case "show":
                Show(name);
                return;
            default:
                Console.WriteLine("Unknown action " + action);
                return;
        }
        // Every other handled action gets one frame so its effects take hold before the next line.
        Run(FrameLength);
    }

    /// <summary>Prints the named object, active or not, with its texts and numbers.</summary>
    static void Show(string name)
    {
        // Searches the children of every root, inactive ones included, and takes the first with
        // exactly this name.
        var found = SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(root => root.GetComponentsInChildren<Transform>(true))
            .FirstOrDefault(t => t.name == name);
        if (found == null)
        {
            Console.WriteLine(name + ": not found");
            return;
        }
        var position = found.position;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} at ({2:0.0}, {3:0.0})",
            name, found.gameObject.activeInHierarchy ? "active" : "inactive", position.x, position.y));
        // Texts of the object and all its descendants, inactive ones included.
        foreach (var text in found.GetComponentsInChildren<Text>(true))
            Console.WriteLine("  " + text.name + ": " + text.text);
        foreach (var number in found.GetComponentsInChildren<SvgNumber>(true))
        {
            // Joins each digit animator's frame index in the order found: frames 1, 2 and 0 print
            // "120".
            var digits = number.GetComponentsInChildren<SVGFrameAnimator>(true).Select(d => d.frameIndex.ToString());
            Console.WriteLine("  " + number.name + ": " + string.Concat(digits));
        }
    }
}
