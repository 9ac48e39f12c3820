// A plain stand-in for the Unity engine (not Unity's code): time, screen, input fed by the host,
// prefs kept in memory, raycasts against the ground, the immediate-mode GUI with a record of what
// each frame drew, and the frame loop (Engine) that the host calls in place of Unity's player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, timeScale = 1;
        public static int frameCount;
        public static float deltaTime { get { return timeScale / 60f; } }
    }

    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static ScreenOrientation orientation;
    }

    public enum RuntimePlatform { WindowsPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform;
        public static string loadedLevelName;

        // Scenes are not written here: the level asked for is only recorded.
        public static void LoadLevel(string name) { loadedLevelName = name; }
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // What the host feeds: the mouse position, axes and acceleration stay until changed; the button
    // presses and touches last one frame.
    public static class Input
    {
        public static Vector3 mousePosition, acceleration;
        public static bool mouseButtonDown, mouseButtonUp;
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
    }

    public static class PlayerPrefs
    {
        public static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // The nearest hit on the ground colliders whose layers are in the mask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            Vector3 d = direction.normalized;
            bool hit = false;
            foreach (GameObject o in Engine.objects)
            {
                if (!o.GetComponent<Collider>() || (layerMask & (1 << o.layer)) == 0 || d.y == 0) continue;
                float t = (o.transform.position.y - origin.y) / d.y;
                if (t < 0 || t > hitInfo.distance) continue;
                hitInfo.distance = t;
                hitInfo.point = origin + d * t;
                hit = true;
            }
            return hit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }
    }

    // One control drawn in the last frame: its screen rect from the top left, its text or texture
    // name, and how far GUI.matrix turned it (degrees, clockwise).
    public class GUIControl
    {
        public string kind, content;
        public Rect rect;
        public float angle;
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static readonly List<GUIControl> drawn = new List<GUIControl>();
        internal static Vector2 offset;
        static readonly Stack<Vector2> groups = new Stack<Vector2>();

        // Records the control; a button is pressed when the left button goes down, or a touch
        // begins, inside it.
        static bool Draw(string kind, Rect r, string content)
        {
            r.x += offset.x;
            r.y += offset.y;
            Vector3 c = matrix.MultiplyPoint(new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0));
            drawn.Add(new GUIControl { kind = kind, content = content, angle = Mathf.Atan2(matrix.m10, matrix.m00) * Mathf.Rad2Deg,
                                       rect = new Rect(c.x - r.width / 2, c.y - r.height / 2, r.width, r.height) });
            if (kind != "Button") return false;
            bool pressed = Input.GetMouseButtonDown(0) && r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
            foreach (Touch t in Input.touches)
                pressed |= t.phase == TouchPhase.Began && r.Contains(new Vector2(t.position.x, Screen.height - t.position.y));
            return pressed;
        }

        static string Name(Texture t) { return t ? t.name : ""; }

        public static bool Button(Rect position, string text) { return Draw("Button", position, text); }
        public static bool Button(Rect position, Texture image) { return Draw("Button", position, Name(image)); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Draw("Button", position, text); }
        public static void Label(Rect position, string text) { Draw("Label", position, text); }
        public static void Label(Rect position, Texture image) { Draw("Label", position, Name(image)); }
        public static void Box(Rect position, string text) { Draw("Box", position, text); }
        public static void DrawTexture(Rect position, Texture image) { Draw("Texture", position, Name(image)); }

        public static void BeginGroup(Rect position)
        {
            groups.Push(offset);
            offset = new Vector2(offset.x + position.x, offset.y + position.y);
        }

        public static void EndGroup() { offset = groups.Pop(); }

        internal static void Reset()
        {
            drawn.Clear();
            groups.Clear();
            offset = new Vector2();
            matrix = Matrix4x4.identity;
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            float a = angle * Mathf.Deg2Rad, px = pivotPoint.x + GUI.offset.x, py = pivotPoint.y + GUI.offset.y;
            Matrix4x4 m = Matrix4x4.identity;
            m.m00 = m.m11 = Mathf.Cos(a);
            m.m10 = Mathf.Sin(a);
            m.m01 = -m.m10;
            m.m03 = px - m.m00 * px - m.m01 * py;
            m.m13 = py - m.m10 * px - m.m11 * py;
            GUI.matrix = m * GUI.matrix;
        }
    }

    // The frame loop that Unity's player runs, called by the host.
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        // Start once before a behaviour's first Update, then every Update, the physics step,
        // LateUpdate and OnGUI; the frame's button presses and touches are then cleared.
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour b in list)
                if (b.enabled && !b.started) { b.started = true; b.Send("Start"); }
            Send(list, "Update");
            Step(Time.deltaTime);
            Send(list, "LateUpdate");
            GUI.Reset();
            Send(list, "OnGUI");
            Input.mouseButtonDown = Input.mouseButtonUp = false;
            Input.touches.Clear();
        }

        static void Send(MonoBehaviour[] list, string message)
        {
            foreach (MonoBehaviour b in list)
                if (b.enabled && b.started) b.Send(message);
        }

        // Bodies move by their velocity and come to rest on a ground collider that they reach.
        static void Step(float dt)
        {
            foreach (GameObject o in objects)
            {
                Rigidbody b = o.GetComponent<Rigidbody>();
                if (!b) continue;
                if (b.useGravity) b.velocity = b.velocity + Physics.gravity * dt;
                b.velocity = b.velocity * (1 / (1 + b.drag * dt));
                Vector3 from = o.transform.position, to = from + b.velocity * dt;
                foreach (GameObject g in objects)
                {
                    float y = g.transform.position.y;
                    if (g.GetComponent<Collider>() && from.y >= y - 1e-4f && to.y < y) { to.y = y; b.velocity.y = 0; }
                }
                o.transform.position = to;
            }
        }

        // Empties the scene and puts time, screen, input, prefs and the level asked for back to
        // where a new run starts.
        public static void Clear()
        {
            objects.Clear();
            behaviours.Clear();
            PlayerPrefs.values.Clear();
            Input.touches.Clear();
            Input.axes.Clear();
            Input.mousePosition = Input.acceleration = Vector3.zero;
            Input.mouseButtonDown = Input.mouseButtonUp = false;
            Time.time = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Screen.width = 1024;
            Screen.height = 768;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Application.loadedLevelName = null;
            GUI.Reset();
        }
    }
}
