/*
 * Reads values out of JSON text through a small dotted path language. SelectToken walks a parsed
 * JsonElement one path segment at a time. The two GetValue methods parse the text, resolve the
 * path and deserialize the found element while the document is still open, since an element is
 * only usable until its JsonDocument is disposed. IsValidJson only tests whether the text parses.
 */
using AbLog.Commons.Interfaces;
using System;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RouterGuard.Helper
{
    public static class JsonHelper
    {
        /// <summary>
        /// Returns null for blank input or a path that does not resolve. Malformed JSON still
        /// throws from Parse, and a found value that does not fit T throws from Deserialize.
        /// </summary>
        public static T? GetValueFromJson<T>(string json, string settingPath) where T : struct
        {
            if (string.IsNullOrWhiteSpace(json) || string.IsNullOrWhiteSpace(settingPath))
            {
                return null;
            }

            using (var document = JsonDocument.Parse(json))
            {
                var value = document.RootElement.SelectToken(settingPath);
                if (value != null)
                {
                    return JsonSerializer.Deserialize<T>(value.Value);
                }

                return null;
            }
        }

        public static string GetStringValueFromJson(string json, string settingPath)
        {
            if (string.IsNullOrWhiteSpace(json) || string.IsNullOrWhiteSpace(settingPath))
            {
                return null;
            }

            using (var document = JsonDocument.Parse(json))
            {
                var value = document.RootElement.SelectToken(settingPath);
                if (value != null)
                {
                    // A JSON null at the path deserializes to null, the same as a missing path.
                    return JsonSerializer.Deserialize<string>(value.Value);
                }

                return null;
            }
        }

        /// <summary>
        /// Ordinary parse errors return false quietly; any other exception, such as a null input,
        /// is logged at debug level together with the input before returning false.
        /// </summary>
        public static bool IsValidJson(IAbLog log, string input)
        {
            try
            {
                using (var document = JsonDocument.Parse(input))
                {
                    return true;
                }
            }
            catch (JsonException)
            {
                return false;
            }
            catch (Exception ex)
            {
                log?.Debug("Error while checking for valid JSON", ex);
                log?.Debug(input);
                return false;
            }
        }

        /// <summary>
        /// Splits the path on '.' and on the character with code 1. Each segment is tried as
        /// name[index], then name[property=value], then name[=value], and is otherwise used as a
        /// plain property name; the first form that matches wins. For example, "hosts[1].name"
        /// takes the second element of hosts and then its name property. A missing property, a
        /// non-array, an out-of-range index or an unmatched value returns null, but looking up a
        /// property on a value that is not an object makes TryGetProperty throw.
        /// </summary>
        public static JsonElement? SelectToken(this JsonElement element, string path)
        {
            var parts = path.Split(
                new char[] { '.', Convert.ToChar(1) });
            var token = element;

            foreach (var part in parts)
            {
                var matchInt = Regex.Match(part, @"([a-zA-Z0-9_]+)\[([0-9]+)\]");
                var matchNameProperty = Regex.Match(part, @"([a-zA-Z0-9_]+)\[([a-zA-Z0-9_]+)=([^\]]+)\]");
                var matchValue = Regex.Match(part, @"([a-zA-Z0-9_]+)\[=([^\]]+)\]");

                if (matchInt.Success)
                {
                    var arrayPropertyName = matchInt.Groups[1].Value;
                    var arrayIndex = int.Parse(matchInt.Groups[2].Value);

                    if (token.TryGetProperty(arrayPropertyName, out var arrayProperty) &&
                        arrayProperty.ValueKind == JsonValueKind.Array)
                    {
                        // An index equal to the length is already out of range, so [3] on a
                        // three-element array returns null.
                        if (arrayProperty.GetArrayLength() > arrayIndex)
                        {
                            token = arrayProperty[arrayIndex];
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (matchNameProperty.Success)
                {
                    var arrayPropertyName = matchNameProperty.Groups[1].Value;
                    var propertyName = matchNameProperty.Groups[2].Value;
                    var propertyValue = matchNameProperty.Groups[3].Value;

                    if (token.TryGetProperty(arrayPropertyName, out var arrayProperty) &&
                        arrayProperty.ValueKind == JsonValueKind.Array)
                    {
                        bool found = false;
                        foreach (var element2 in arrayProperty.EnumerateArray())
                        {
                            // Takes the first object in the array whose named property equals the
                            // value as text; GetString throws if that property exists but is
                            // neither a string nor null.
                            if (element2.ValueKind == JsonValueKind.Object &&
                                element2.TryGetProperty(propertyName, out var nameProperty) &&
                                nameProperty.GetString() == propertyValue)
                            {
                                token = element2;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (matchValue.Success)
                {
                    var arrayPropertyName = matchValue.Groups[1].Value;
                    var propertyValue = matchValue.Groups[2].Value;

                    if (token.TryGetProperty(arrayPropertyName, out var arrayProperty) &&
                        arrayProperty.ValueKind == JsonValueKind.Array)
                    {
                        bool found = false;
                        foreach (var element2 in arrayProperty.EnumerateArray())
                        {
                            // Only string array elements are compared, so name[=5] does not match
                            // the number 5.
                            if (element2.ValueKind == JsonValueKind.String &&
                                element2.GetString() == propertyValue)
                            {
                                token = element2;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (!token.TryGetProperty(part, out var value))
                {
                    return null;
                }
                else
                {
                    token = value;
                }
            }

            return token;
        }
    }
}
