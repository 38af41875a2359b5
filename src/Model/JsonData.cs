/*
 * Holds a raw JSON payload and reads typed settings from it by path through JsonHelper. Every read
 * goes through ReadSetting, which returns the caller's fallback when the content is blank or when
 * the lookup throws, logging the error instead of propagating it. ReloadContent swaps in new
 * content but keeps the old payload when the new one is blank.
 */
using System;
using AbLog.Commons.Interfaces;
using RouterGuard.Helper;

namespace RouterGuard.Model
{
    public class JsonData
    {
        private readonly IAbLog _log;
        public string Content { get; private set; }

        public JsonData(IAbLog log, string content)
        {
            _log = log;
            Content = content;
        }

        public void ReloadContent(string content)
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                Content = content;
            }
        }

        public bool SettingExists(string settingName, bool fallbackValue)
        {
            // True when the path yields a non-blank string. Unlike the Read methods, a null lookup
            // result gives false here rather than the fallback.
            return ReadSetting(settingName, fallbackValue, _log, "bool", content => !string.IsNullOrWhiteSpace(JsonHelper.GetStringValueFromJson(content, settingName)));
        }

        public bool ReadBoolSetting(string settingName, bool fallbackValue)
        {
            // A null lookup result also maps to the fallback, so a null result with fallbackValue
            // true yields true.
            return ReadSetting(settingName, fallbackValue, _log, "bool", content => JsonHelper.GetValueFromJson<bool>(content, settingName) ?? fallbackValue);
        }

        public int ReadIntSetting(string settingName, int fallbackValue)
        {
            return ReadSetting(settingName, fallbackValue, _log, "int", content => JsonHelper.GetValueFromJson<int>(content, settingName) ?? fallbackValue);
        }

        public string ReadStringSetting(string settingName, string fallbackValue)
        {
            return ReadSetting(settingName, fallbackValue, _log, "string", content => JsonHelper.GetStringValueFromJson(content, settingName) ?? fallbackValue);
        }

        private T ReadSetting<T>(string settingName, T fallbackValue, IAbLog log, string valueKind, Func<string, T> reader)
        {
            if (string.IsNullOrWhiteSpace(Content))
            {
                return fallbackValue;
            }

            try
            {
                return reader(Content);
            }
            catch (Exception e)
            {
                // The null-conditional call skips logging when no logger was supplied to the
                // constructor.
                log?.Error("Error while reading " + valueKind + " setting value " + settingName, e);
                return fallbackValue;
            }
        }
    }
}
