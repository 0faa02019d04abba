// The host's part of the stand-in engine: what the editor and the player do around the game's
// scripts (register and build scenes, press and release keys, run frames). The game never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Seconds a frame lasts (0.02 s, 50 frames a second); FixedUpdate and physics keep steps of FixedTime.</summary>
        public static float FrameTime = 0.02f;
        public const float FixedTime = 0.02f;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly List<(GameObject obj, float at)> doomed = new List<(GameObject, float)>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        internal static bool loading;
        static string requested;
        static float now, fixedNow;

        /// <summary>The name of the active scene.</summary>
        public static string Scene { get; private set; }
        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>Adds a scene at the next build index; build creates its objects.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        internal static string SceneName(int index) => scenes[index].name;

        internal static void Request(string name)
        {
            if (!scenes.Any(s => s.name == name)) throw new ArgumentException("no scene named " + name + " is registered");
            requested = name;
        }

        /// <summary>Destroys every object of the current scene and builds the named one at once.</summary>
        public static void Load(string name)
        {
            Request(name);
            requested = null;
            foreach (var o in objects.Where(o => !o.kept).ToArray()) Remove(o);
            coroutines.Clear();
            doomed.Clear();
            Tween.running.Clear();
            loading = true;
            try { scenes.First(s => s.name == name).build(); }
            finally { loading = false; }
            Scene = name;
            foreach (var o in objects.ToArray())
                if (o.activeSelf) o.Wake();
        }

        public static Component[] Components(GameObject o) => o.components.ToArray();
        public static GameObject Find(string name) => objects.Find(o => o.name == name);
        public static void Press(KeyCode key) => pressed.Add(key);
        public static void Release(KeyCode key) => released.Add(key);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        /// <summary>One frame: Start where due, FixedUpdate and physics for each fixed step due, Update, coroutines, tweens, LateUpdate, then delayed destroys and a requested scene load.</summary>
        public static void Frame()
        {
            now += FrameTime;
            Input.down = new HashSet<KeyCode>(pressed);
            Input.up = new HashSet<KeyCode>(released);
            pressed.Clear();
            released.Clear();
            var live = objects.Where(o => o.activeSelf).SelectMany(o => o.components).ToArray();
            var behaviours = live.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                if (b.Call("Start") is IEnumerator routine) Resume(b, routine);
            }
            for (Time.inFixedStep = true; Due(fixedNow + FixedTime); fixedNow += FixedTime)
            {
                Send(behaviours, "FixedUpdate");
                foreach (var body in live.OfType<Rigidbody>()) body.Step(FixedTime);
            }
            Time.inFixedStep = false;
            Send(behaviours, "Update");
            foreach (var c in coroutines.Where(c => Due(c.at)).ToArray())
            {
                coroutines.Remove(c);
                if (c.owner) Resume(c.owner, c.routine);
            }
            Tween.Tick(FrameTime);
            Send(behaviours, "LateUpdate");
            foreach (var d in doomed.Where(d => Due(d.at)).ToArray())
            {
                doomed.Remove(d);
                Remove(d.obj);
            }
            if (requested != null) Load(requested);
        }

        static bool Due(float at) => at <= now + 0.001f;

        static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (var b in behaviours)
                if (b && b.gameObject.activeSelf) b.Call(message);
        }

        static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((owner, routine, now + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
        }

        internal static void Destroy(GameObject obj, float delay) => doomed.Add((obj, now + delay));

        static void Remove(GameObject o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            objects.Remove(o);
            foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                b.Call("OnDestroy");
        }
    }
}
