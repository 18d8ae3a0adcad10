// Engine stand-in: UnityEngine's Debug, attributes, Application, PlayerPrefs, Resources, LayerMask, GUI/GUILayout/GUIUtility,
// AndroidJavaClass/AndroidJavaObject (no-op); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Player.Log?.Invoke(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Player.Log?.Invoke("[warning] " + message);
        public static void LogError(object message) => Player.Log?.Invoke("[error] " + message);
        public static void LogException(Exception e) => Player.Log?.Invoke("[exception] " + e);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public enum UserAuthorization { WebCam = 1 }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Player.DataPath); return Player.DataPath; } }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation();
        /// <summary>
        /// This always returns true, and RequestUserAuthorization asks nothing. In Unity this stays
        /// false until the user grants the permission.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == Player.DataPath) return prefs;
                loadedFrom = Player.DataPath;
                prefs = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
                return prefs;
            }
        }
        internal static void Forget() { prefs = null; loadedFrom = null; }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// PlayerPrefs writes the whole JSON file on every SetString and DeleteKey. Unity's
        /// PlayerPrefs keeps changes in memory and writes them to disk only on PlayerPrefs.Save or
        /// when the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
    }

    // Assets that would come from the build: blank placeholders named after their key, one per key.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static void Clear() => cache.Clear();
        internal static Object Blank(Type t, string name)
        {
            if (t == typeof(Object) || t == typeof(Texture)) t = t == typeof(Texture) ? typeof(Texture2D) : typeof(GameObject);
            Object o = t == typeof(GameObject) ? new GameObject(name, true)
                : typeof(Component).IsAssignableFrom(t) ? new GameObject(name, true).AddComponent(t)
                : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object o) && o) return o;
            return cache[(path, type)] = Blank(type, Path.GetFileName(path));
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Any path gives exactly three placeholders, named after the folder with 1 to 3
            // appended; for example, "Icons/Cards" loads "Icons/Cards/Cards1" to "Cards3". Unity
            // returns only the assets actually found there, which may be none.
            var r = new T[3];
            for (int i = 0; i < 3; i++) r[i] = Load<T>(path + "/" + Path.GetFileName(path) + (i + 1));
            return r;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown name is added to the list and gets the next index, so the first one asked for
        /// returns 6. Unity returns -1 for a layer name that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int i = layers.IndexOf(layerName);
            if (i >= 0) return i;
            layers.Add(layerName);
            return layers.Count - 1;
        }
    }

    // There is no IMGUI: OnGUI is never called and buttons are never pressed.
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }
    public static class GUILayout
    {
        public static bool Button(string text) => false;
    }
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

}
