// Stand-in for the Unity engine's platform services: Application, Input, Resources, PlayerPrefs,
// SystemInfo, Random, GUIUtility's copy buffer and 3D Physics (this 2D game has no 3D colliders, so
// a ray hits nothing). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

    public enum SystemLanguage { English, Korean, Japanese, Other }

    public enum KeyCode
    {
        None, A, D, S, W, Z, Slash, LeftArrow, RightArrow, UpArrow, DownArrow,
        LeftShift, RightShift, LeftAlt, RightAlt
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>The bundle id the store pages are opened for; the player settings hold it.</summary>
        public static string identifier = "com.example.platformer";

        public static RuntimePlatform platform
        {
            get
            {
                // Taken from the host operating system, so it is never IPhonePlayer or Android
                // here, while Unity reports the platform the player runs on.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ko": return SystemLanguage.Korean;
                    case "ja": return SystemLanguage.Japanese;
                    case "en": case "iv": return SystemLanguage.English;
                    default: return SystemLanguage.Other;
                }
            }
        }

        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }

        public static void OpenURL(string url)
        {
            // Only records and prints the address, while Unity's OpenURL hands it to the system to
            // open.
            Engine.openedURLs.Add(url);
            Console.WriteLine("open url: " + url);
        }

        /// <summary>
        /// Exits the process at once, so no behaviour gets OnApplicationQuit, which Unity sends
        /// before a player quits.
        /// </summary>
        public static void Quit() { PlayerPrefs.Save(); Environment.Exit(0); }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Engine.up.Contains(key); }
    }

    public static class Resources
    {
        public static Object Load(string path) { Engine.assets.TryGetValue(path, out Object o); return o; }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class SystemInfo
    {
        /// <summary>40 hex digits derived from this machine, the same at every start.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.MachineName;
                if (File.Exists("/etc/machine-id")) id += File.ReadAllText("/etc/machine-id").Trim();
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    /// <summary>Kept in a JSON file (PLAYERPREFS_FILE, else one in the user's data folder) so a restart finds them.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "engine-standin-prefs.json"); } }

        static Dictionary<string, string> Values { get { if (values == null) Load(); return values; } }

        internal static void Load()
        {
            values = System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
    }

    public class GUIUtility
    {
        /// <summary>
        /// A plain string in memory here, not the system clipboard that Unity's copy buffer reads
        /// and writes.
        /// </summary>
        internal static string systemCopyBuffer { get; set; } = "";
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
    }
}
