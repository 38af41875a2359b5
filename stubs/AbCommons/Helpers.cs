// Stand-in for the AbCommons library: program paths, XML/JSON serialisation and opening web links.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Xml;
using System.Xml.Serialization;
using AbCommons.Models;

namespace AbCommons.Helper
{
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// The per-user data folder of the program; created if missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appInformation.AppName);
            Directory.CreateDirectory(path);

            return path;
        }

        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(appInformation), "settings.json");
        }

        /// <summary>
        /// The program is started directly, so this is the path of the running executable.
        /// </summary>
        public static string GetAbLauncherPath(AppInformation appInformation, bool fullPath, object options)
        {
            return Environment.ProcessPath;
        }
    }

    public static class SerializationHelper
    {
        /// <summary>
        /// Throws InvalidOperationException if the text is not valid XML for T.
        /// </summary>
        public static T XmlDeserializeFromString<T>(string xml)
        {
            using var reader = new StringReader(xml);

            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>
        /// Writes the element alone, without XML declaration and namespace declarations.
        /// </summary>
        public static string XmlSerializeToString<T>(T obj)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using var stringWriter = new StringWriter();
            using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(typeof(T)).Serialize(xmlWriter, obj, namespaces);
            }

            return stringWriter.ToString();
        }

        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path));
        }

        public static void JsonSerializeToFile<T>(T data, string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(data));
        }
    }

    public static class InternetHelper
    {
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
    }
}
