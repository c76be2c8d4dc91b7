// Stand-in for Unity's engine (not Unity itself): cameras, sound, particles, animators, renderers,
// assets, UI and attributes. Nothing is drawn or heard: each keeps the state the game sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and max are dropped here; Unity's RangeAttribute keeps them as fields for the
        /// Inspector.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public static class GUI
    {
        public static bool changed { get; set; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Goes through Json.NET here, which also fills properties and dictionaries; Unity's
        /// JsonUtility reads only serializable fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Font : Object
    {
        internal static readonly Font BuiltIn = new Font("Arial");

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool ignoreListenerVolume;
        [NonSerialized] bool playing;
        [NonSerialized] List<AudioClip> oneShots;

        public bool isPlaying => playing;

        /// <summary>The clips given to PlayOneShot, oldest first (the host's view of what was heard).</summary>
        public List<AudioClip> PlayedOneShots => oneShots ??= new List<AudioClip>();

        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayedOneShots.Add(clip);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => World.Find<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Always the full screen here; in Unity it follows the camera's viewport rect.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        /// <summary>
        /// Assumes an orthographic, unrotated camera here; Unity uses the camera's full projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) / PixelsPerUnit,
                centre.y + (position.y - Screen.height / 2f) / PixelsPerUnit, centre.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        bool emissionEnabled = true;
        float rate = 10;

        public bool isPlaying => playing;
        public EmissionModule emission => new EmissionModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                system.playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                system.playing = false;
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> parameters;

        Dictionary<string, object> Parameters => parameters ??= new Dictionary<string, object>();

        /// <summary>The state last played (the host's view of what is shown).</summary>
        public string PlayedState { get; private set; }

        public void SetBool(string name, bool value) => Parameters[name] = value;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out var value) && value is true;
        /// <summary>
        /// The trigger stays true here until set otherwise; Unity resets it when a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name) => Parameters[name] = true;
        /// <summary>
        /// Layer and normalizedTime are ignored here, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayedState = stateName;
    }

    public class Renderer : Behaviour
    {
        [NonSerialized] Material instance;

        /// <summary>
        /// A fresh white Material here; Unity's first read clones the shared material.
        /// </summary>
        public Material material { get => instance ??= new Material(); set => instance = value; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public bool loop { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] points) => Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Stand-in for Unity's audio mixer; the game names its namespace only.</summary>
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font = Font.BuiltIn;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        public float value
        {
            get => current;
            set
            {
                // Clamps to a fixed 0 to 1 here; Unity clamps to minValue and maxValue, which
                // default to 0 and 1.
                value = Mathf.Clamp01(value);
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
