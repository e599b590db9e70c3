// Stand-in for Unity (UnityEngine, UnityEngine.SceneManagement): application, time, screen, input, logging,
// PlayerPrefs kept in a file, Resources read from Application.dataPath/Resources, and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Application {
        static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Dallefen", "TitanPuzzle");
        public static int targetFrameRate = -1;
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/');

        // Setting it reads the PlayerPrefs kept there afresh, as a new start of the program would.
        public static string persistentDataPath {
            get => persistent;
            set { persistent = value; PlayerPrefs.prefs = null; }
        }

        public static SystemLanguage systemLanguage {
            get {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh")
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string name = (c.IsNeutralCulture ? c : c.Parent).EnglishName;
                // Any language this enum lacks, such as Japanese, gives Unknown here, whereas
                // Unity's SystemLanguage names it.
                return Enum.TryParse(name, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// This only stops Host.Frames after the current frame, and no OnApplicationQuit is sent,
        /// whereas Unity sends that message before quitting.
        /// </summary>
        public static void Quit() => Host.quit = true;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url + " (no browser or store here)");
    }

    public enum SystemLanguage { English, Slovak, Spanish, Portuguese, Italian, German, French, Chinese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Time {
        public static float time, deltaTime, smoothDeltaTime;
        public static int frameCount;
    }

    public static class Screen {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static Touch? pendingTouch;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Touch? touch;
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;
        public static int touchCount => touch.HasValue ? 1 : 0;
        /// <summary>
        /// The index is ignored and at most one touch ever exists, whereas Unity reads from a list
        /// of touches and throws on an index out of range.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void BeginFrame() {
            keys.UnionWith(pendingKeys); pendingKeys.Clear();
            touch = pendingTouch; pendingTouch = null;
        }

        internal static void EndFrame() { keys.Clear(); touch = null; }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs {
        internal static Dictionary<string, string> prefs;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Prefs => prefs ??= System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() => Prefs.Clear();

        /// <summary>
        /// Values reach the file only through this call, so anything unsaved is lost when the
        /// process ends, whereas Unity also writes PlayerPrefs to disk when the application quits.
        /// </summary>
        public static void Save() {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Prefs));
        }
    }

    public class TextAsset : Object {
        public string text;
    }

    public static class Resources {
        static string Root => Path.Combine(Application.dataPath, "Resources");

        public static T[] LoadAll<T>(string path) where T : Object {
            string dir = Path.Combine(Root, path);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).Select(f => (T)(Object)Text(f)).ToArray();
        }

        // A clip is a blank placeholder named after its path: there are no audio files here.
        public static T Load<T>(string path) where T : Object {
            // A clip is returned for every path, even one with no asset behind it, whereas Unity's
            // Resources.Load gives null for a missing asset.
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = path };
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = typeof(T) == typeof(TextAsset) && Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : (T)(Object)Text(file);
        }

        static TextAsset Text(string file) => new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = System.IO.File.ReadAllText(file) };

        public static void UnloadUnusedAssets() { }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager {
        static Scene active;
        public static event Action<Scene, Scene> activeSceneChanged;

        // Destroys the objects of the scene that is left, runs the host's builder of the new one, then tells the listeners.
        public static void LoadScene(int sceneBuildIndex) {
            // The whole scene switch happens within this call, whereas Unity's LoadScene completes
            // the load in the next frame.
            foreach (GameObject go in Host.objects.ToArray())
                if (go && go.transform.parent == null && !go.kept) Object.Destroy(go);
            Host.scenes[sceneBuildIndex]();
            Scene old = active;
            active = new Scene { buildIndex = sceneBuildIndex };
            activeSceneChanged?.Invoke(old, active);
        }

        internal static void Reset() { activeSceneChanged = null; active = new Scene(); }
    }
}
