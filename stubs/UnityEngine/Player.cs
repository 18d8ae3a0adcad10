// Engine stand-in: the player (host API): scene registry, frame stepping, and the user's input by object path; no Unity code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public static string PickedFile { get; set; }
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player", "persistent");
        public static Action<string> Log { get; set; } = Console.WriteLine;
        // Animation clips that end with an animation event: controller key -> (length in seconds, function); others loop.
        public static Dictionary<string, (float length, string function)> AnimationEvents { get; } = new Dictionary<string, (float, string)>();
        // Serialized fields ("Type.field") that the scenes leave empty: they get no placeholder.
        public static HashSet<string> EmptyFields { get; } = new HashSet<string>();
        static InputField lastTyped;

        public static void RegisterScene(string name, Action build) => Engine.registry.Add((name, build));

        public static void Start()
        {
            Engine.LoadScene(0, false);
            foreach (Behaviour b in Engine.behaviours.ToArray())
                if (!b.destroyed && Engine.Has(b, "OnApplicationPause")) Engine.Send(b, "OnApplicationPause", false);
        }

        public static void Reset()
        {
            Engine.Reset();
            EventSystem.Clear();
            Input.Reset();
            Microphone.Reset();
            Time.Reset();
            Resources.Clear();
            AddressableAssets.Addressables.Reset();
            PlayerPrefs.Forget();
            TouchScreenKeyboard.current = null;
            GUIUtility.systemCopyBuffer = "";
            PickedFile = null;
            lastTyped = null;
            AnimationEvents.Clear();
            EmptyFields.Clear();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame(null);
        }

        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.Step - 1e-4));
            for (int i = 0; i < frames; i++) { Engine.Frame(null); Thread.Sleep(2); }
        }

        public static bool StepUntil(Func<bool> cond, float realSeconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(realSeconds);
            while (!cond())
            {
                if (DateTime.UtcNow > until) return false;
                Engine.Frame(null);
                Thread.Sleep(2);
            }
            return true;
        }

        // A part that names no child but is a number picks the child at that index (for rows of the same name).
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (SceneImpl s in Engine.LoadedScenes())
                foreach (GameObject r in s.roots)
                {
                    if (r.name != parts[0]) continue;
                    Transform t = r.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                        t = t.FindChildNamed(parts[i], false) ?? (int.TryParse(parts[i], out int n) && n >= 0 && n < t.childCount ? t.children[n] : null);
                    if (t != null) return t.gameObject;
                }
            return null;
        }

        static GameObject Target(string path)
        {
            GameObject go = Find(path) ?? throw new ArgumentException("No object at " + path);
            if (!go.activeInHierarchy) Debug.LogWarning(path + " is not active: it gets no input");
            return go;
        }
        static Vector2 Center => new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);

        static void PointerDown(GameObject go) => Engine.Frame(() => { Input.PointerDown(Center); EventSystem.Down(go, Center); });
        static void PointerUp() => Engine.Frame(() => { Input.PointerUp(); EventSystem.Up(); });
        static void PointerEnd() { Engine.Frame(null); EventSystem.target = null; }

        public static void Tap(string path)
        {
            GameObject go = Target(path);
            PointerDown(go);
            PointerUp();
            PointerEnd();
        }

        public static void Hold(string path, float seconds)
        {
            GameObject go = Target(path);
            PointerDown(go);
            Wait(seconds);
            PointerUp();
            PointerEnd();
        }

        public static void Drag(string path, float dx, float dy)
        {
            const int parts = 5;
            GameObject go = Target(path);
            PointerDown(go);
            Vector2 d = new Vector2(dx / parts, dy / parts);
            for (int i = 0; i < parts; i++) Engine.Frame(() => { Input.PointerMove(d); EventSystem.Move(d); });
            PointerUp();
            PointerEnd();
        }

        public static void Type(string path, string text)
        {
            var field = (InputField)Target(path).FindComponent(typeof(InputField));
            if (field != null)
            {
                field.text = text;
                lastTyped = field;
            }
            if (TouchScreenKeyboard.current != null)
            {
                TouchScreenKeyboard.current.text = text;
                TouchScreenKeyboard.current.status = TouchScreenKeyboard.Status.Visible;
            }
            Engine.Frame(null);
        }

        public static void Done()
        {
            if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.status = TouchScreenKeyboard.Status.Done;
            if (lastTyped) Engine.Guard(() => lastTyped.onEndEdit.Invoke(lastTyped.text));
            Engine.Frame(null);
        }

        public static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            Engine.Frame(null);
        }

        static readonly string[] panelWords = { "Panel", "View", "Pop", "Box" };

        public static List<string> Screen()
        {
            var lines = new List<string>();
            void Walk(GameObject g, string path)
            {
                if (!g.activeSelfField) return;
                if (panelWords.Any(w => g.name.Contains(w))) lines.Add(path);
                foreach (Component c in g.components)
                {
                    string s = c is Text t && t.enabled ? t.text : c is InputField f && f.enabled ? f.text : null;
                    if (!string.IsNullOrEmpty(s)) lines.Add(path + ": " + s);
                }
                foreach (Transform ch in g.transform.children.ToArray()) Walk(ch.gameObject, path + "/" + ch.gameObject.name);
            }
            foreach (SceneImpl s in Engine.LoadedScenes())
                foreach (GameObject r in s.roots.ToArray()) Walk(r, r.name);
            return lines;
        }
    }
}
