/*
 * Pulls the first IPv4-looking address or MAC address out of free log text and returns the dash
 * placeholder when the text is blank or nothing matches. It also logs the JSON value found at a
 * path when reporting invalid data.
 */
using AbLog.Commons.Interfaces;
using System;
using System.Text.RegularExpressions;

namespace RouterGuard.Helper
{
    internal static class LogHelper
    {
        public static readonly string EmptyValue = "-";
        /// <summary>
        /// The IP pattern only checks for four dot-separated groups of one to three digits, so
        /// groups above 255 still match. The MAC pattern accepts colons and hyphens in any mix
        /// between its six hex pairs.
        /// </summary>
        private static readonly Regex _ipRegex = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");
        private static readonly Regex _macRegex = new Regex(@"\b([0-9A-Fa-f]{2}[:-]){5}[0-9A-Fa-f]{2}\b");

        internal static string GetIPAddress(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return EmptyValue;
            }

            var match = _ipRegex.Match(text);
            if (match.Success)
            {
                return match.Value;
            }

            return EmptyValue;
        }

        internal static string GetMacAddress(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return EmptyValue;
            }

            var match = _macRegex.Match(text);
            if (match.Success)
            {
                return match.Value;
            }

            return EmptyValue;
        }

        /// <summary>
        /// Every failure, including malformed JSON or a path that steps into a non-object, is
        /// logged by message only and never thrown.
        /// </summary>
        internal static void LogInvalidData(IAbLog log, string data, string path)
        {
            try
            {
                using var document = System.Text.Json.JsonDocument.Parse(data);
                var invalidElement = document.RootElement.SelectToken(path);
                if (invalidElement != null && invalidElement.Value.ValueKind != System.Text.Json.JsonValueKind.Undefined)
                {
                    log?.Error($"Found invalid data in path {path}: {invalidElement}");
                }
                else
                {
                    log?.Error($"Could not find invalid data.");
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Error while logging invalid data: " + ex.Message);
            }
        }
    }
}
