// Stand-in for the AbCommons library: settings objects persisted as JSON files.
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace AbCommons.Interfaces
{
    public interface ISettings
    {
        void Save();
    }
}

namespace AbCommons.Models
{
    using AbCommons.Interfaces;

    public class BaseSettings : ISettings
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseNonPublicSetters } }
        };

        private readonly object _saveLock = new object();
        private string _filePath;

        public BaseSettings()
        {
        }

        public BaseSettings(string path)
        {
            _filePath = path;
        }

        /// <summary>
        /// Returns null if the file does not exist; a file that is not valid JSON throws.
        /// </summary>
        public static T Load<T>(string path) where T : BaseSettings, new()
        {
            if (!File.Exists(path))
            {
                return null;
            }

            var settings = JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options);
            if (settings != null)
            {
                settings._filePath = path;
            }

            return settings;
        }

        public void Save()
        {
            lock (_saveLock)
            {
                File.WriteAllText(_filePath, JsonSerializer.Serialize(this, GetType(), Options));
            }
        }

        // Public properties with an internal or private setter are written, so they are read back too.
        private static void UseNonPublicSetters(JsonTypeInfo typeInfo)
        {
            foreach (var property in typeInfo.Properties)
            {
                if (property.Set == null && property.AttributeProvider is PropertyInfo info && info.GetSetMethod(true) is MethodInfo setter)
                {
                    property.Set = (target, value) => setter.Invoke(target, new[] { value });
                }
            }
        }
    }
}
