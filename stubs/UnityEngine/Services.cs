// Stand-in for Unity's player services: Debug (prints), Application, Screen, Input (pressed for
// one frame by the host), PlayerPrefs (kept in the file that the PLAYERPREFS_FILE setting
// names), Resources (Resources/NAME.txt beside the program), JsonUtility, SceneManager, WWW
// (no network here: done at once, with an error and empty text) and the device parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null", LogType.Log);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", LogType.Error);
        public static void LogException(Exception exception) => Write(exception.ToString(), LogType.Exception);

        static void Write(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            Application.Report(message, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; }

        internal static void Report(string message, LogType type)
        {
            logMessageReceived?.Invoke(message, string.Empty, type);
        }

        /// <summary>Sends OnApplicationQuit to the scripts, saves the prefs and ends the run.</summary>
        public static void Quit()
        {
            if (Engine.HasQuit)
                return;
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.HasQuit = true;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class Input
    {
        internal static bool mouseDown;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Clear()
        {
            mouseDown = false;
            keysDown.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                file = Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json");
                values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)))
                        values[entry.Key] = Parse(entry.Value[0], entry.Value[1]);
                return values;
            }
        }

        static object Parse(string type, string text)
        {
            switch (type)
            {
                case "int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "float":
                    return float.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var saved = new Dictionary<string, string[]>();
            foreach (var entry in Values)
            {
                string type = entry.Value is int ? "int" : entry.Value is float ? "float" : "string";
                saved[entry.Key] = new[] { type, Convert.ToString(entry.Value, CultureInfo.InvariantCulture) };
            }
            File.WriteAllText(file, JsonSerializer.Serialize(saved));
        }

        /// <summary>Forgets what is loaded; the next access reads the file again.</summary>
        internal static void Unload()
        {
            values = null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (systemTypeInstance != typeof(TextAsset) || !File.Exists(file))
                return null;
            return new TextAsset { name = path, text = File.ReadAllText(file) };
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Debug.Log("WWW: no network here, " + url + " not reached");
        }

        public string url { get; }
        public bool isDone => true;
        public string error => "Cannot connect to destination host";
        public string text => string.Empty;

        public void Dispose()
        {
        }
    }

    public static class Handheld
    {
        /// <summary>No device here to vibrate.</summary>
        public static void Vibrate()
        {
        }
    }

    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the registered scene on a later frame, once activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { sceneIndex = sceneBuildIndex };
            Engine.QueueSceneLoad(op);
            return op;
        }
    }
}
