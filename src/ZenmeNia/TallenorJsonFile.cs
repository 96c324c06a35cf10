using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A saved model kept as a JSON file under the persistent data path; a missing file gives a new one.
    /// </summary>
    public static class TallenorJsonFile
    {
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        private static string PathOf(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        public static T Load<T>(string fileName) where T : new()
        {
            var path = PathOf(fileName);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), s_Options) : new T();
        }

        public static void Save<T>(string fileName, T value)
        {
            File.WriteAllText(PathOf(fileName), JsonSerializer.Serialize(value, s_Options));
        }
    }
}
