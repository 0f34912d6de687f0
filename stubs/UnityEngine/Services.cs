// Stand-in for Unity's static services: Time (fed by the player loop), Screen (the 1080 x 1920 design
// size), Application.persistentDataPath (PERSISTENT_DATA_PATH) and Debug (log lines on standard error).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float sTimeScale = 1;

        public static float deltaTime { get; internal set; } = 1f / 60;

        public static float unscaledDeltaTime { get; internal set; } = 1f / 60;

        /// <summary>
        /// Fixed at 0.02 with no setter in this stub; in Unity, 0.02 is only the default, and
        /// fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        public static float timeScale
        {
            get => sTimeScale;
            set => sTimeScale = value;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Unity reports the size of the actual screen or window.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-player");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        private static readonly object Lock = new object();

        private static void Write(string level, object message)
        {
            lock (Lock) Console.Error.WriteLine(level + message);
        }

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogFormat(string format, params object[] args) => Write("", Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", Format(format, args));

        internal static void LogException(Exception e) => Write("Exception: ", e);

        private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);
    }
}
