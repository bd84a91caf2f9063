// Stand-in for the Unity engine's application, logging, player prefs and input. The host sets what a
// player would: the screen size, the data folder and the key pressed in a frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static event Action quitting;

        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brarario");

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            quitting?.Invoke();
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>Writes to the console, which is the stand-in's screen, and raises the log event.</summary>
    public static class Debug
    {
        public static void Log(object message) => write(message, LogType.Log);
        public static void LogWarning(object message) => write(message, LogType.Warning);
        public static void LogError(object message) => write(message, LogType.Error);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        private static void write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLogMessage(text, new StackTrace(2, true).ToString(), type);
        }
    }

    /// <summary>Kept in a key=value file in the data folder, read back on first use.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;

        private static string filePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath).Where(x => x.Contains('=')))
                            s_values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    }
                }
                return s_values;
            }
        }

        public static void SetString(string key, string value) => values[key] = value;

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void DeleteAll() => values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(filePath, values.Select(x => x.Key + "=" + x.Value));
        }
    }

    public static class Input
    {
        /// <summary>Set by the host for the frame in which a key is pressed.</summary>
        public static bool anyKeyDown { get; set; }
    }
}
