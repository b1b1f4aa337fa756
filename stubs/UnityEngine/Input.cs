// Stand-in for Unity's Input (engine not rebuilt; no device): state the host or a test sets, read by the scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Space = 32 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Held state per button/key, with presses and releases seen since the last frame start.
        class Buttons<T>
        {
            readonly HashSet<T> held = new HashSet<T>(), pressed = new HashSet<T>(), released = new HashSet<T>();
            HashSet<T> down = new HashSet<T>(), up = new HashSet<T>();

            public void Set(T b, bool isDown)
            {
                if (isDown && held.Add(b)) pressed.Add(b);
                if (!isDown && held.Remove(b)) released.Add(b);
            }

            // Presses/releases made before this frame are Down/Up for the whole frame.
            public void Next()
            {
                down = new HashSet<T>(pressed);
                up = new HashSet<T>(released);
                pressed.Clear();
                released.Clear();
            }

            public bool Held(T b) { return held.Contains(b); }
            public bool Down(T b) { return down.Contains(b); }
            public bool Up(T b) { return up.Contains(b); }
        }

        static Touch[] touchList = new Touch[0];
        static bool touchesSetThisFrame;
        static Buttons<int> mouse = new Buttons<int>();
        static Buttons<KeyCode> keys = new Buttons<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetMouseButton(int button) { return mouse.Held(button); }
        public static bool GetMouseButtonDown(int button) { return mouse.Down(button); }
        public static bool GetMouseButtonUp(int button) { return mouse.Up(button); }
        public static bool GetKey(KeyCode key) { return keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Down(key); }
        public static bool GetKeyUp(KeyCode key) { return keys.Up(key); }

        // Axes ("Mouse X", "Mouse Y", "Mouse ScrollWheel", ...) read 0 until set; a value stays until set again.
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        // ---- Stand-in setters for the host and tests (not Unity API) ----

        // The touches seen from the next frame on. Touches not replaced before the frame after age
        // as on a device: Began/Moved become Stationary (no delta), Ended/Canceled are removed.
        public static void SetTouches(params Touch[] list)
        {
            touchList = list == null ? new Touch[0] : (Touch[])list.Clone();
            touchesSetThisFrame = true;
        }

        // Pointer position in pixels (origin bottom-left) and whether the button is held.
        public static void SetMouse(Vector3 position, bool down, int button = 0)
        {
            mousePosition = position;
            mouse.Set(button, down);
        }

        public static void SetKey(KeyCode key, bool down) { keys.Set(key, down); }

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        // Called by EngineLoop at the start of each frame: derives Down/Up and ages old touches.
        internal static void NextFrame()
        {
            mouse.Next();
            keys.Next();
            if (!touchesSetThisFrame)
            {
                var kept = new List<Touch>();
                foreach (Touch t in touchList)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                    Touch aged = t;
                    aged.phase = TouchPhase.Stationary;
                    aged.deltaPosition = Vector2.zero;
                    kept.Add(aged);
                }
                touchList = kept.ToArray();
            }
            touchesSetThisFrame = false;
        }

        // Called by EngineLoop.Reset: no touches, buttons, keys, axes or tilt.
        internal static void Reset()
        {
            touchList = new Touch[0];
            touchesSetThisFrame = false;
            mouse = new Buttons<int>();
            keys = new Buttons<KeyCode>();
            axes = new Dictionary<string, float>();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }
}
