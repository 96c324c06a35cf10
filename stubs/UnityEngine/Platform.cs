// Stand-in for Unity's Screen, Application, PlayerPrefs and Debug (Unity does not run here).
// The screen has a fixed size; data paths lie under EngineLoop.DataFolder; PlayerPrefs are kept
// in a file there; Debug writes to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768; Unity reports the current window or display size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public static class Application
    {
        /// <summary>
        /// Always false here; in Unity it is true while running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Both paths lie under EngineLoop.DataFolder, and the folder is made if missing on each
        /// read; Unity gives fixed platform-specific paths.
        /// </summary>
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }

        private static string Folder(string name)
        {
            var path = Path.Combine(EngineLoop.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Values;

        private static string FilePath { get { return Path.Combine(EngineLoop.DataFolder, "playerprefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        public static void Save()
        {
            Directory.CreateDirectory(EngineLoop.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// Each set rewrites the whole file at once; Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        private static void Set(string key, string value) { Values[key] = value; Save(); }

        private static string Get(string key, string prefix)
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith(prefix) ? v.Substring(prefix.Length) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var v = Get(key, "f:");
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context is ignored; Unity uses it to highlight the object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message)
        {
            // Unlike Unity, each error is also recorded in EngineLoop.ErrorLog.
            EngineLoop.ErrorLog.Add(message == null ? "Null" : message.ToString());
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { EngineLoop.LogException(exception); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    // Resources.Load: an asset registered under the path (Register is stand-in-only), else a file
    // under the game's Resources folder as a TextAsset, else a blank placeholder for art types; an
    // unknown GameObject prefab gives null, as in Unity.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        internal static readonly Dictionary<Type, Func<string, Object>> s_Placeholders = new Dictionary<Type, Func<string, Object>>();

        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Blank art for a path with no asset: a 4x4 transparent texture, a sprite over one, a plain
        // material, a 1 s audio clip, a 1 s animation clip, a controller without clips.
        static Resources()
        {
            s_Placeholders[typeof(Texture2D)] = path => new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = Path.GetFileName(path) };
            s_Placeholders[typeof(Sprite)] = path =>
            {
                var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = Path.GetFileName(path) };
                return Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            };
            s_Placeholders[typeof(Material)] = path => new Material(Shader.Find("Standard"));
            s_Placeholders[typeof(AudioClip)] = path => AudioClip.Create(Path.GetFileName(path), 44100, 1, 44100, false);
            s_Placeholders[typeof(AnimationClip)] = path => new AnimationClip(1f);
            s_Placeholders[typeof(RuntimeAnimatorController)] = path => new RuntimeAnimatorController();
        }

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.m_IsAsset) EngineLoop.MarkAsset(go);
            s_Assets[path] = asset;
        }

        internal static void ResetAssets() { s_Assets.Clear(); s_Loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (s_Assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            if (s_Assets.TryGetValue(path + "|" + type.Name, out asset)) return asset;
            if (s_Loaded.TryGetValue(path + "|" + type.Name, out asset) && asset) return asset;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = FindFile(path);
                if (file != null)
                {
                    asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                    s_Loaded[path + "|" + type.Name] = asset;
                    return asset;
                }
            }
            foreach (var entry in s_Placeholders)
            {
                if (!type.IsAssignableFrom(entry.Key) || type == typeof(Object)) continue;
                asset = entry.Value(path);
                asset.name = Path.GetFileName(path);
                s_Loaded[path + "|" + type.Name] = asset;
                return asset;
            }
            return null;
        }

        private static string FindFile(string path)
        {
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) return f;
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation completes at once; Unity unloads in the background and finishes later.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Empty: nothing is freed, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
