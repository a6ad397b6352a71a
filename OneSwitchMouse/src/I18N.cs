/*
 * Translations of the UI strings, read from I18N.<language>.txt beside the program, where <language>
 * is the two-letter name of the current UI language. Each line is key=translation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace I18NTesting
{
    public class I18N
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public I18N()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "I18N." + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".txt");
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        /// <summary>The translation of key, or "" when there is none.</summary>
        public string GetText(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : "";
        }
    }
}
