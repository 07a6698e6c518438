// Engine stand-in: the device's player preferences, kept in a JSON file whose path is a setting
// (PLAYERPREFS_FILE, else PlayerPrefs.json in the working folder).
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
        static Dictionary<string, object> prefs;

        /// <summary>Setting it makes the next read load that file.</summary>
        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                prefs = null;
            }
        }

        static Dictionary<string, object> Prefs => prefs ??= !File.Exists(filePath) ? new Dictionary<string, object>()
            : JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath)).ToDictionary(
                p => p.Key, p => p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString());

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void Save() => File.WriteAllText(filePath, JsonSerializer.Serialize(Prefs));
    }
}
