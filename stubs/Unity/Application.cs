// Stand-in for the Unity engine: Application (data folder, version, platform, OpenURL, Quit) and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        // The setting PERSISTENT_DATA_PATH, else "PersistentData" under the current folder; created on use.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return Directory.CreateDirectory(Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path)).FullName;
            }
        }

        public static string version => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "bundleVersion.txt")).Trim();
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void Quit() => Console.WriteLine("Quit");
    }
}
