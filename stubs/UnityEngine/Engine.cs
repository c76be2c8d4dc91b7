// Stand-in for Unity's engine (not Unity itself): time, input, coroutines, scenes, the frame loop,
// logging, and the host hooks through which a host program plays Unity's player part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.unscaledTime + time;
        }

        /// <summary>
        /// Counts the host-driven unscaledTime here; Unity counts real time.
        /// </summary>
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> ready;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool CanResume => Time.frameCount > frame && (ready == null || ready());

        internal void Step()
        {
            while (!done)
            {
                bool moved;
                try
                {
                    moved = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                frame = Time.frameCount;
                ready = Wait(current);
                return;
            }
        }

        static Func<bool> Wait(object instruction)
        {
            switch (instruction)
            {
                case WaitForSeconds seconds:
                    float until = Time.time + seconds.seconds;
                    return () => Time.time >= until;
                case CustomYieldInstruction custom:
                    return () => !custom.keepWaiting;
                case Coroutine other:
                    return () => other.done;
                case AsyncOperation operation:
                    return () => operation.isDone;
                default:
                    return null;
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static readonly Dictionary<string, int> downFrames = new Dictionary<string, int>();
        static readonly Dictionary<string, int> upFrames = new Dictionary<string, int>();

        /// <summary>Screen pixels; the setter is the host's.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An unknown button gives false here, while Unity throws for a button not set up in its
        /// Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => downFrames.TryGetValue(buttonName, out var frame) && frame == Time.frameCount;
        public static bool GetButtonUp(string buttonName) => upFrames.TryGetValue(buttonName, out var frame) && frame == Time.frameCount;

        internal static void Press(string buttonName) => downFrames[buttonName] = Time.frameCount + 1;
        internal static void Release(string buttonName) => upFrames[buttonName] = Time.frameCount + 1;

        internal static void Reset()
        {
            downFrames.Clear();
            upFrames.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to LinuxPlayer here, and isEditor to false, whatever runs the code; Unity reports
        /// the actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Where the game saves; the setter is the host's.</summary>
        public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;

        /// <summary>
        /// Only sets a flag here; Unity closes the player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the actual window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        /// <summary>
        /// Setting it only stores the value here; Unity switches the window mode.
        /// </summary>
        public static bool fullScreen { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.Out.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.Error.WriteLine(message);
        public static void LogError(object message, Object context = null) => Console.Error.WriteLine(message);

        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception);
            Console.Error.WriteLine(exception);
        }

        /// <summary>
        /// Does nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0)
        {
        }
    }

    /// <summary>
    /// The host's part, which Unity's player does: members that Unity does not have, used by the
    /// host program and the tests, never by the game.
    /// </summary>
    public static class Host
    {
        /// <summary>Exceptions thrown by the game's messages and coroutines, logged as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers a scene; its build index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.scenes.Add((name, build));

        public static void Press(string buttonName) => Input.Press(buttonName);
        public static void Release(string buttonName) => Input.Release(buttonName);

        public static void Run(float seconds, float frameLength = 1 / 60f)
        {
            for (float run = 0; run < seconds - 1e-4f; run += frameLength)
                RunFrame(frameLength);
        }

        public static void RunFrame(float frameLength = 1 / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameLength;
            Time.unscaledTime += frameLength;
            float scaled = frameLength * Time.timeScale;
            Time.time += scaled;

            Each(b => !b.started, b =>
            {
                b.started = true;
                World.Send(b, "Start");
            });

            fixedTime += scaled;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each(b => b.started, b => World.Send(b, "FixedUpdate"));
                Physics2D.Step(Time.fixedDeltaTime);
            }

            Time.deltaTime = scaled;
            Each(b => b.started, b => World.Send(b, "Update"));
            foreach (var coroutine in World.coroutines.ToList())
            {
                if (coroutine.done)
                    continue;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                else if (coroutine.CanResume)
                    coroutine.Step();
            }
            World.coroutines.RemoveAll(c => c.done);
            Each(b => b.started, b => World.Send(b, "LateUpdate"));
            World.FlushDestroys();
            SceneManager.EndOfFrame();
        }

        static float fixedTime;

        static void Each(Func<MonoBehaviour, bool> filter, Action<MonoBehaviour> action)
        {
            foreach (var g in World.Live())
            {
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!behaviour.destroyed && behaviour.awoken && behaviour.enabled && g.activeInHierarchy && filter(behaviour))
                        action(behaviour);
                }
            }
        }

        /// <summary>Destroys everything (OnDestroy runs) and clears scenes, time and input.</summary>
        public static void Reset()
        {
            foreach (var g in World.Live().Where(g => g.transform.parent == null))
                World.DestroyNow(g);
            World.objects.Clear();
            World.pendingDestroys.Clear();
            World.coroutines.Clear();
            SceneManager.Reset();
            Physics2D.contacts.Clear();
            Input.Reset();
            Errors.Clear();
            QuitRequested = false;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            AudioListener.volume = 1;
            Screen.fullScreen = true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int sceneIndex;

        internal AsyncOperation(int sceneIndex)
        {
            this.sceneIndex = sceneIndex;
        }

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int index;

        public string name => index >= 0 && index < SceneManager.scenes.Count ? SceneManager.scenes[index].name : null;
        public int buildIndex => index;

        public GameObject[] GetRootGameObjects() =>
            World.Live().Where(g => g.transform.parent == null && !g.kept).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static int active = -1;
        static int pending = -1;

        static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

        public static Scene GetActiveScene() => new Scene { index = active };
        public static Scene GetSceneByName(string name) => new Scene { index = IndexOf(name) };
        /// <summary>
        /// Only checks the index here and leaves the active scene unchanged; Unity makes the given
        /// loaded scene active.
        /// </summary>
        public static bool SetActiveScene(Scene scene) => scene.index >= 0;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(IndexOf(sceneName), mode);

        /// <summary>
        /// The mode is ignored here: every load replaces the non-kept roots, where Unity's Additive
        /// keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
                Debug.LogError($"Scene {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
            else
                pending = sceneBuildIndex;
        }

        /// <summary>
        /// The mode is ignored here as well.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation(IndexOf(sceneName));
            operations.Add(operation);
            return operation;
        }

        internal static void EndOfFrame()
        {
            foreach (var operation in operations.ToList())
            {
                // Progress climbs 0.3 per frame end here, so with activation allowed the scene
                // builds at the third frame end after the call; in Unity the pace follows the real
                // load.
                operation.progress = Mathf.Min(0.9f, operation.progress + 0.3f);
                if (operation.progress >= 0.9f && operation.allowSceneActivation)
                {
                    operations.Remove(operation);
                    Build(operation.sceneIndex);
                    operation.progress = 1;
                    operation.isDone = true;
                }
            }
            if (pending >= 0)
            {
                int index = pending;
                pending = -1;
                Build(index);
            }
        }

        static void Build(int index)
        {
            foreach (var g in World.Live().Where(g => g.transform.parent == null && !g.kept))
                World.DestroyNow(g);
            active = index;
            World.BeginBuilding();
            try
            {
                scenes[index].build();
            }
            finally
            {
                World.EndBuilding();
            }
        }

        internal static void Reset()
        {
            scenes.Clear();
            operations.Clear();
            active = pending = -1;
        }
    }
}
