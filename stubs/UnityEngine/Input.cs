// Stand-in for Unity's Input (engine not rebuilt; no device): state the host or a test sets, read by the scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Space = 32 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Held state per mouse button, with presses seen since the last frame start.
        class Buttons
        {
            readonly HashSet<int> held = new HashSet<int>(), pressed = new HashSet<int>();
            HashSet<int> down = new HashSet<int>();

            public void Set(int b, bool isDown)
            {
                if (isDown && held.Add(b)) pressed.Add(b);
                if (!isDown) held.Remove(b);
            }

            // Presses made before this frame are Down for the whole frame.
            public void Next()
            {
                down = new HashSet<int>(pressed);
                pressed.Clear();
            }

            public bool Held(int b) { return held.Contains(b); }
            public bool Down(int b) { return down.Contains(b); }
        }

        static Touch[] touchList = new Touch[0];
        static bool touchesSetThisFrame;
        static Buttons mouse = new Buttons();

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetMouseButton(int button) { return mouse.Held(button); }
        public static bool GetMouseButtonDown(int button) { return mouse.Down(button); }
        // No keyboard here: no key is ever released.
        public static bool GetKeyUp(KeyCode key) { return false; }

        // Axes ("Mouse X", "Mouse Y", "Mouse ScrollWheel", ...) always read 0 (nothing sets them).
        public static float GetAxis(string axisName) { return 0f; }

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

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        // Called by EngineLoop at the start of each frame: derives Down and ages old touches.
        internal static void NextFrame()
        {
            mouse.Next();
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

        // Called by EngineLoop.Reset: no touches, buttons or tilt.
        internal static void Reset()
        {
            touchList = new Touch[0];
            touchesSetThisFrame = false;
            mouse = new Buttons();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }
}
