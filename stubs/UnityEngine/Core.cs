// Stands in for the Unity engine's object model and player loop (UnityEngine; the engine is not
// rebuilt). Objects, components, prefab copies, activation, destruction, messages, Invoke and
// coroutines run for real in Unity's frame order; the host and the tests call PlayerLoop.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool Dead => dead;

        /// <summary>A destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static T Instantiate<T>(T original) where T : Object => (T) PlayerLoop.Copy(original);

        /// <summary>Destroys a GameObject at the end of the frame.</summary>
        public static void Destroy(Object obj) => PlayerLoop.destroying.Add((GameObject) obj);

        /// <summary>
        /// Passing a component throws an invalid cast here, unlike Unity, which keeps that
        /// component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject) target).kept = true;

        public static T FindObjectOfType<T>() where T : Object =>
            PlayerLoop.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, asset, active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !dead && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            var before = PlayerLoop.Snapshot(this);
            active = value;
            PlayerLoop.Apply(before);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component) Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy) PlayerLoop.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public static GameObject Find(string name) => PlayerLoop.Live().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool Dead => dead || gameObject is { dead: true };

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, Time.time + time));

        /// <summary>
        /// Returns nothing here, unlike Unity, which returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(new PlayerLoop.Routine { owner = this, it = routine });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>Every transform is a RectTransform; positions are not composed with the parent's.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is never read here, where Unity uses it to decide whether the world
        /// position is kept.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var before = PlayerLoop.Snapshot(gameObject);
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            PlayerLoop.Apply(before);
        }

        /// <summary>
        /// On a root object the parent is null and this throws, unlike Unity, which reorders root
        /// objects in the scene.
        /// </summary>
        public void SetAsLastSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        /// <summary>
        /// Adds the angles directly, where Unity composes the rotation in local space, so the
        /// results differ once more than one axis turns.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Rect rect;
        public Vector2 anchoredPosition;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent here never adds the required component as Unity
        /// does.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Only names passed to Register are found here; Unity loads from the project's Resources
        /// folders.
        /// </summary>
        public static T Load<T>(string path) where T : Object => prefabs.TryGetValue(path, out var p) ? p as T : null;

        /// <summary>Makes an inactive object a prefab asset under that name: scene loads leave it be.</summary>
        public static void Register(string name, GameObject prefab)
        {
            prefab.asset = true;
            prefabs[name] = prefab;
        }
    }

    public class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float end;

        /// <summary>
        /// The end time is fixed at construction, so a reused instance stops waiting after its
        /// first use, unlike Unity, where each yield starts a new wait.
        /// </summary>
        public WaitForSeconds(float seconds) => end = Time.time + seconds;

        public override bool keepWaiting => Time.time < end;
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public static class Time
    {
        /// <summary>
        /// Always FrameTime here, where Unity measures the real duration of the last frame.
        /// </summary>
        public static float deltaTime => PlayerLoop.FrameTime;

        public static float time { get; internal set; }

        internal static int frameCount;
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Log("Error: " + message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void Break() => Log("Debug.Break");
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool isMobilePlatform { get; set; }

        public static string persistentDataPath { get; set; } = ".";

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => Console.WriteLine("[Application] open " + url);

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback("00000000-0000-0000-0000-000000000000", false, string.Empty);
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here, where Unity reports the actual screen.
        /// </summary>
        public static int width { get; } = 1080;

        public static int height { get; } = 1920;
    }

    /// <summary>
    /// Runs frames in Unity's order: Start, Update, Invoke'd methods, coroutines, tweens,
    /// end-of-frame coroutines, destruction, then a pending scene load.
    /// </summary>
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 30;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public object wait;
            public int frame;
        }

        /// <summary>The active objects at the top of the hierarchy, in creation order.</summary>
        public static List<GameObject> Roots => Live().Where(g => g.transform.parent is null).ToList();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy).ToList();

        public static void Frame()
        {
            Time.time += FrameTime;
            Time.frameCount++;
            // Only Start and Update are sent each frame; there is no FixedUpdate or LateUpdate
            // pass as in Unity.
            foreach (var b in behaviours.ToList())
            {
                if (!b.started && Running(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            foreach (var b in behaviours.ToList())
            {
                if (b.started && Running(b)) Send(b, "Update");
            }

            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target != null) Send(i.target, i.method);
            }

            Resume(false);
            global::LeanTween.Update();
            Resume(true);
            DestroyPending();
            SceneManager.LoadPending();
            Input.NextFrame();
        }

        /// <summary>Destroys every object and clears what the stand-ins hold, for a new start.</summary>
        public static void Reset()
        {
            destroying.AddRange(objects.Where(g => g.transform.parent is null));
            DestroyPending();
            objects.ForEach(g => g.dead = true);
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            Resources.prefabs.Clear();
            SceneManager.Clear();
            Input.Clear();
            Time.time = 0;
            global::LeanTween.tweens.Clear();
            global::MNPopup.Open.Clear();
            global::Kakera.Unimgpicker.Chosen = null;
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            Facebook.Unity.FB.IsLoggedIn = false;
            Billing.Store.Clear();
        }

        private static bool Running(MonoBehaviour b) => !b.Dead && b.gameObject.activeInHierarchy;

        internal static object Send(MonoBehaviour b, string method)
        {
            var key = (b.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }

                methods[key] = m;
            }

            try
            {
                var result = m?.Invoke(b, null);
                if (result is IEnumerator routine) b.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static void Step(Routine r)
        {
            if (!r.it.MoveNext())
            {
                routines.Remove(r);
                return;
            }

            r.wait = r.it.Current;
            r.frame = Time.frameCount;
            if (!routines.Contains(r)) routines.Add(r);
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r)) continue;
                if (!Running(r.owner))
                {
                    routines.Remove(r);
                    continue;
                }

                if (r.wait is WaitForEndOfFrame != endOfFrame) continue;
                if (!endOfFrame && r.frame == Time.frameCount) continue;
                if (r.wait is CustomYieldInstruction c && c.keepWaiting) continue;
                Step(r);
            }
        }

        internal static void Wake(Component c)
        {
            if (c is not MonoBehaviour b || b.awake) return;
            b.awake = true;
            behaviours.Add(b);
            // Only Awake is sent. Unity would also send OnEnable here and on every later
            // reactivation, which this loop never sends.
            Send(b, "Awake");
        }

        internal static List<(GameObject g, bool was)> Snapshot(GameObject root) =>
            Subtree(root).Select(g => (g, g.activeInHierarchy)).ToList();

        /// <summary>Wakes what has become active and disables what has stopped being active.</summary>
        internal static void Apply(List<(GameObject g, bool was)> before)
        {
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (now == was) continue;
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now) Wake(b);
                    else if (b.awake) Send(b, "OnDisable");
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(t => Subtree(t.gameObject)));

        internal static void DestroyPending()
        {
            while (destroying.Count > 0)
            {
                var batch = destroying.SelectMany(Subtree).Distinct().Where(g => !g.dead).ToList();
                destroying.Clear();
                var awake = batch.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awake).ToList();
                foreach (var b in awake.Where(b => b.gameObject.activeInHierarchy).ToList()) Send(b, "OnDisable");
                foreach (var b in awake) Send(b, "OnDestroy");
                foreach (var g in batch)
                {
                    g.dead = true;
                    g.transform.parentTransform?.children.Remove(g.transform);
                }

                objects.RemoveAll(g => g.dead);
                behaviours.RemoveAll(b => b.Dead);
            }
        }

        /// <summary>
        /// Instantiate: copies the hierarchy; serialized fields (public or [SerializeField]) are
        /// copied, and those pointing into the copied hierarchy point at the copies.
        /// </summary>
        internal static Object Copy(Object original)
        {
            var source = original as GameObject ?? ((Component) original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from) CopyFields(from, (Component) pair.Value, map);
            }

            copy.SetActive(source.active);
            return map[original];
        }

        private static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { active = parent is not null && g.active };
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.parentTransform = parent;
            parent?.children.Add(c.transform);
            foreach (var comp in g.components.Skip(1))
            {
                var n = (Component) Activator.CreateInstance(comp.GetType());
                c.Attach(n);
                map[comp] = n;
            }

            foreach (var child in g.transform.children) Clone(child.gameObject, c.transform, map);
            return c;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var value = f.GetValue(from);
                    // Plain references such as lists or arrays end up shared by the original and
                    // the copy here, while Unity's Instantiate gives the copy its own.
                    f.SetValue(to, value is Object o && map.TryGetValue(o, out var c) ? c : value is UnityEventBase e ? e.Copy() : value);
                }
            }
        }
    }
}
