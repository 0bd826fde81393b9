// Stand-in for Unity (UnityEngine): the engine's frame loop, plus this project's text renderer and
// typed input (the one extra class, Host, that the example and the tests drive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Tests set true: each frame first waits (up to 15 s) for every WWW in flight.</summary>
        public static bool WaitForHttp;
        public static string PersistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenroLio");
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Where devices and services print what they would do.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static event Action<string> Swiped;
        public static event Action<GameObject> Tapped;
        public static event Action<string> Scanned;
        /// <summary>What Physics.Raycast hits (set by the tap command).</summary>
        public static GameObject RaycastTarget;

        const float Step30 = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<WWW> requests = new List<WWW>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly List<VideoPlayer> videos = new List<VideoPlayer>();
        internal static int building, holdAwake;
        internal static bool backKey;

        /// <summary>
        /// Only Awake, Start, Update and OnDestroy are looked up, so unlike Unity, OnEnable,
        /// OnDisable, LateUpdate, FixedUpdate and the other messages are never sent to a behaviour.
        /// </summary>
        internal sealed class Messages { public MethodInfo awake, start, update, onDestroy; }
        internal sealed class Invocation { public MonoBehaviour owner; public MethodInfo method; public double due; }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        /// <summary>
        /// One frame: HTTP and async-load completions, Start for new behaviours, Update on active and
        /// enabled ones, due Invokes, coroutines, videos, then the destroys.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            if (WaitForHttp && requests.Count > 0)
                Task.WaitAll(requests.Select(w => (Task)w.task).ToArray(), TimeSpan.FromSeconds(15));
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.frame++;

            foreach (var w in requests.Where(w => w.task.IsCompleted).ToArray())
            {
                requests.Remove(w);
                w.Finish();
            }
            // Finish is called on every pending async load in the next frame, with no loading
            // time, whereas in Unity a load runs over as many frames as its work needs.
            foreach (var l in loads.ToArray())
            {
                loads.Remove(l);
                l.Finish();
            }

            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var b = behaviours[i];
                if (b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Call(b, b.messages.start);
                }
            }
            for (int i = 0; i < n; i++)
            {
                var b = behaviours[i];
                if (b.started && Live(b)) Call(b, b.messages.update);
            }

            if (invokes.Count > 0)
                foreach (var x in invokes.Where(x => x.due <= Time.now).OrderBy(x => x.due).ToList())
                    if (invokes.Remove(x) && !x.owner.dead) Call(x.owner, x.method);

            if (routines.Count > 0)
            {
                foreach (var c in routines.ToArray())
                {
                    if (c.done) continue;
                    if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
                    else if (Ready(c)) Step(c);
                }
                routines.RemoveAll(c => c.done);
            }

            foreach (var v in videos.ToArray()) v.Tick(deltaTime);

            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
                objects.RemoveAll(g => g.dead);
                behaviours.RemoveAll(b => b.dead);
                invokes.RemoveAll(i => i.owner.dead);
            }
        }

        static bool Live(MonoBehaviour b) { return !b.dead && b.enabled && b.go.activeInHierarchy; }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, all, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Register(MonoBehaviour b)
        {
            Messages m;
            var type = b.GetType();
            if (!messageCache.TryGetValue(type, out m))
                messageCache[type] = m = new Messages
                {
                    awake = FindMethod(type, "Awake"), start = FindMethod(type, "Start"),
                    update = FindMethod(type, "Update"), onDestroy = FindMethod(type, "OnDestroy")
                };
            b.messages = m;
            if (m.start != null || m.update != null) behaviours.Add(b);
        }

        /// <summary>A message, Invoke target or callback that throws is logged; the frame goes on.</summary>
        internal static void Call(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return;
            try
            {
                // Any message or Invoke target that returns IEnumerator is started as a coroutine
                // here, whereas Unity does this for Start but does not run Awake or Update as
                // coroutines.
                if (m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken || b.go.asset || holdAwake > 0) return;
            b.awoken = true;
            Call(b, b.messages.awake);
        }

        /// <summary>Awake for every behaviour not yet awake in an active-in-hierarchy tree.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.asset && holdAwake == 0 && go.activeInHierarchy) AwakeTree(go);
        }

        static void AwakeTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && go.selfActive) Awake(b);
            foreach (var child in go.transform.children.ToArray())
                if (go.selfActive) AwakeTree(child.go);
        }

        static void DestroyNow(Object o)
        {
            if (o.dead) return;
            if (o is GameObject go)
            {
                go.transform.Attach(null);
                var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToList();
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Call(b, b.messages.onDestroy);
                foreach (var g in all)
                {
                    g.dead = true;
                    foreach (var c in g.components) c.dead = true;
                }
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity refuses it and
                // logs an error.
                if (c is Transform) return;
                if (c is MonoBehaviour b && b.awoken) Call(b, b.messages.onDestroy);
                c.go.components.Remove(c);
                c.dead = true;
            }
            else o.dead = true;
        }

        // ---- coroutines ----

        /// <summary>Runs the routine to its next yield; false (and done) when it has ended.</summary>
        internal static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return !(c.done = true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return !(c.done = true);
            }
            c.frame = Time.frame;
            if (c.routine.Current is WaitForSeconds w) c.until = Time.now + w.seconds;
            return true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= Time.frame) return false;
            switch (c.routine.Current)
            {
                case WaitForSeconds _: return Time.now >= c.until;
                case WWW w: return w.isDone;
                case AsyncOperation a: return a.isDone;
                case Coroutine k: return k.done;
                // Any other yielded value, including null and a plain IEnumerator, just resumes
                // the routine next frame, whereas Unity runs a yielded IEnumerator as a nested
                // coroutine and resumes WaitForEndOfFrame within the same frame.
                default: return true;
            }
        }

        internal static bool IsEngine(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro" || ns.StartsWith("DG.");
        }

        /// <summary>Fills unset reference fields of a scene hierarchy as the prefab loader does.</summary>
        public static void Wire(GameObject root) { Resources.Fill(root, 0, null); }

        // ---- renderer ----

        sealed class Item { public GameObject go; public Component c; public string line; }

        /// <summary>One numbered line per visible element that shows text or takes input.</summary>
        public static string Render()
        {
            var items = Items();
            var sb = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
                sb.Append(i == 0 ? "" : "\n").Append('[').Append(i + 1).Append("] ").Append(items[i].line);
            return sb.ToString();
        }

        static List<Canvas> drawnWorld;

        static List<Item> Items()
        {
            // World-space canvases (the cards) are drawn by the main camera: one is seen when it is in
            // the camera's view and not under an opaque one sorted in front of it.
            drawnWorld = objects.Where(g => !g.dead && g.activeInHierarchy).Select(g => g.GetComponent<Canvas>())
                .Where(c => c != null && c.enabled && c.renderMode == RenderMode.WorldSpace && Drawn(c)).ToList();
            var items = new List<Item>();
            foreach (var go in objects.ToArray())
                if (!go.dead && go.transform.parentT == null) Walk(go, true, false, items);
            return items;
        }

        static void Walk(GameObject go, bool interactable, bool inButton, List<Item> items)
        {
            if (!go.selfActive) return;
            var group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled)
            {
                if (group.alpha <= 0f) return;
                interactable &= group.interactable;
            }
            var canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return;
            if (canvas != null && canvas.renderMode == RenderMode.WorldSpace
                && (!drawnWorld.Contains(canvas) || drawnWorld.Any(o => Covers(o, canvas)))) return;

            Component c;
            string line = null;
            if ((c = go.GetComponent<Button>()) != null)
            {
                var label = go.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(t => t.enabled && !string.IsNullOrEmpty(t.text));
                line = "button " + go.name + ": " + Flat(label == null ? "" : label.text);
                inButton = true;
            }
            else if ((c = go.GetComponent<TMP_InputField>()) != null)
                line = "input " + go.name + ": " + Flat(((TMP_InputField)c).text);
            else if ((c = go.GetComponent<Toggle>()) != null)
                line = "toggle " + go.name + ": " + (((Toggle)c).isOn ? "on" : "off");
            else if ((c = go.GetComponent<Dropdown>()) != null)
            {
                var d = (Dropdown)c;
                var current = d.value >= 0 && d.value < d.options.Count ? d.options[d.value].text : "";
                line = "dropdown " + go.name + ": " + Flat(current) + " [" + string.Join("|", d.options.Select(o => Flat(o.text))) + "]";
            }
            else if (!inButton && (c = go.GetComponent<TextMeshProUGUI>()) != null && ((TextMeshProUGUI)c).enabled
                     && !string.IsNullOrEmpty(((TextMeshProUGUI)c).text))
                line = "text " + go.name + ": " + Flat(((TextMeshProUGUI)c).text);

            if (line != null)
            {
                // A control that takes no input is listed but cannot be used (its Item has no component).
                var s = c as Selectable;
                bool off = s != null && !(s.interactable && s.enabled && interactable);
                items.Add(new Item { go = go, c = off ? null : c, line = off ? line + " (disabled)" : line });
            }
            foreach (var child in go.transform.children.ToArray()) Walk(child.go, interactable, inButton, items);
        }

        /// <summary>Not see-through (no CanvasGroup at alpha 0 above it) and inside the main camera's
        /// view (a 9:16 frustum looking along +z; rotation is not modelled).</summary>
        static bool Drawn(Canvas c)
        {
            for (var t = c.transform; t != null; t = t.parentT)
            {
                var group = t.go.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && group.alpha <= 0f) return false;
            }
            var camera = Camera.main;
            if (camera == null) return true;
            var d = c.transform.position - camera.transform.position;
            var size = ((RectTransform)c.transform).sizeDelta;
            float halfHeight = d.z * (float)Math.Tan(camera.fieldOfView * Math.PI / 360);
            return d.z > 0f && Math.Abs(d.x) < halfHeight * camera.aspect + size.x / 2 && Math.Abs(d.y) < halfHeight + size.y / 2;
        }

        /// <summary>An opaque world canvas sorted in front hides one whose centre it covers.</summary>
        static bool Covers(Canvas front, Canvas c)
        {
            var d = c.transform.position - front.transform.position;
            var size = ((RectTransform)front.transform).sizeDelta;
            return front.sortingOrder > c.sortingOrder && Math.Abs(d.x) < size.x / 2 && Math.Abs(d.y) < size.y / 2;
        }

        static string Flat(string s) { return (s ?? "").Replace("\r", "").Replace('\n', ' '); }

        // ---- typed input ----

        /// <summary>One typed command; returns what it prints ("" for done input, "error: ..." when refused).</summary>
        public static string Execute(string command)
        {
            var cmd = (command ?? "").Trim();
            int sp = cmd.IndexOf(' ');
            string verb = sp < 0 ? cmd : cmd.Substring(0, sp), tail = sp < 0 ? "" : cmd.Substring(sp + 1).Trim();
            sp = tail.IndexOf(' ');
            string target = sp < 0 ? tail : tail.Substring(0, sp), text = sp < 0 ? "" : tail.Substring(sp + 1);
            Item item;
            switch (verb)
            {
                case "screen": return Render();
                case "quit": return "";
                case "wait":
                    float seconds;
                    if (!float.TryParse(target, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                        return "error: wait SECONDS";
                    for (int i = (int)Math.Round(seconds / Step30); i > 0; i--) RunFrame(Step30);
                    return "";
                case "back":
                    backKey = true;
                    try { RunFrame(Step30); }
                    finally { backKey = false; }
                    return "";
                case "swipe":
                    if (target != "left" && target != "right") return "error: swipe left|right";
                    Raise(Swiped, target);
                    break;
                case "scan":
                    if (tail == "") return "error: scan TEXT";
                    Raise(Scanned, tail);
                    break;
                case "tap":
                    item = Find(target, c => true);
                    var go = item != null ? item.go
                        : objects.FirstOrDefault(g => !g.dead && g.name == target && g.activeInHierarchy);
                    if (go == null) return "error: nothing to tap at '" + target + "'";
                    RaycastTarget = go;
                    Raise(Tapped, go);
                    break;
                case "click":
                    item = Find(target, c => c is Button || c is Toggle);
                    if (item == null || !(item.c is Button || item.c is Toggle)) return Refuse(target, "a button");
                    if (item.c is Button b) b.onClick.Invoke();
                    else ((Toggle)item.c).isOn = !((Toggle)item.c).isOn;
                    break;
                case "type":
                    item = Find(target, c => c is TMP_InputField);
                    if (item == null || !(item.c is TMP_InputField)) return Refuse(target, "an input field");
                    ((TMP_InputField)item.c).text = text;
                    break;
                case "toggle":
                    item = Find(target, c => c is Toggle);
                    if (item == null || !(item.c is Toggle)) return Refuse(target, "a toggle");
                    ((Toggle)item.c).isOn = !((Toggle)item.c).isOn;
                    break;
                case "select":
                    item = Find(target, c => c is Dropdown);
                    if (item == null || !(item.c is Dropdown)) return Refuse(target, "a dropdown");
                    var dropdown = (Dropdown)item.c;
                    int k;
                    if (!int.TryParse(text, out k) || k < 0 || k >= dropdown.options.Count)
                        return "error: select N|name K, K from 0 to " + (dropdown.options.Count - 1);
                    dropdown.value = k;
                    break;
                default:
                    return "error: unknown command '" + verb + "'";
            }
            RunFrame(Step30);
            return "";
        }

        /// <summary>N = line of the list rendered now; a name = first visible element of that name.</summary>
        static Item Find(string key, Func<Component, bool> kind)
        {
            var items = Items();
            int n;
            if (int.TryParse(key, out n)) return n >= 1 && n <= items.Count ? items[n - 1] : null;
            return items.FirstOrDefault(i => i.go.name == key && kind(i.c)) ?? items.FirstOrDefault(i => i.go.name == key);
        }

        static string Refuse(string target, string what)
        {
            return "error: '" + target + "' is not " + what + " that takes input on the screen";
        }

        static void Raise<T>(Action<T> handlers, T arg)
        {
            if (handlers == null) return;
            foreach (Action<T> h in handlers.GetInvocationList())
            {
                try { h(arg); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
