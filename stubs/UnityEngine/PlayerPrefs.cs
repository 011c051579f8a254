// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file, and JsonUtility handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
            public Dictionary<string, int> ints = new Dictionary<string, int>();
        }

        static string filePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Store store;

        // The file's path is a setting; it is read at the first use after it is set.
        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                store = null;
            }
        }

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(filePath) ? JsonUtility.FromJson<Store>(File.ReadAllText(filePath)) : new Store();
                return store;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data.strings[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Data.strings.Remove(key);
            Data.ints.Remove(key);
        }

        public static void DeleteAll()
        {
            Data.strings.Clear();
            Data.ints.Clear();
        }

        public static void Save()
        {
            // Nothing reaches the file before Save; Unity also writes the preferences on its own
            // when the application quits.
            File.WriteAllText(filePath, JsonUtility.ToJson(Data));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // Public properties and dictionaries are written too, which Unity's JsonUtility skips;
            // Store depends on the dictionaries.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        // Bad JSON throws, as the scripts expect.
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
