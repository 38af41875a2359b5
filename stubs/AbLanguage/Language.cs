// Stand-in for the AbLanguage library: text lookup from a JSON translation file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using AbLanguage.Model;

namespace AbLanguage.Model
{
    public class LanguageMeta
    {
    }
}

namespace AbLanguage.Commons.Interfaces
{
    internal interface IPlaceholder
    {
    }
}

namespace AbLanguage
{
    public partial class Language
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// The file is one JSON object mapping keys to texts, e.g. {"RouterGuard.AppName": "RouterGuard"}.
        /// A missing file gives an empty table.
        /// </summary>
        public Language(string translationFilePath)
        {
            if (File.Exists(translationFilePath))
            {
                _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(translationFilePath)) ?? _texts;
            }
        }

        public bool IsGermanSelected => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de";

        public event Action<LanguageMeta> LanguageChanged;

        /// <summary>
        /// Returns the text for the key, or the key itself if the file has none.
        /// </summary>
        public string GetTranslation(string key)
        {
            return _texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
