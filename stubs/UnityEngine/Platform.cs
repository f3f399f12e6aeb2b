// Stand-in for the Unity engine: Application, PlayerPrefs, Debug, serialization attributes and interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Spanish = 34,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum LogType
    {
        Error, Warning = 2, Log, Exception
    }

    public static class Application
    {
        private static string _streamingAssetsPath;
        private static string _persistentDataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Settable by the host (not in Unity).
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // The Res/ folder of the repository: the first one found walking up from the program folder.
        public static string streamingAssetsPath
        {
            get
            {
                if (_streamingAssetsPath == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        string res = Path.Combine(d.FullName, "Res");
                        if (Directory.Exists(res))
                        {
                            _streamingAssetsPath = res;
                            break;
                        }
                    }
                }
                return _streamingAssetsPath;
            }
        }

        /// <summary>
        /// Unlike Unity, where persistentDataPath is read-only and points at a per-application
        /// folder, this stub uses a fixed folder under the system temp path. A host may assign it,
        /// and every read creates the directory if it is missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        private static readonly object _lock = new object();

        private static void Write(string prefix, string text, string stack, LogType type)
        {
            lock (_lock)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) => Write("[log] ", message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Write("[warn] ", message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Write("[error] ", message?.ToString() ?? "Null", "", LogType.Error);

        // One line: type, message and the innermost frame that threw.
        public static void LogException(Exception exception)
        {
            string where = "";
            string stack = exception.StackTrace ?? "";
            int nl = stack.IndexOf('\n');
            if (stack.Length > 0) where = " " + (nl < 0 ? stack : stack.Substring(0, nl)).Trim();
            Write("[error] ", $"{exception.GetType().FullName}: {exception.Message}{where}", stack, LogType.Exception);
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json; read lazily, written on every change.
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _file;

        private static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // Changing persistentDataPath makes the next access load that folder's
                // PlayerPrefs.json, or start empty. Earlier values stay behind in the old file,
                // because every Set already wrote them there.
                if (_store == null || file != _file)
                {
                    _file = file;
                    _store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                }
                return _store;
            }
        }

        public static void SetInt(string key, int value) => Set(key, s => s.ints[key] = value);
        public static void SetString(string key, string value) => Set(key, s => s.strings[key] = value);
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void Save()
        {
            Store s = Data;
            File.WriteAllText(_file, JsonConvert.SerializeObject(s));
        }

        private static void Set(string key, Action<Store> set)
        {
            Store s = Data;
            s.ints.Remove(key);
            s.strings.Remove(key);
            set(s);
            Save();
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped, unlike Unity, which keeps it in the attribute's header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
