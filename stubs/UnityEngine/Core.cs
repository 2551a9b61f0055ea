// Stand-ins for Unity's services: Debug, Time, Application, PlayerPrefs (kept in a file),
// Resources (blank placeholder assets named by their path), JsonUtility (handing on to
// Newtonsoft.Json), WWW (file:// reads) and the plain asset types.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { EngineLoop.Output(Convert.ToString(message)); }
        public static void LogError(object message) { EngineLoop.Output(Convert.ToString(message)); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The host sets it; PlayerPrefs live there.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static string identifier { get; set; } = "com.example.game";

        public static void OpenURL(string url) { EngineLoop.Output("[OpenURL] " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static float GetFloat(string key) { return Prefs.TryGetValue(key, out object v) ? Convert.ToSingle(v) : 0f; }
        /// <summary>
        /// Unity gives the default when a key holds another type. This stub converts any stored
        /// value instead, so a float key read with GetString yields its text.
        /// </summary>
        public static string GetString(string key) { return Prefs.TryGetValue(key, out object v) ? Convert.ToString(v) : string.Empty; }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public static class Resources
    {
        /// <summary>Art is not part of the project: each path gives a blank placeholder named by it.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Never null here, unlike Unity, which returns null for a path with no asset of that
            // type.
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            // Any scheme is read as a local path, so a web URL ends in the 404 error here instead
            // of a download.
            string path = new Uri(url).LocalPath;
            if (File.Exists(path)) text = File.ReadAllText(path);
            else error = "404 Not Found";
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public string text { get; private set; } = string.Empty;

        /// <summary>A file read holds nothing to release.</summary>
        public void Dispose() { }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}
