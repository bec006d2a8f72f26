// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in prefs.json in the
// --data folder ({"ints":{...},"floats":{...},"strings":{...}}).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            /// <summary>
            /// A key is kept separately for each type, so one key set as an int and as a string
            /// holds both values here, while Unity keeps one value per key.
            /// </summary>
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();

        static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "prefs.json"); }
        }

        internal static void Load()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }

        public static bool HasKey(string key)
        {
            return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return store.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return store.floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return store.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Each Set and Delete call writes prefs.json at once, while Unity writes its
            // preferences on quit or on PlayerPrefs.Save, which this stub does not have.
            store.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            store.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            store.strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }
}
