// Stand-in for the Unity 4 engine (UnityEngine): Time, Application, Screen, Debug, Resources
// and the small settings classes. Values the player would report are settings the host can set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time, realtimeSinceStartup, timeSinceLevelLoad, unscaledDeltaTime;
        public static float timeScale = 1f, fixedDeltaTime = 0.02f;
        public static int frameCount;
        static float levelStart;
        internal static void Reset() { deltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = levelStart = unscaledDeltaTime = 0f; timeScale = 1f; frameCount = 0; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            // Advances only by the host's step dt, not by wall-clock time as in Unity, so it
            // matches Time.time while timeScale is 1.
            realtimeSinceStartup += dt;
            timeSinceLevelLoad = time - levelStart;
            frameCount++;
        }
        internal static void LevelLoaded() { levelStart = time; timeSinceLevelLoad = 0f; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai,
        Turkish, Ukrainian, Vietnamese, Hungarian, Unknown
    }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static int loadedLevel = -1, targetFrameRate = -1;
        public static RuntimePlatform platform;
        public static SystemLanguage systemLanguage;
        public static string persistentDataPath;
        public static bool isPlaying = true;
        /// <summary>Every URL the game opened.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        internal static void Reset()
        {
            loadedLevelName = ""; loadedLevel = -1; targetFrameRate = -1;
            platform = RuntimePlatform.Android; systemLanguage = SystemLanguage.English;
            OpenedURLs.Clear();
            if (persistentDataPath == null)
                persistentDataPath = Path.Combine(Path.GetTempPath(), "kart-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        }
        public static bool HasProLicense() { return true; }   // the Unity 4 Pro player the game was built for
        public static void LoadLevel(string name) { Host.RequestLoad(name); }
        public static void LoadLevel(int index) { Host.RequestLoad(LevelName(index)); }
        static string LevelName(int index) { return Host.Levels.Count > index && index >= 0 ? Host.Levels[index] : index.ToString(); }
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Host.RequestLoad(name, op); return op; }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            Host.RequestLoad(LevelName(index), op);
            return op;
        }
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Host.Quit(); }
    }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static bool lockCursor, showCursor = true;
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            Host.Log.Add(line);
            if (Host.Echo) Console.WriteLine(line);
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color)) { }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        static string Folder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            path = path.Trim('/');
            Object o;
            // Non-text assets come only from those the host registered in Host.resources. Files in
            // a Resources folder beside the program are read only as TextAsset, unlike Unity,
            // which loads any asset type from built resources.
            if (Host.resources.TryGetValue(path, out o) && type.IsInstanceOfType(o)) return o;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : Text(file);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string folder = path.Trim('/');
            var found = Host.resources.Where(r => type.IsInstanceOfType(r.Value) &&
                    (folder.Length == 0 || r.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))).ToList();
            string dir = Path.Combine(Folder, folder);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                found.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Select(f => new KeyValuePair<string, Object>(f.Substring(Folder.Length + 1), Text(f))));
            // As Unity, a folder's assets come in the order of their file names (their paths).
            return found.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => r.Value).ToArray();
        }

        static TextAsset Text(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
        }
        public static void UnloadUnusedAssets() { }
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
    public static class QualitySettings
    {
        public static QualityLevel currentLevel = QualityLevel.Good;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier, the same on every run, unlike Unity, which reports one per device.
        /// </summary>
        public static string deviceUniqueIdentifier = "0123456789abcdef";
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public static class Handheld
    {
        /// <summary>Movies played, by path.</summary>
        public static readonly List<string> Movies = new List<string>();
        /// <summary>
        /// Returns at once after recording the path; nothing is shown and the game does not pause,
        /// unlike on a Unity handheld player.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
        {
            Movies.Add(path);
            Debug.Log("Movie " + path);
            return true;
        }
    }
}
