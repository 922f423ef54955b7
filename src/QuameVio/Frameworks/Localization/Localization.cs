/*
 * Looks up display texts by key in a JSON table that is loaded from Resources on the first lookup
 * and kept in a static field. A null or empty key gives an empty string. A missing key, or a table
 * that could not be loaded, logs a message and returns the key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Frameworks.Localization
{
    /// <summary>
    /// English texts from Resources/Localization/en.json, a flat {"key": "text"} table loaded on
    /// first use. A missing key returns the key itself.
    /// </summary>
    public static class Localization
    {
        private const string TablePath = "Localization/en";

        private static Dictionary<string, string> texts;

        public static string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            // This local hides the field and is null when loading failed.
            Dictionary<string, string> texts = GetTexts();
            string text;
            if (texts != null && texts.TryGetValue(key, out text))
            {
                return text;
            }
            LogIt.Warn("Localization", "No text for key " + key);
            return key;
        }

        private static Dictionary<string, string> GetTexts()
        {
            if (texts == null)
            {
                TextAsset table = Resources.Load<TextAsset>(TablePath);
                // A failed load stores nothing, so each later lookup tries the load again and logs
                // the error again.
                if (table == null)
                {
                    LogIt.Error("Localization", "Unable to load " + TablePath + " from Resources.");
                    return null;
                }
                texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text);
            }
            return texts;
        }
    }
}
