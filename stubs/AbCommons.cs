// Stand-in for the maker's AbCommons library (no registry serves it): only the members the helpers call.
using System;
using System.IO;
using System.Text.Json;

namespace AbCommons.Models
{
    /// <summary>
    /// Describes the program; its name is the name of the program's folder in the local application data.
    /// </summary>
    public class AppInformation
    {
        public string AppName { get; set; } = string.Empty;
    }
}

namespace AbCommons.Helper
{
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// Returns the program's own folder under the local application data, created when missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(Models.AppInformation appInfo)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appInfo.AppName)).FullName;
        }
    }

    /// <summary>
    /// JSON files through System.Text.Json: a missing file throws FileNotFoundException, JSON of another shape JsonException.
    /// </summary>
    public static class SerializationHelper
    {
        public static void JsonSerializeToFile<T>(T value, string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(value));
        }

        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path))!;
        }
    }
}
