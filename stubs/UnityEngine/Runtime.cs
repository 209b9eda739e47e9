// Stand-in for Unity's runtime services (Time, Input, Debug, Application, Screen, Camera, Physics,
// renderers, audio, Resources, PlayerPrefs, JsonUtility): only what the game calls. Nothing is drawn;
// the audio source is a device that records what plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input is set by the host for one frame.</summary>
    public static class Input
    {
        static bool s_MouseDown;
        static KeyCode s_Key;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// No touches are ever reported. A tap from the host shows only as mouse button 0, for one
        /// frame.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButtonDown(int button) => button == 0 && s_MouseDown;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && s_Key == key;

        internal static void SetMouseDown(Vector3 position)
        {
            s_MouseDown = true;
            mousePosition = position;
        }
        internal static void SetKeyDown(KeyCode key) => s_Key = key;
        internal static void EndFrame()
        {
            s_MouseDown = false;
            s_Key = KeyCode.None;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        // The platform the code targets, so the back key works.
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size here. Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public static class Physics
    {
        /// <summary>The nearest box (smallest z, toward the camera) on the masked layers that holds the ray's x and y.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            // Direction and maxDistance are ignored: any box whose x-y extent holds the ray origin
            // can be hit, with no rotation taken into account. Unity's Raycast tests along the ray
            // instead.
            hit = default;
            BoxCollider best = null;
            float bestZ = float.MaxValue;
            foreach (var go in Engine.SceneObjects)
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.TryGetComponent(out BoxCollider box) || !box.enabled) continue;
                var s = go.transform.lossyScale;
                var c = go.transform.position + Vector3.Scale(s, box.center);
                if (Math.Abs(ray.origin.x - c.x) <= Math.Abs(s.x * box.size.x) / 2 && Math.Abs(ray.origin.y - c.y) <= Math.Abs(s.y * box.size.y) / 2 && c.z < bestZ)
                {
                    best = box;
                    bestZ = c.z;
                }
            }
            if (best == null) return false;
            hit = new RaycastHit { collider = best, point = new Vector3(ray.origin.x, ray.origin.y, bestZ) };
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 8;

        public static Camera main
        {
            get
            {
                var go = Engine.SceneObjects.FirstOrDefault(o => o.tag == "MainCamera" && o.TryGetComponent(out Camera _));
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        /// <summary>
        /// Always 0 in this stub, so placeholder art has no size. Unity reports the texture's pixel
        /// size.
        /// </summary>
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        readonly Color[] m_Pixels;
        readonly int m_Width, m_Height;
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }
        public override int width => m_Width;
        public override int height => m_Height;
        public void SetPixel(int x, int y, Color color) => m_Pixels[y * m_Width + x] = color;
        public Color GetPixel(int x, int y) => m_Pixels[y * m_Width + x];
        public void Apply() { }
    }

    public class AudioClip : Object { }

    /// <summary>A device: it records what plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public readonly List<(string clip, float volume)> played = new List<(string, float)>();

        public void Play()
        {
            isPlaying = true;
            played.Add((clip?.name, volume));
        }
        /// <summary>
        /// isPlaying stays true until Stop here, whereas in Unity it turns false once a non-looping
        /// clip finishes.
        /// </summary>
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) => played.Add((c?.name, volume * volumeScale));
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> s_Placeholders = new Dictionary<(Type, string), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The non-generic Load finds only text assets here. Unity's Load returns any asset at the
        /// path.
        /// </summary>
        public static Object Load(string path) => LoadText(path);

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return LoadText(path) as T;
            // A path with no asset still yields a cached placeholder here, the same object on
            // every call, where Unity returns null.
            if (!s_Placeholders.TryGetValue((typeof(T), path), out var art))
            {
                string name = Path.GetFileName(path);
                if (typeof(T) == typeof(GameObject))
                {
                    var go = new GameObject(name, true);
                    go.AddComponent<SpriteRenderer>().sprite = (Sprite)Engine.Placeholder(typeof(Sprite), name);
                    art = go;
                }
                else art = Engine.Placeholder(typeof(T), name);
                s_Placeholders[(typeof(T), path)] = art;
            }
            return (T)art;
        }

        static TextAsset LoadText(string path)
        {
            foreach (var ext in new[] { ".json", ".txt" })
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    /// <summary>Kept in a JSON file in the folder named by PLAYERPREFS_DIR (default: the user's local data folder).</summary>
    public static class PlayerPrefs
    {
        static string s_Path;
        static Dictionary<string, object> s_Values;

        static Dictionary<string, object> Values
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tilematch-prefs");
                string path = Path.Combine(dir, "playerprefs.json");
                if (path != s_Path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
                }
                return s_Values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, JsonConvert.SerializeObject(values));
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
    }

    /// <summary>Hands on to Newtonsoft.Json, with fields only (public or [SerializeField]), as Unity does.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, s_Settings);
    }
}
