// The example host: builds the game's scenes, boots the game and runs the stand-in engine's
// frames, following one command a line on standard input (see README).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// Build indexes 0 to 3 follow this order; Host.Load throws for a name that is not registered, so
// this must come first.
Scenes.Register();
// Preload is built and woken at once; frames then run until a script requests SplashScene, which
// loads at the end of that frame.
Host.Load("Preload");
while (Host.Scene != "SplashScene") Host.Frame();
Console.WriteLine("scene: " + Host.Scene);

for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // A failing command, or an exception from a game script, prints its message, and input goes on
    // with the next line.
    try { Follow(words); }
    catch (Exception e) { Console.WriteLine($"cannot follow '{line}': {e.Message}"); }
}

static void Follow(string[] w)
{
    string Arg(int i) => i < w.Length ? w[i] : throw new ArgumentException("an argument is missing");
    switch (w[0])
    {
        // LoadScene only records the request; this frame, run in the old scene, ends by building
        // the new one.
        case "load": SceneManager.LoadScene(Arg(1)); Host.Frame(); break;
        // A press counts only during the next frame.
        case "press": Host.Press(Enum.Parse<KeyCode>(Arg(1))); break;
        case "release": Host.Release(Enum.Parse<KeyCode>(Arg(1))); break;
        // Runs round(seconds / FrameTime) frames, so wait 0.5 at 0.02 s a frame runs 25.
        case "wait": Host.Run(float.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
        case "call": Call(Find(Arg(1)), Arg(2), w.Length > 3 ? w[3] : null); break;
        case "enter": Find("Player").SendMessage("OnTriggerEnter", Collider(Arg(1))); break;
        case "exit": Find("Player").SendMessage("OnTriggerExit", Collider(Arg(1))); break;
        case "hit": Find("Player").SendMessage("OnCollisionEnter", new Collision { gameObject = Find(Arg(1)) }); break;
        // fps 25 gives 0.04 s frames while fixed steps stay at 0.02 s, so each frame then runs two
        // FixedUpdate and physics steps.
        case "fps": Host.FrameTime = 1 / float.Parse(Arg(1), CultureInfo.InvariantCulture); break;
        case "prefs": PlayerPrefs.SetInt(Arg(1), int.Parse(Arg(2))); break;
        // This guarded case must stay above the next one, which reads w[1] and would throw on a
        // bare show.
        case "show" when w.Length == 1:
            Console.WriteLine("scene: " + Host.Scene);
            Console.WriteLine("objects: " + string.Join(", ", Host.Objects.Select(o => o.name)));
            break;
        case "show": Show(Find(w[1])); break;
        default: throw new ArgumentException("unknown command " + w[0]);
    }
}

static GameObject Find(string name) => Host.Find(name) ?? throw new ArgumentException("no object named " + name);

static Collider Collider(string name) => Find(name).GetComponent<Collider>() ?? throw new ArgumentException(name + " has no collider");

// What an on-screen button or an animation event does: calls the public method on the component that has it.
static void Call(GameObject o, string name, string arg)
{
    // The first component, in the order added, with a public method of that name and arity wins;
    // with none, m is null.
    var (c, m) = Host.Components(o).SelectMany(c => c.GetType().GetMethods()
        .Where(m => m.Name == name && m.GetParameters().Length == (arg == null ? 0 : 1)).Select(m => (c, m))).FirstOrDefault();
    if (m == null) throw new ArgumentException($"{o.name} has no public method {name} taking {(arg == null ? "no" : "one")} argument");
    var type = arg == null ? null : m.GetParameters()[0].ParameterType;
    // An enum argument is parsed by member name and any other is converted with the invariant
    // culture, so "2.5" is 2.5 on any locale.
    var args = arg == null ? null : new[] { type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture) };
    // DoNotWrapExceptions lets the script's own exception, not a TargetInvocationException, reach
    // the loop's catch with its message.
    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
}

static void Show(GameObject o)
{
    Console.WriteLine("active: " + o.activeSelf);
    Console.WriteLine("position: " + o.transform.position);
    Console.WriteLine("heading: " + Format(typeof(float), o.transform.eulerAngles.y));
    foreach (var c in Host.Components(o))
    {
        var type = c.GetType();
        // The game's scripts have no namespace; their public static fields are shown too.
        var flags = BindingFlags.Public | BindingFlags.Instance | (type.Namespace == null ? BindingFlags.Static : 0);
        var values = type.GetFields(flags).Select(f => (f.Name, f.FieldType, f.DeclaringType, f.GetValue(c)))
            .Concat(type.GetProperties(flags).Select(p => (p.Name, p.PropertyType, p.DeclaringType, p.GetValue(c))));
        foreach (var (name, memberType, declaring, value) in values)
        {
            // Members declared on Component or UnityEngine.Object, such as gameObject, transform
            // and name, are skipped, as are types that Format turns into null.
            var text = declaring == typeof(Component) || declaring == typeof(UnityEngine.Object) ? null : Format(memberType, value);
            if (text != null) Console.WriteLine($"{type.Name}.{name}: {text}");
        }
    }
}

// A value of simple type as text; null for any other.
static string Format(Type type, object value) => value switch
{
    Component c => c.gameObject.name,
    UnityEngine.Object o => o.name,
    float f => f.ToString("0.###", CultureInfo.InvariantCulture),
    RectTransform r => "width " + Format(typeof(float), r.sizeDelta.x),
    IDictionary d => string.Join(", ", d.Keys.Cast<object>().Select(k => k + "=" + Format(typeof(float), d[k]))),
    _ when typeof(UnityEngine.Object).IsAssignableFrom(type) => "none",
    _ when type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Namespace == "UnityEngine" => value?.ToString() ?? "none",
    _ => null,
};
