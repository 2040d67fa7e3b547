// Stand-in for the Unity engine's Application, AsyncOperation and SceneManager (not the engine): paths, platform,
// Quit, and scene loads handed to EngineLoop.SceneLoader.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    public static class Application {
        internal static string loadedLevelNameValue = "";

        public static string loadedLevelName { get { return loadedLevelNameValue; } }
        /// <summary>
        /// Here isEditor is always false and isPlaying is always true, even where Unity would
        /// report the editor or edit mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// Here this always reports a local-network connection, whatever the real network state is.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string srcValue { get { return ""; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/'); } }
        public static string persistentDataPath {
            get { Directory.CreateDirectory(PlayerPrefs.DataDirectory); return PlayerPrefs.DataDirectory.Replace('\\', '/'); }
        }

        public static RuntimePlatform platform {
            get {
                // Here only the three desktop player values can come out, never an editor or
                // mobile platform.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static SystemLanguage systemLanguage {
            get {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (c.Parent != null && c.Parent != CultureInfo.InvariantCulture && c.Parent != c) c = c.Parent;
                SystemLanguage l;
                if (c.Name.Length == 0) return SystemLanguage.English;
                return Enum.TryParse(c.EnglishName, out l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Here Quit only sets a flag. Unity's player closes the application.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }
        /// <summary>
        /// Here every level counts as loadable and fully streamed.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
        public static float GetStreamProgressForLevel(string levelName) { return 1f; }
        /// <summary>
        /// Here this does nothing. In Unity it ran the script in the hosting web page.
        /// </summary>
        public static void ExternalEval(string script) { }
        // No browser here: the address is only written to the log.
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void LoadLevel(string name) { EngineLoop.LoadSceneAsync(name, false); }
        public static void LoadLevelAdditive(string name) { EngineLoop.LoadSceneAsync(name, true); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.LoadSceneAsync(name, false); }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.LoadSceneAsync(sceneName, mode == LoadSceneMode.Additive); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            return EngineLoop.LoadSceneAsync(sceneName, mode == LoadSceneMode.Additive);
        }
    }
}
