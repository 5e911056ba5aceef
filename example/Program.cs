// The start: plays the engine's part. Builds the level scene, stores LEVEL as the custom level, then
// runs the typed commands (see README.md) until the input ends.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    /// <summary>
    /// Public and private, instance and static, so set and click reach any member a class declares.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static void Main(string[] args)
    {
        // When no HTTP_PROXY variable is set, HttpClient instances that use the default proxy are
        // routed to this local address instead.
        if (Environment.GetEnvironmentVariable("HTTP_PROXY") == null)
            System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9");
        LevelScene.Build();
        // The optional first argument is stored under ProceduralLevel.LEVEL_ID before any frame
        // runs, so it is in place when Engine.Step first calls Start.
        if (args.Length > 0) PlayerPrefs.SetString(ProceduralLevel.LEVEL_ID, args[0]);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            // A failing command prints one error line and the loop goes on; reflection wraps
            // exceptions from invoked code, so the inner one is reported instead.
            try
            {
                Run(w);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "pref":
                // The value is stored as an int when it parses as one, else as a float, else as a
                // string: 3 gives an int, 3.5 a float and on a string.
                if (int.TryParse(w[2], out int i)) PlayerPrefs.SetInt(w[1], i);
                else if (float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) PlayerPrefs.SetFloat(w[1], f);
                else PlayerPrefs.SetString(w[1], w[2]);
                break;
            // Both hold button 0 at x, y for one frame; Engine.Step reports a press only on the
            // first held frame after a release, so move after down is a drag.
            case "down":
            case "move":
                Engine.Mouse(F(w[1]), F(w[2]), true);
                Engine.Step();
                break;
            case "up":
                // Releases the button where the pointer last was; the next frame reports the
                // release through GetMouseButtonUp.
                Engine.Mouse(Input.mousePosition.x, Input.mousePosition.y, false);
                Engine.Step();
                break;
            case "step":
                Engine.Step(w.Length > 1 ? int.Parse(w[1]) : 1);
                break;
            case "click":
                Click(Find(w[1]), w[2], w.Length > 3 ? w[3] : null);
                break;
            case "set":
                // A component of OBJECT, or a game class for its static members; the stand-ins' switches
                // and the flags that only a purchase may set are out of reach.
                object target = Find(w[1]).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == w[2]);
                // With no such component, the name is looked up among the types of the game's
                // assembly, and target stays null so only static members can be set.
                Type type = target?.GetType() ?? typeof(DrawingManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == w[2]) ?? throw new ArgumentException("no component " + w[2]);
                // The first member of that name is used; a name with none throws, and the loop
                // prints that as an error.
                MemberInfo member = type.GetMember(w[3], Members)[0];
                if (w[3] == "adsEnabled" || w[3] == "shopEnabled")
                {
                    Console.WriteLine(w[3] + " is set by a purchase alone");
                    break;
                }
                Type valueType = member is FieldInfo fi ? fi.FieldType : ((PropertyInfo)member).PropertyType;
                // The remaining words are joined back with single spaces, so an object name that
                // holds a space survives.
                object value = Convert(string.Join(" ", w.Skip(4)), valueType);
                if (member is FieldInfo field) field.SetValue(target, value); else ((PropertyInfo)member).SetValue(target, value);
                break;
            case "touch":
                GameObject other = Find(w[2]);
                // Both the trigger and the collision message are sent, the first with the
                // Collider2D of the second object.
                Find(w[1]).SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                Find(w[1]).SendMessage("OnCollisionEnter2D", new Collision2D(other));
                break;
            case "push":
                var message = new Firebase.Messaging.FirebaseMessage { NotificationOpened = true };
                message.Data["url"] = w[1];
                Firebase.Messaging.FirebaseMessaging.Receive(message);
                break;
            case "show":
                // The rest of the line is the name, so show Main Camera finds the camera.
                string name = string.Join(" ", w.Skip(1));
                GameObject g = Engine.Find(name);
                if (g == null) Console.WriteLine("no " + name);
                else Show(g);
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    static GameObject Find(string name) => Engine.Find(name) ?? throw new ArgumentException("no object " + name);

    /// <summary>
    /// Turns text into a member's or parameter's type: enums by name, components and GameObjects by
    /// object name, PointerEventData as a fresh empty event whatever the text, anything else by
    /// ChangeType with the invariant culture.
    /// </summary>
    static object Convert(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponents<Component>().First(type.IsInstanceOfType);
        if (type == typeof(GameObject)) return Find(text);
        if (type == typeof(PointerEventData)) return new PointerEventData();
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void Click(GameObject g, string method, string arg)
    {
        // Only the first component, in GetComponents order, that has a method of that name is
        // called; ARG is converted for each parameter, so every parameter gets the same value.
        foreach (Component c in g.GetComponents<Component>())
        {
            MethodInfo m = c.GetType().GetMethod(method, Members);
            if (m == null) continue;
            object[] args = m.GetParameters().Select(p => Convert(arg, p.ParameterType)).ToArray();
            object result = m.Invoke(c, args);
            if (result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            else if (result != null) Console.WriteLine(method + " -> " + result);
            return;
        }
        Console.WriteLine("no method " + method + " on " + g.name);
    }

    /// <summary>
    /// Unity objects print by name, and one that tests false prints null; strings are matched
    /// before IEnumerable so they are not listed char by char, and collections are formatted
    /// element by element.
    /// </summary>
    static string Text(object v) => v switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name ?? o.ToString() : "null",
        string s => s,
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString()
    };

    public static void Show(GameObject g)
    {
        Console.WriteLine($"{g.name} active={g.activeInHierarchy} tag={g.tag} layer={g.layer} position={g.transform.position}");
        foreach (Component c in g.GetComponents<Component>())
        {
            Console.WriteLine("  " + c.GetType().Name);
            foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                // Members declared directly on UnityEngine.Object or Component are skipped;
                // indexed properties are left out as they need arguments.
                if (m.DeclaringType == typeof(UnityEngine.Object) || m.DeclaringType == typeof(Component)) continue;
                if (m is FieldInfo f) Console.WriteLine($"    {f.Name} = {Text(f.GetValue(c))}");
                else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) Console.WriteLine($"    {p.Name} = {Text(p.GetValue(c))}");
            }
        }
    }
}
