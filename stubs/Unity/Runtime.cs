// Stand-in for Unity (UnityEngine): time, platform, input, logging, PlayerPrefs, JsonUtility, WWW,
// coroutine yields, attributes, cameras, canvases and the asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the parts of the UnityEngine runtime the game uses: clock, platform, input,
    /// logging, preferences, JSON, web requests, coroutine yields, attributes, cameras and assets.
    /// WWW registers each request in Host.requests, and its Finish copies the finished task's text
    /// and error. AsyncOperation.Finish runs each completion handler in turn and logs any exception
    /// a handler throws.
    /// </summary>
    public static class Time
    {
        internal static double now;
        internal static int frame;

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Host.PersistentDataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The assembly version, "1.0" unless the project sets one.</summary>
        public static string version { get { return typeof(Application).Assembly.GetName().Version.ToString(2); } }
        /// <summary>
        /// Unity opens the URL in the system browser; this stub only writes the URL out through
        /// Host.Output.
        /// </summary>
        public static void OpenURL(string url) { Host.Output("OpenURL: " + url); }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        /// <summary>The accelerometer reads zero.</summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }

        /// <summary>Escape is down during the frame that the back command runs.</summary>
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Host.backKey; }
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
    }

    public static class GUIUtility
    {
        static string buffer = "";

        public static string systemCopyBuffer
        {
            get { return buffer; }
            // Unity reads and writes the operating system clipboard; this stub keeps the text in a
            // static field, turns null into an empty string and echoes it through Host.Output.
            set { buffer = value ?? ""; Host.Output("Clipboard: " + buffer); }
        }
    }

    /// <summary>Everything goes to stderr.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static Dictionary<string, object> Prefs
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs != null && loadedFrom == file) return prefs;
                loadedFrom = file;
                prefs = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                        prefs[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

        public static void Save()
        {
            var p = Prefs;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(p));
        }
    }

    /// <summary>
    /// Public fields of [Serializable] classes, lists and nested objects; missing keys keep their
    /// defaults, unknown keys are ignored, numbers (or numeric strings, or null) go into int/float.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new Number<int>(d => (int)d, (w, v) => w.WriteNumberValue(v)), new Number<float>(d => (float)d, (w, v) => w.WriteNumberValue(v)) }
        };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options); }

        sealed class Number<T> : JsonConverter<T>
        {
            readonly Func<double, T> read;
            readonly Action<Utf8JsonWriter, T> write;

            public Number(Func<double, T> read, Action<Utf8JsonWriter, T> write) { this.read = read; this.write = write; }

            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions o)
            {
                double d;
                if (reader.TokenType == JsonTokenType.Number) return read(reader.GetDouble());
                if (reader.TokenType == JsonTokenType.String && double.TryParse(reader.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return read(d);
                if (reader.TokenType == JsonTokenType.True) return read(1);
                return read(0);
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions o) { write(writer, value); }
        }
    }

    /// <summary>An HTTP request (POST of a url-encoded form, or GET) that completes on the frame loop.</summary>
    public class WWW : IDisposable
    {
        // The server stand-in's HttpListener drops a kept-alive connection after 15 s idle; a pooled
        // connection retired after 5 s idle is never reused just as the listener drops it.
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { PooledConnectionIdleTimeout = TimeSpan.FromSeconds(5) }) { Timeout = TimeSpan.FromSeconds(30) };
        internal readonly Task<(string text, string error)> task;

        public bool isDone { get; private set; }
        public string text { get; private set; } = "";
        /// <summary>Null on success; the transport failure or the HTTP status otherwise.</summary>
        public string error { get; private set; }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Send(url, form);
            Host.requests.Add(this);
        }

        static async Task<(string, string)> Send(string url, WWWForm form)
        {
            try
            {
                using (var reply = form == null ? await http.GetAsync(url).ConfigureAwait(false)
                    : await http.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
                {
                    var body = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return (body, reply.IsSuccessStatusCode ? null : (int)reply.StatusCode + " " + reply.ReasonPhrase);
                }
            }
            catch (Exception e) { return ("", e.Message); }
        }

        internal void Finish()
        {
            (text, error) = task.Result;
            isDone = true;
        }

        public void Dispose() { }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal double until;
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;

        public bool isDone { get; internal set; }

        /// <summary>A handler added after completion is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else handlers += value; }
            remove { handlers -= value; }
        }

        internal void Finish()
        {
            isDone = true;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is dropped here; Unity's attribute keeps it in a public tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    public class Camera : Behaviour
    {
        /// <summary>As in Unity: the first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        /// <summary>A portrait phone screen.</summary>
        public float aspect { get { return 9f / 16f; } }
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The position argument is ignored, so the ray starts at the camera and points along its
        /// forward axis whatever point is given, unlike Unity, which casts the ray through the
        /// given screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioClip : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Width, height and depth are ignored here, whereas Unity's render texture keeps them as
        /// its size and depth-buffer bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>The camera shows nothing.</summary>
    public class WebCamTexture : Texture
    {
        public void Play() { }
        public void Stop() { }
    }

    /// <summary>There is no Java VM here: making one throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new PlatformNotSupportedException("no Java VM for " + className); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }
}
