// Stand-in for the Gamelogic Extensions library's GLPlayerPrefs: PlayerPrefs with a scope. Each
// value is stored through PlayerPrefs under "scope.key"; a bool as an int (1 or 0), a string array
// as its length under the key and its items under "scope.key[i]".
using UnityEngine;

namespace Gamelogic
{
    public static class GLPlayerPrefs
    {
        static string Key(string scope, string key)
        {
            return scope + "." + key;
        }

        public static bool HasKey(string scope, string key)
        {
            return PlayerPrefs.HasKey(Key(scope, key));
        }

        public static void Delete(string scope, string key)
        {
            PlayerPrefs.DeleteKey(Key(scope, key));
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static int GetInt(string scope, string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(Key(scope, key), defaultValue);
        }

        public static void SetInt(string scope, string key, int value)
        {
            PlayerPrefs.SetInt(Key(scope, key), value);
        }

        public static string GetString(string scope, string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(Key(scope, key), defaultValue);
        }

        public static void SetString(string scope, string key, string value)
        {
            PlayerPrefs.SetString(Key(scope, key), value);
        }

        public static bool GetBool(string scope, string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(Key(scope, key), defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string scope, string key, bool value)
        {
            PlayerPrefs.SetInt(Key(scope, key), value ? 1 : 0);
        }

        public static string[] GetStringArray(string scope, string key)
        {
            var values = new string[PlayerPrefs.GetInt(Key(scope, key))];
            for (int i = 0; i < values.Length; i++)
                values[i] = PlayerPrefs.GetString(Key(scope, key) + "[" + i + "]");
            return values;
        }

        public static void SetStringArray(string scope, string key, string[] values)
        {
            PlayerPrefs.SetInt(Key(scope, key), values.Length);
            for (int i = 0; i < values.Length; i++)
                PlayerPrefs.SetString(Key(scope, key) + "[" + i + "]", values[i]);
        }
    }
}
