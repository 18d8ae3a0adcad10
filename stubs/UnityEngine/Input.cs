// Engine stand-in: UnityEngine's Time, Screen, Input (host-driven pointer and keys), Touch, KeyCode, TouchScreenKeyboard; no Unity code.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 30f;
        /// <summary>
        /// This is fixed at one thirtieth of a second per frame, unlike Unity, which reports the
        /// time the last frame took.
        /// </summary>
        public static float deltaTime => Step;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; time += Step; }
        internal static void Reset() { frameCount = 0; time = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920 unless the host sets it, unlike Unity, which
        /// reports the real display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool touching, down;
        static TouchPhase phase;
        static Vector2 pos, delta;
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();

        internal static void NewFrame()
        {
            down = false;
            delta = Vector2.zero;
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) touching = false;
            else if (touching) phase = TouchPhase.Stationary;
            keysNow = keysNext;
            keysNext = new HashSet<KeyCode>();
        }
        internal static void PointerDown(Vector2 p) { touching = down = true; phase = TouchPhase.Began; pos = p; }
        internal static void PointerMove(Vector2 d) { pos += d; delta = d; phase = TouchPhase.Moved; }
        internal static void PointerUp() => phase = TouchPhase.Ended;
        internal static void PressKey(KeyCode k) => keysNext.Add(k);
        internal static void Reset() { touching = down = false; keysNow.Clear(); keysNext.Clear(); pos = Vector2.zero; }

        public static int touchCount => touching ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (!touching || index != 0) throw new UnityException("Index out of bounds.");
            return new Touch { position = pos, deltaPosition = delta, phase = phase };
        }
        public static Touch[] touches => touching ? new[] { GetTouch(0) } : new Touch[0];
        public static Vector3 mousePosition => pos;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && touching && phase != TouchPhase.Ended;
        public static bool GetKeyDown(KeyCode key) => keysNow.Contains(key);
    }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done }
        internal static TouchScreenKeyboard current;
        public string text { get; set; }
        public bool active { get; set; } = true;
        public Status status { get; internal set; } = Status.Visible;
        public static TouchScreenKeyboard Open(string text)
        {
            return current = new TouchScreenKeyboard { text = text ?? "" };
        }
    }
}
