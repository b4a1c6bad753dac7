// Stand-in for Unity's static services: Time (the simulated clock PlayerLoop advances), Input (state set by
// the host: Input.SetKey / SetMouseButton / SetTouches / mousePosition), Debug (one line per call on
// Console.Out, errors prefixed "ERROR: "), Application, Resources (blank placeholder Sprites), LayerMask,
// ColorUtility, Shader/Material/Sprite assets, ScreenCapture, Physics (Rigidbody spheres kept out of colliders;
// Raycast finds the nearest collider), Ray/RaycastHit and the ContextMenu attribute.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        // Scaled frame delta; inside FixedUpdate it is PlayerLoop.fixedDeltaTime.
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        // Scaled simulated time since the first frame.
        public static float time { get; internal set; }
        // Unscaled simulated time (not the wall clock, so runs repeat).
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Space = 32,
        A = 97,
        D = 100,
        G = 103,
        J = 106,
        S = 115,
        W = 119,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        class State
        {
            public bool held, pressed, released, down, up;
        }

        static readonly Dictionary<KeyCode, State> s_keys = new Dictionary<KeyCode, State>();
        static readonly Dictionary<int, State> s_buttons = new Dictionary<int, State>();
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        // Host: press (down = true) or release a key. GetKeyDown is true on the first frame after the press,
        // GetKeyUp on the first frame after the release, GetKey while held (and on a press-and-release frame).
        public static void SetKey(KeyCode key, bool down)
        {
            Set(Get(s_keys, key), down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Set(Get(s_buttons, button), down);
        }

        public static void SetTouches(Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
        }

        public static bool GetKey(KeyCode key)
        {
            var s = Get(s_keys, key);
            return s.held || s.down;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Get(s_keys, key).down;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Get(s_keys, key).up;
        }

        public static bool GetMouseButton(int button)
        {
            var s = Get(s_buttons, button);
            return s.held || s.down;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Get(s_buttons, button).down;
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch[] touches
        {
            get { return s_touches; }
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        internal static void BeginFrame()
        {
            foreach (var s in s_keys.Values)
                Advance(s);
            foreach (var s in s_buttons.Values)
                Advance(s);
        }

        static void Advance(State s)
        {
            s.down = s.pressed;
            s.up = s.released;
            s.pressed = false;
            s.released = false;
        }

        static void Set(State s, bool down)
        {
            if (down && !s.held)
            {
                s.held = true;
                s.pressed = true;
            }
            else if (!down && s.held)
            {
                s.held = false;
                s.released = true;
            }
        }

        static State Get<TKey>(Dictionary<TKey, State> map, TKey key)
        {
            State s;
            if (!map.TryGetValue(key, out s))
            {
                s = new State();
                map[key] = s;
            }
            return s;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogError(object message)
        {
            Write("ERROR: " + (message ?? "Null"));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        // One line per call: line breaks (e.g. of an exception's stack trace) become spaces.
        static void Write(object message)
        {
            Console.Out.WriteLine((message ?? "Null").ToString().ReplaceLineEndings(" "));
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // Neutral: neither Android nor iPhone, so no store-specific configuration runs.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }
    }

    public static class Resources
    {
        // A Sprite request answers a new blank placeholder named after the path's last segment; any other
        // type (or no path) answers null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance != typeof(Sprite) || path == null)
                return null;
            return new Sprite(path.Substring(path.LastIndexOf('/') + 1));
        }
    }

    public struct LayerMask
    {
        // Only Unity's built-in "UI" layer (5) is known.
        public static int NameToLayer(string layerName)
        {
            return layerName == "UI" ? 5 : -1;
        }
    }

    public static class ColorUtility
    {
        // "#RRGGBB" or "#RRGGBBAA".
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
                return false;
            string hex = htmlString.Substring(1);
            if (hex.Length != 6 && hex.Length != 8)
                return false;
            uint v;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                return false;
            if (hex.Length == 6)
                v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f,
                (v & 0xFF) / 255f);
            return true;
        }
    }

    public sealed class Shader : Object
    {
        Shader()
        {
        }

        // No shaders exist headless.
        public static Shader Find(string name)
        {
            return null;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    // Opaque sprite handle; Resources.Load(path, typeof(Sprite)) makes them.
    public sealed class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }

    public static class ScreenCapture
    {
        // Nothing renders: no file is written.
        public static void CaptureScreenshot(string filename, int superSize)
        {
        }
    }

    // Editor menu entry: nothing reads it headless.
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Transform transform { get; internal set; }
    }

    // Contacts: after each fixed step, the sphere collider of every Rigidbody is pushed out of the other enabled box and
    // sphere colliders in the x/z plane (where their heights overlap), as Unity's physics keeps a body out of solid
    // colliders. Scale and rotation of colliders are not taken into account.
    public static class Physics
    {
        internal static void Resolve()
        {
            foreach (var go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy || go.GetComponent<Rigidbody>() == null) continue;
                var sphere = go.GetComponent<SphereCollider>();
                if (sphere == null || !sphere.enabled) continue;
                Vector3 p = go.transform.position + sphere.center;
                float r = sphere.radius;
                foreach (var other in GameObject.s_all.ToArray())
                {
                    if (other == go || !other.activeInHierarchy) continue;
                    Vector3 o = other.transform.position;
                    var box = other.GetComponent<BoxCollider>();
                    if (box != null && box.enabled)
                    {
                        Vector3 c = o + box.center, h = box.size * 0.5f;
                        if (p.y + r <= c.y - h.y || p.y - r >= c.y + h.y) continue;
                        float dx = p.x - c.x, dz = p.z - c.z;
                        float qx = Math.Max(-h.x, Math.Min(h.x, dx)), qz = Math.Max(-h.z, Math.Min(h.z, dz));
                        float ex = dx - qx, ez = dz - qz, d = (float)Math.Sqrt(ex * ex + ez * ez);
                        if (d >= r) continue;
                        if (d > 1e-6f) { p.x += ex / d * (r - d); p.z += ez / d * (r - d); }
                        else if (h.x - Math.Abs(dx) < h.z - Math.Abs(dz)) p.x = c.x + Math.Sign(dx == 0 ? 1 : dx) * (h.x + r);
                        else p.z = c.z + Math.Sign(dz == 0 ? 1 : dz) * (h.z + r);
                        continue;
                    }
                    var ball = other.GetComponent<SphereCollider>();
                    if (ball != null && ball.enabled)
                    {
                        Vector3 c = o + ball.center;
                        float dx = p.x - c.x, dz = p.z - c.z, d = (float)Math.Sqrt(dx * dx + dz * dz), rr = r + ball.radius;
                        if (d >= rr || d < 1e-6f || Math.Abs(p.y - c.y) >= rr) continue;
                        p.x = c.x + dx / d * rr; p.z = c.z + dz / d * rr;
                    }
                }
                go.transform.position = p - sphere.center;
            }
        }

        // The nearest enabled collider of an active object that the ray enters: boxes and spheres as above (scale and
        // rotation ignored), a MeshCollider as its unit tile.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float best = float.MaxValue;
            Vector3 o = ray.origin, d = ray.direction;
            foreach (var go in GameObject.s_all)
            {
                if (!go.activeInHierarchy) continue;
                Vector3 p = go.transform.position;
                float t = float.MaxValue;
                var box = go.GetComponent<BoxCollider>();
                if (box != null && box.enabled) t = Math.Min(t, EnterBox(o, d, p + box.center, box.size * 0.5f));
                var ball = go.GetComponent<SphereCollider>();
                if (ball != null && ball.enabled)
                {
                    Vector3 oc = o - (p + ball.center);
                    float b = Vector3.Dot(oc, d), disc = b * b - Vector3.Dot(oc, oc) + ball.radius * ball.radius;
                    float enter = disc < 0 ? -1f : -b - (float)Math.Sqrt(disc);
                    if (enter >= 0) t = Math.Min(t, enter);
                }
                var mesh = go.GetComponent<MeshCollider>();
                if (mesh != null && mesh.enabled) t = Math.Min(t, EnterBox(o, d, p, new Vector3(0.5f, 0f, 0.5f)));
                if (t < best)
                {
                    best = t;
                    hitInfo.point = o + d * t;
                    hitInfo.transform = go.transform;
                }
            }
            return best < float.MaxValue;
        }

        // Where the ray enters the box of centre c and half size h (slab method); MaxValue when it misses or starts inside.
        static float EnterBox(Vector3 o, Vector3 d, Vector3 c, Vector3 h)
        {
            float enter = 0f, exit = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, lo = { c.x - h.x, c.y - h.y, c.z - h.z }, hi = { c.x + h.x, c.y + h.y, c.z + h.z };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f)
                {
                    if (os[i] < lo[i] || os[i] > hi[i]) return float.MaxValue;
                    continue;
                }
                float a = (lo[i] - os[i]) / ds[i], b = (hi[i] - os[i]) / ds[i];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            return enter <= exit && enter > 0f ? enter : float.MaxValue;
        }
    }
}
