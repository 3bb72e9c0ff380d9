// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for Time, Debug,
// Screen, QualitySettings and Application. They hold what was set, so results can be read back.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's time times timeScale; set by EngineLoop.RunFrame.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int s_level;

        /// <summary>The project's quality levels, which the scene supplies.</summary>
        public static string[] names { get; set; } = new string[0];

        public static int GetQualityLevel() => s_level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_level = index;
        }
    }

    public static class Application
    {
        private static string s_persistentDataPath =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        /// <summary>A folder on this machine, made when read; the user's local application data
        /// folder unless pointed elsewhere.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(s_persistentDataPath).FullName;
            set => s_persistentDataPath = value;
        }
    }
}
