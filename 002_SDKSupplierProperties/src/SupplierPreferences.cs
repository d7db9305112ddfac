using System;
using System.IO;
using System.Text.RegularExpressions;
using DXP;

namespace SupplierPreferences
{
    /// <summary>
    /// Base of a supplier's preferences: the folder they are kept in and how their INI text is read
    /// and written.
    /// </summary>
    public abstract class SupplierPreferences
    {
        /// <param name="preferencesFolder">null for the user's integrated library preferences</param>
        protected SupplierPreferences(IClient client, string preferencesFolder, string subFolder)
        {
            PreferencesFolder = Path.Combine(preferencesFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                                                "Melnotro", "AppDXP", "Preferences", "IntegratedLibrary"), subFolder ?? string.Empty);
        }

        public string PreferencesFolder { get; private set; }

        public abstract string GetSupplierName();
        public abstract void Load(string path = null);
        public abstract void LoadFromString(string data);
        public abstract void Save();

        /// <summary>
        /// The value of the key in the section of the INI text, else the default.
        /// </summary>
        protected static string GetPropertyFromIni(string data, string section, string key, string defaultValue)
        {
            string currentSection = null;
            foreach (string line in (data ?? string.Empty).Split('\n'))
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    currentSection = text.Substring(1, text.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase)
                         && string.Equals(text.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return text.Substring(equals + 1).Trim();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes the section's lines into the INI file in place of the ones it had, keeping the
        /// other sections.
        /// </summary>
        protected static void WriteIniSection(string file, string section, string lines)
        {
            string data = File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            data = Regex.Replace(data, @"(?m)^\[" + Regex.Escape(section) + @"\][^\[]*", string.Empty);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, data + "[" + section + "]\r\n" + lines);
        }
    }
}
