// Stand-in for the engine's objects, components and player loop services: only what the game's
// scripts call. Not the game; Host.cs drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }
    public enum ForceMode { Impulse }
    public enum KeyCode { W, A, S, D, O, Escape }

    public class Object
    {
        public string name;
        internal bool destroyed, kept;
        internal virtual bool Dead => destroyed;
        public static implicit operator bool(Object o) => o != null && !o.Dead;
        /// <summary>Removes the object at the end of the frame in which the delay falls due.</summary>
        public static void Destroy(GameObject obj, float t = 0f) => Host.Destroy(obj, t);
        /// <summary>Keeps the object through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        /// <summary>Activating an object wakes the behaviours that were added while it was inactive.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && !Host.loading) Wake();
        }

        internal void Wake()
        {
            // Only Awake is sent on activation; Unity's OnEnable and OnDisable are never sent by
            // this stub.
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                b.Call("Awake");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeSelf && !Host.loading) Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value)
        {
            // A message that no behaviour declares is silently dropped here, while Unity's
            // SendMessage logs an error for it by default.
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                b.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Dead => gameObject.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        /// <summary>Calls the engine message of that name if this behaviour declares it.</summary>
        internal object Call(string message, params object[] args)
        {
            if (!methods.TryGetValue((GetType(), message), out var m))
                methods[(GetType(), message)] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
        }
    }

    /// <summary>Position and rotation in the world; there is no hierarchy, so local values are world values.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(Vector3 eulers, Space space) => rotation = space == Space.Self ? rotation * Quaternion.Euler(eulers) : Quaternion.Euler(eulers) * rotation;
        public void Translate(Vector3 translation, Space space) => position += space == Space.Self ? rotation * translation : translation;
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 point)
        {
            if ((point - position).magnitude > 1e-5f) rotation = Quaternion.LookRotation(point - position);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        public static float deltaTime => inFixedStep ? Host.FixedTime : Host.FrameTime;
        public static float fixedDeltaTime => Host.FixedTime;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are lost when the program exits, whereas Unity's
        /// PlayerPrefs saves them.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Random
    {
        /// <summary>
        /// NextSingle gives 0 up to but not including 1, whereas Unity's Random.value can also
        /// return 1.
        /// </summary>
        public static float value => System.Random.Shared.NextSingle();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads take effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.Request(Host.SceneName(sceneBuildIndex));
        public static void LoadScene(string sceneName) => Host.Request(sceneName);
    }
}
