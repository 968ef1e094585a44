// Stand-in for the Unity engine (UnityEngine): time, input, screen, player prefs, application, logging,
// camera, sprites and textures, physics rays, and the device-less components (audio, particles, lights, bodies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            unscaledTime += dt; time += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }
    public enum KeyCode { None = 0, Escape = 27 }

    public static partial class Input
    {
        static Touch[] frameTouches = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => frameTouches.Length;
        public static Touch GetTouch(int i) => frameTouches[i];
        /// <summary>
        /// Only button 0 is known, and it is down only when the first touch of the frame began;
        /// Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);

        // Set by the host for the coming frame; cleared after it.
        public static void SetTouch(Vector2 position, TouchPhase phase) => SetTouches(new Touch { position = position, phase = phase });
        // Several fingers at once; the mouse follows the first.
        public static void SetTouches(params Touch[] touches)
        {
            frameTouches = touches;
            mousePosition = touches[0].position;
            mouseDown = touches[0].phase == TouchPhase.Began;
        }
        public static void SetKeyDown(KeyCode k) => keysDown.Add(k);
        internal static void EndFrame() { frameTouches = new Touch[0]; keysDown.Clear(); mouseDown = false; }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        static void Set(string key, object v) => Values[key] = JsonSerializer.SerializeToElement(v);
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v);
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : def;
        public static float GetFloat(string key, float def = 0f) => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        // The host points the engine at another data folder: what was read is read again from there.
        public static void Reload() => values = null;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string identifier = "com.company.product";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always LinuxPlayer, whatever the machine, while Unity reports the platform the player
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// The URL is only logged, while Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() { Host.quitRequested = true; }
        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static partial class Debug
    {
        // Where the log goes: standard output unless the host says otherwise.
        public static TextWriter output = Console.Out;
        public static void Log(object message) => Write(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Write(message?.ToString(), "", LogType.Warning);
        public static void LogError(object message) => Write(message?.ToString(), "", LogType.Error);
        // The stack trace with its frames as Unity writes them: "Class.Method (args) ..."
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, System.Text.RegularExpressions.Regex.Replace(e.StackTrace ?? "", @"^\s*at ([^(\s]+)\(", "$1 (", System.Text.RegularExpressions.RegexOptions.Multiline), LogType.Exception);
        public static void ClearDeveloperConsole() { }
        static void Write(string message, string stack, LogType type)
        {
            output.WriteLine(type == LogType.Log ? message : type + ": " + message + (stack != "" ? "\n" + stack : ""));
            try { Application.Log(message, stack, type); } catch (Exception e) { output.WriteLine("log handler failed: " + e.Message); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text and the range limits are dropped here, while Unity's attributes keep them in
    /// public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public partial class Texture : Object
    {
        public int width, height;
    }
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        // Reads the size from a PNG or JPEG header; no pixels are kept.
        public bool LoadImage(byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
                return true;
            }
            for (int i = 2; data.Length > 9 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }
    public enum TextureFormat { RGBA32, RGB24, ARGB32 }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Vector2 normalizedPivot;
        public Vector2 pivot => Vector2.Scale(normalizedPivot, rect.size);
        public Bounds bounds => new Bounds(new Vector3((0.5f - normalizedPivot.x) * rect.width, (0.5f - normalizedPivot.y) * rect.height) / pixelsPerUnit,
            new Vector3(rect.width, rect.height) / pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }
    public partial struct Vector2 { public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y); }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public SpriteDrawMode drawMode;
        public Vector2 size;
        public Color color = Color.white;
        public bool flipX;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds; var s = transform.lossyScale;
                var c = new Vector3(flipX ? -b.center.x : b.center.x, b.center.y); // a flip mirrors the sprite about its pivot
                // The box is scaled but not rotated, and drawMode and size are ignored; Unity's
                // bounds enclose the rotated sprite and follow the size of a sliced or tiled
                // sprite.
                return new Bounds(transform.TransformPoint(c), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0));
            }
        }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture t) => textures[name] = t;
    }

    public partial class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// With no camera tagged MainCamera this falls back to any enabled camera, while Unity
        /// gives null then.
        /// </summary>
        public static Camera main => Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>())
            .Where(c => c != null && c.enabled).OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault();
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// This and WorldToViewportPoint treat the camera as orthographic and unrotated; Unity also
        /// handles perspective and rotated cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => GetComponent<Renderer>()?.bounds ?? new Bounds(transform.position, Vector3.zero);
    }
    public partial class BoxCollider : Collider { }
    public partial class Collider2D : Behaviour { }
    public partial class CircleCollider2D : Collider2D { }
    public partial class Collision2D { public GameObject gameObject; }
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider?.transform;
    }
    public static partial class Physics
    {
        /// <summary>
        /// A collider is hit when the ray's origin lies inside its box in x and y, and the
        /// direction and maxDistance are ignored; distance is the z gap to the box centre. Unity
        /// intersects the ray with each collider's shape and returns the hits in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) => RaycastAll(new Ray(origin, direction));
        // Hits every active box collider whose box (the renderer's bounds) the ray passes through, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity) =>
            Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(c => c.enabled)
                .Where(c => c.bounds.Contains(ray.origin))
                .Select(c => new RaycastHit { collider = c, point = new Vector3(ray.origin.x, ray.origin.y, c.bounds.center.z), distance = c.bounds.center.z - ray.origin.z })
                .OrderBy(h => h.distance).ToArray();
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
    public partial class Rigidbody : Component
    {
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// The three force methods do nothing, so no body moves, unlike in Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { }
    }
    public partial class Rigidbody2D : Component { public float angularVelocity; }

    public partial class Light : Behaviour { public float intensity = 1f; }

    public partial class ParticleSystem : Component
    {
        public struct MainModule { internal ParticleSystem ps; public float duration => ps.duration; }
        public float duration = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always 0, and Play only sets isPlaying, so no particles are emitted.
        /// </summary>
        public int particleCount => 0;
        public MainModule main => new MainModule { ps = this };
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public partial class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Playing needs only a clip. Nothing is heard, and isPlaying stays true until Stop, while
        /// Unity clears it when a clip that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public partial class TextAsset : Object { public string text; public byte[] bytes; }
    public static partial class Resources
    {
        // Nothing is packed into the player's resources here: a load finds nothing, as for a missing asset.
        public static Object Load(string path) => null;
        public static T Load<T>(string path) where T : Object => null;
        public static void UnloadUnusedAssets() { }
    }

    public partial class AndroidJavaObject : IDisposable
    {
        // No device: a Java object is a name; a call on it is logged; a static object field gives such an object.
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T Call<T>(string method, params object[] args) { Call(method, args); return default; }
        public void Call(string method, params object[] args) => Debug.Log("Android: " + className + "." + method);
        public T GetStatic<T>(string field) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + field) : default;
        public void Dispose() { }
    }
    public partial class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    // A real HTTP GET, made when the request is created; the game's coroutines read isDone/progress/error/bytes.
    public partial class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly byte[] data = new byte[0];
        public WWW(string url)
        {
            this.url = url;
            try
            {
                using (var response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException) { error = e.Message; }
        }
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string error { get; }
        public byte[] bytes => data;
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public void Dispose() { }
    }
}
