// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static JObject Load() => File.Exists(FilePath) ? (JObject)JsonUtility.Parse(File.ReadAllText(FilePath)) : new JObject();

        static JToken Get(string key, JTokenType type) => Load()[key] is JToken v && v.Type == type ? v : null;

        static void Set(string key, JToken value)
        {
            var prefs = Load();
            prefs[key] = value;
            // Writes the whole file on every Set, unlike Unity, which keeps changes in memory
            // until Save is called or the application quits.
            File.WriteAllText(FilePath, prefs.ToString());
        }

        public static string GetString(string key, string defaultValue) => (string)Get(key, JTokenType.String) ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue) => (int?)Get(key, JTokenType.Integer) ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void DeleteAll() => File.Delete(FilePath);
    }
}
