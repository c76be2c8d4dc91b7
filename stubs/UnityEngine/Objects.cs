// Stand-in for Unity's engine (not Unity itself): objects, components, transforms, cloning and
// destruction, with the messages that Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Returns the bare name; Unity's ToString adds the type name in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => World.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => World.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            World.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            World.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            World.Clone(original, parent, false, (position, rotation));

        public static void Destroy(Object obj) => World.pendingDestroys.Add(obj);
        public static void DontDestroyOnLoad(Object target) => World.GameObjectOf(target).transform.root.gameObject.kept = true;

        public static T FindObjectOfType<T>() where T : Object => World.Find<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => World.Find<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            World.objects.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour behaviour)
                World.Woken(behaviour);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
                World.ActiveChanged(this, !was);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            World.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// Any string is simply compared, so an undefined tag just fails to match; Unity throws for
        /// a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Calls the named method on every MonoBehaviour of the object, disabled ones too.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no behaviour declares is skipped silently here; Unity's default
            // RequireReceiver option logs an error in that case.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
                World.Send(behaviour, methodName, value);
        }

        /// <summary>
        /// Matches the whole name only, so a '/' in it is never walked as a path; Unity's Find
        /// treats '/' as a hierarchy path.
        /// </summary>
        public static GameObject Find(string name) => World.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that is not defined returns an empty array here; Unity throws instead.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        public override string name { get => owner?.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public bool CompareTag(string tag) => owner.tag == tag;
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour && owner.activeInHierarchy && behaviour.awoken)
                    World.Send(behaviour, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            World.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in World.coroutines.Where(c => c.owner == (object)this))
                coroutine.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue;
        internal float localAngle;
        internal Vector3 localScaleValue = Vector3.one;
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        public Quaternion localRotation { get => Quaternion.Euler(0, 0, localAngle); set => localAngle = value.Degrees; }

        internal float WorldAngle => (parentTransform?.WorldAngle ?? 0) + localAngle;
        internal Vector3 LossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.LossyScale, localScaleValue);

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, WorldAngle);
            set => localAngle = value.Degrees - (parentTransform?.WorldAngle ?? 0);
        }

        public Vector3 right
        {
            get => Vector3.Rotate(Vector3.right, WorldAngle);
            set => Turn(value, 0);
        }

        public Vector3 up
        {
            get => Vector3.Rotate(Vector3.up, WorldAngle);
            set => Turn(value, 90);
        }

        void Turn(Vector3 direction, float offset)
        {
            if (direction.x * direction.x + direction.y * direction.y < 1e-12f)
                return;
            rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - offset);
        }

        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Rotate(Vector3.Scale(LossyScale, point), WorldAngle);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Vector3.Rotate(point - position, -WorldAngle);
            var scale = LossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        static float Divide(float value, float by) => by == 0 ? 0 : value / by;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool was = owner.activeInHierarchy;
            var worldPosition = position;
            var worldAngle = WorldAngle;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localAngle = worldAngle - (newParent?.WorldAngle ?? 0);
            }
            if (was != owner.activeInHierarchy)
                World.ActiveChanged(owner, !was);
        }

        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.name == part);
            }
            return found;
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here; Unity moves a root object to the top of its
            // scene.
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>A transform with a size; anchors and layout are not modelled.</summary>
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta = new Vector2(100, 100);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }

    /// <summary>The stand-in's object registry and the lifecycle messages.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<MonoBehaviour> deferredAwakes;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();

        internal static IEnumerable<T> Find<T>() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject))
                    yield return g;
        }

        internal static GameObject GameObjectOf(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                var result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine)
                    behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake and OnEnable for a new component: now if its object is active, after the
        /// whole scene while one is being built, on activation otherwise.</summary>
        internal static void Woken(MonoBehaviour behaviour)
        {
            if (deferredAwakes != null)
                deferredAwakes.Add(behaviour);
            else if (behaviour.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnEnable");
        }

        internal static void BeginBuilding() => deferredAwakes = new List<MonoBehaviour>();

        internal static void EndBuilding()
        {
            var awakes = deferredAwakes;
            deferredAwakes = null;
            foreach (var behaviour in awakes)
                Wake(behaviour);
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            foreach (var behaviour in root.components.OfType<MonoBehaviour>().ToList())
            {
                if (nowActive)
                    Woken(behaviour);
                else if (behaviour.awoken)
                {
                    if (behaviour.enabled)
                        Send(behaviour, "OnDisable");
                    behaviour.StopAllCoroutines();
                }
            }
            foreach (var child in root.transform.children.ToList())
            {
                if (child.gameObject.active)
                    ActiveChanged(child.gameObject, nowActive);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                        Send(behaviour, "OnDisable");
                    behaviour.StopAllCoroutines();
                    Send(behaviour, "OnDestroy");
                }
                component.owner.components.Remove(component);
                component.destroyed = true;
                return;
            }
            var root = (GameObject)obj;
            var all = Subtree(root).ToList();
            if (root.activeInHierarchy)
                root.SetActive(false);
            foreach (var g in all)
            {
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                    Send(behaviour, "OnDestroy");
            }
            root.transform.parentTransform?.children.Remove(root.transform);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components)
                    c.destroyed = true;
                objects.Remove(g);
            }
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var batch = pendingDestroys.ToList();
                pendingDestroys.Clear();
                foreach (var obj in batch)
                    DestroyNow(obj);
            }
        }

        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? placement) where T : Object
        {
            var source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, worldPositionStays);
            if (placement.HasValue)
            {
                copy.transform.position = placement.Value.Item1;
                copy.transform.rotation = placement.Value.Item2;
            }
            if (copy.activeInHierarchy)
            {
                foreach (var g in Subtree(copy).Where(g => g.activeInHierarchy).ToList())
                    foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList())
                        Woken(behaviour);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = source.active;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Copies what Unity would serialize: every field of the engine's own types, the
        /// public fields of the game's; references into the copied hierarchy point at the copy.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    // Private fields of the game's types are skipped even when marked
                    // SerializeField, though Unity's Instantiate copies those.
                    if (!engineType && !field.IsPublic)
                        continue;
                    field.SetValue(to, MapValue(field.GetValue(from), map));
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(MapValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(MapValue(item, map));
                return copy;
            }
            // Any other reference, such as a dictionary or a plain class instance, is shared with
            // the original. Unity gives the clone its own copy of a serializable class and leaves
            // a dictionary at the clone's initial value.
            return value;
        }
    }
}
