using System;
using System.IO;
using Newtonsoft.Json;

namespace Infrastructure
{
    /// <summary>
    /// Keeps objects as JSON files, named by key, in the user's local application data folder.
    /// </summary>
    public static class LocalStorage
    {
        static string PathOf(string key)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), key);
        }

        /// <summary>
        /// Returns default (null) when nothing is stored under the key.
        /// </summary>
        public static T Load<T>(string key)
        {
            var path = PathOf(key);
            if (!File.Exists(path))
                return default(T);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        public static void Save<T>(string key, T value)
        {
            var path = PathOf(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
