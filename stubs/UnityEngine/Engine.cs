// Stand-in for the Unity player loop, host side (not Unity API): the example and the tests call
// Engine.Step to run frames, Engine.Prefab to keep an object out of the scene as a prefab asset, and
// Engine.Reset to start over. Also Time, Input and Camera.main.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;

        internal static IEnumerable<GameObject> Live() => objects.ToArray().Where(g => g.inScene);

        internal static bool PathEnds(GameObject g, string[] path)
        {
            Transform t = g.transform;
            for (int i = path.Length - 2; i >= 0; i--)
            {
                t = t.parent;
                if (t == null || t.gameObject.name != path[i]) return false;
            }
            return true;
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        internal static void Each(string method, params object[] args)
        {
            foreach (var b in Behaviours())
                if (Runs(b)) b.Call(method, args);
        }

        static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.Where(c => c.gameObject.active).SelectMany(c => Tree(c.gameObject)));

        internal static void Activated(GameObject g, bool now)
        {
            if (!g.inScene) return;
            foreach (var o in Tree(g))
                foreach (var b in o.GetComponents<MonoBehaviour>())
                    if (now) b.Wake(); else if (b.enabled) b.Call("OnDisable");
        }

        /// <summary>Host side: any object of the scene by name, active or not.</summary>
        public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name);

        /// <summary>Keeps a GameObject (and its children) out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            return g;
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Shell(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.Attach(parent);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(pair.Key);
                        if (v is Object o && map.ContainsKey(o)) v = map[o];
                        else if (v is System.Array a) v = a.Clone();
                        f.SetValue(pair.Value, v);
                    }
            }
            if (copy.activeInHierarchy) Activated(copy, true);
            return copy;
        }

        static GameObject Shell(GameObject original, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localScale = original.transform.localScale;
            g.transform.rotation = original.transform.rotation;
            foreach (var c in original.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                Component n = g.Add(c.GetType());
                if (n is Behaviour b) b._enabled = ((Behaviour)c).enabled;
                map[c] = n;
            }
            foreach (var child in original.transform.children.ToArray())
            {
                Shell(child.gameObject, map).transform.Attach(g.transform);
            }
            return g;
        }

        internal static bool Advance(Coroutine c)
        {
            if (!c.routine.MoveNext()) return false;
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            c.frame = frame;
            return true;
        }

        /// <summary>Runs frames: Start, FixedUpdate, the joint step, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(int frames = 1)
        {
            for (int n = 0; n < frames; n++)
            {
                Input.down = Input.pressed && !Input.was;
                Input.up = !Input.pressed && Input.was;
                OnePF.OpenIAB.Answer();
                foreach (var b in Behaviours().Where(b => !b.started))
                    if (Runs(b)) { b.started = true; b.Call("Start"); }
                // FixedUpdate runs exactly once per frame here, while Unity may run it zero or
                // several times per frame depending on the fixed timestep.
                Each("FixedUpdate");
                foreach (var j in Live().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TargetJoint2D>()).Where(j => j != null))
                    j.transform.position = j.target;
                Each("Update");
                foreach (var c in coroutines.ToArray())
                {
                    if (!c.owner.gameObject.inScene || !c.owner.gameObject.activeInHierarchy || c.owner.destroyed) coroutines.Remove(c);
                    else if (c.frame < frame && Time.time + 0.0001f >= c.resumeAt && !Advance(c)) coroutines.Remove(c);
                }
                Each("LateUpdate");
                foreach (var d in destroys.ToArray().Where(d => d.at <= Time.time + 0.0001f))
                {
                    destroys.Remove(d);
                    Kill(d.obj);
                }
                Input.was = Input.pressed;
                frame++;
                Time.time = frame * Time.deltaTime;
            }
        }

        static void Kill(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) Kill(child.gameObject);
                foreach (var c in g.GetComponents<Component>()) Kill(c);
                g.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
                return;
            }
            var comp = (Component)obj;
            if (comp is MonoBehaviour m && comp.gameObject.inScene && comp.gameObject.activeInHierarchy)
            {
                if (m.enabled) m.Call("OnDisable");
                m.Call("OnDestroy");
            }
            comp.destroyed = true;
            comp.gameObject.components.Remove(comp);
        }

        /// <summary>Forgets every object, PlayerPrefs, time, input and the SDK stand-ins' state.</summary>
        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            destroys.Clear();
            coroutines.Clear();
            frame = 0;
            Time.time = 0;
            Input.pressed = Input.was = Input.down = Input.up = false;
            PlayerPrefs.DeleteAll();
            Application.openedUrls.Clear();
            Firebase.Analytics.FirebaseAnalytics.Reset();
            Firebase.Messaging.FirebaseMessaging.Reset();
            FyberPlugin.Fyber.Reset();
            OnePF.OpenIAB.Reset();
        }

        /// <summary>Puts the mouse at screen x, y with button 0 held or not, for the next frame.</summary>
        public static void Mouse(float x, float y, bool pressed)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.pressed = pressed;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed, settable step, while Unity's deltaTime is read-only and measures each frame;
        /// time here is always frame times this value.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool pressed, was, down, up;
        public static Vector3 mousePosition;
        /// <summary>
        /// Only button 0 is modelled: other buttons always give false, where Unity reports them.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Live().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Ignores projection and screen size: the screen point is just offset by the camera's x
        /// and y, while Unity maps it through the camera's projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(transform.position.x + p.x, transform.position.y + p.y, 0);
    }
}
