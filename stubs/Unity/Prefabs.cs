// Stand-in for Unity (UnityEngine): Resources, loading Resources/<path>.<ext> (JSON prefabs, text
// assets, blank art placeholders) and the prefab wiring that fills unset reference fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> types;
        const int FillDepth = 3;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// .prefab gives a GameObject (or the asked component on it); .json/.txt a TextAsset; any other
        /// file a placeholder Sprite, AudioClip, VideoClip or Texture2D. Null when absent.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var file = FindFile(path);
            if (file == null) return null;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab")
            {
                var go = (GameObject)Cached(path, () => LoadPrefab(path, file));
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            // Only .json and .txt become text assets. Unity also loads .bytes, .csv, .xml and
            // similar files as TextAsset, and those fall through to the placeholder branch here.
            if (ext == ".json" || ext == ".txt")
            {
                if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                return Cached(path, () => new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) });
            }
            if (type == typeof(Object) || type == typeof(Texture))
                type = ext == ".wav" || ext == ".mp3" || ext == ".ogg" ? typeof(AudioClip)
                    : ext == ".mp4" || ext == ".mov" || ext == ".webm" ? typeof(VideoClip)
                    : type == typeof(Texture) ? typeof(Texture2D) : typeof(Sprite);
            if (type != typeof(Sprite) && type != typeof(AudioClip) && type != typeof(VideoClip) && type != typeof(Texture2D)) return null;
            return Cached(path + "|" + type.Name, () =>
            {
                // An empty object named after the file, with none of the file's image, sound or
                // video data read, unlike Unity's imported assets.
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileNameWithoutExtension(file);
                if (asset is Sprite sprite) sprite.texture = new Texture2D { name = asset.name };
                return asset;
            });
        }

        /// <summary>Loads at once; isDone and completed come on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load(path, typeof(T)) };
            Host.loads.Add(request);
            return request;
        }

        /// <summary>
        /// Does nothing and leaves the asset in the cache, where Unity frees the asset's loaded
        /// data.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Reports done at once and unloads nothing. In Unity the operation runs over frames and
        /// frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (!cache.TryGetValue(key, out o)) cache[key] = o = make();
            return o;
        }

        static string FindFile(string path)
        {
            var dir = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).ToList();
            return files.FirstOrDefault(f => f.EndsWith(".prefab")) ?? files.FirstOrDefault(f => f.EndsWith(".json") || f.EndsWith(".txt"))
                ?? files.FirstOrDefault();
        }

        // ---- the prefab loader ----

        sealed class Build
        {
            public string file;
            public GameObject root;
            public readonly List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
            public readonly HashSet<(Component, string)> nulls = new HashSet<(Component, string)>();
        }

        /// <summary>Builds the prefab asset (never awake); the cache holds it before its fields are set,
        /// so a prefab may refer to itself.</summary>
        static GameObject LoadPrefab(string path, string file)
        {
            var b = new Build { file = file };
            Host.building++;
            try
            {
                // Prefabs here are JSON objects with name, active, components and children,
                // allowing comments and trailing commas, rather than Unity's serialised prefab
                // assets.
                using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    b.root = Node(doc.RootElement, Path.GetFileNameWithoutExtension(file), null, b);
                    cache[path] = b.root;
                    foreach (var f in b.fields)
                        foreach (var p in f.Value.EnumerateObject()) Set(f.Key, p.Name, p.Value, b);
                }
                Fill(b.root, 0, b.nulls);
                return b.root;
            }
            catch (Exception e)
            {
                cache.Remove(path);
                throw new InvalidDataException(file + ": " + e.Message, e);
            }
            finally { Host.building--; }
        }

        static GameObject Node(JsonElement e, string name, Transform parent, Build b)
        {
            JsonElement v;
            var go = new GameObject(name ?? (e.TryGetProperty("name", out v) ? v.GetString() : "GameObject"));
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out v)) go.selfActive = v.GetBoolean();
            if (e.TryGetProperty("components", out v))
                foreach (var c in v.EnumerateObject())
                {
                    var type = FindType(c.Name);
                    b.fields.Add(new KeyValuePair<Component, JsonElement>(go.GetComponent(type) ?? go.AddComponent(type), c.Value));
                }
            if (e.TryGetProperty("children", out v))
                foreach (var child in v.EnumerateArray()) Node(child, null, go.transform, b);
            return go;
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                var all = typeof(Object).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
                foreach (var t in all) types[t.FullName.Replace('+', '.')] = t;
                foreach (var g in all.GroupBy(t => t.Name)) types[g.Key] = g.Count() == 1 ? g.First() : null;
            }
            Type type;
            if (!types.TryGetValue(name, out type)) throw new InvalidDataException("unknown component type " + name);
            return type ?? throw new InvalidDataException("ambiguous component type " + name + ": give its full name");
        }

        static void Set(object target, string member, JsonElement value, Build b)
        {
            var t = target.GetType();
            var field = t.GetField(member, BindingFlags.Instance | BindingFlags.Public);
            var prop = field == null ? t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public) : null;
            if (field == null && (prop == null || !prop.CanWrite)) throw new InvalidDataException(t.Name + " has no settable " + member);
            if (value.ValueKind == JsonValueKind.Null && target is Component c) b.nulls.Add((c, member));
            var v = Convert(value, field != null ? field.FieldType : prop.PropertyType, b);
            if (field != null) field.SetValue(target, v);
            else prop.SetValue(target, v);
        }

        static object Convert(JsonElement v, Type t, Build b)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Color) || t == typeof(Color32))
            {
                var hex = v.GetString().TrimStart('#');
                Func<int, float> c = i => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
                var color = new Color(c(0), c(2), c(4), c(6));
                return t == typeof(Color) ? (object)color
                    : new Color32((byte)(color.r * 255), (byte)(color.g * 255), (byte)(color.b * 255), (byte)(color.a * 255));
            }
            if (t == typeof(Vector2) || t == typeof(Vector3))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                var vector = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
                return t == typeof(Vector3) ? (object)vector : (Vector2)vector;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var s = v.GetString();
                if (s.StartsWith("prefab:")) return Load(s.Substring(7), t);
                if (!s.StartsWith("@")) throw new InvalidDataException("a reference is \"prefab:<path>\" or \"@<path>\", not " + s);
                var go = b.root;
                foreach (var part in s.Substring(1).Split('/', StringSplitOptions.RemoveEmptyEntries))
                    go = go.transform.children.Select(x => x.gameObject).FirstOrDefault(x => x.name == part)
                        ?? throw new InvalidDataException("no object at " + s);
                return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(x => Convert(x, element, b)).ToList();
                var list = t.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                return list;
            }
            if (v.ValueKind == JsonValueKind.String && t.GetConstructor(new[] { typeof(string) }) != null)
                return Activator.CreateInstance(t, v.GetString());
            if (v.ValueKind == JsonValueKind.Object)
            {
                var o = Activator.CreateInstance(t, true);
                foreach (var p in v.EnumerateObject()) Set(o, p.Name, p.Value, b);
                return o;
            }
            throw new InvalidDataException("cannot make a " + t.Name + " from " + v.GetRawText());
        }

        // ---- wiring ----

        /// <summary>
        /// Every game, framework or library component under root gets its unset public reference
        /// fields (GameObject, Transform or a concrete component type) filled with a new child named
        /// after the field, carrying that type; the new children are filled the same way, to a depth.
        /// </summary>
        internal static void Fill(GameObject root, int depth, HashSet<(Component, string)> nulls)
        {
            if (depth >= FillDepth) return;
            foreach (var c in root.GetComponentsInChildren<Component>(true))
            {
                if (Host.IsEngine(c.GetType())) continue;
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    var t = f.FieldType;
                    if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.ContainsGenericParameters)) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), true)) continue;
                    if (t.IsAssignableFrom(c.GetType()) || (nulls != null && nulls.Contains((c, f.Name)))) continue;
                    if ((Object)f.GetValue(c) != null) continue;
                    // Unity leaves an unassigned reference null. Here each one is given a new
                    // child object of its own instead.
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(c.transform, false);
                    f.SetValue(c, t == typeof(GameObject) ? child : (object)child.AddComponent(t));
                    Fill(child, depth + 1, null);
                }
            }
        }
    }
}
