using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;

namespace Common.Core
{
    /// <summary>
    /// Loads the app's language dictionary (Languages/{culture}.xaml) and reads its strings.
    /// </summary>
    public static class LanguageHelper
    {
        private static ResourceDictionary dictionary;

        /// <summary>
        /// Name of the loaded culture, e.g. "zh-CN".
        /// </summary>
        public static string Getlanguage { get; private set; }

        /// <summary>
        /// Adds the dictionary of the current UI culture, or en-US when the app has none for it.
        /// </summary>
        public static void LoadLanguage(Collection<ResourceDictionary> dictionaries)
        {
            string culture = CultureInfo.CurrentUICulture.Name;
            try
            {
                dictionary = Load(culture);
            }
            catch (IOException)
            {
                culture = "en-US";
                dictionary = Load(culture);
            }
            Getlanguage = culture;
            dictionaries.Add(dictionary);
        }

        /// <summary>
        /// The loaded dictionary's string for a key.
        /// </summary>
        public static string GetValue(string key)
        {
            return dictionary[key] as string;
        }

        /// <summary>
        /// The language part of a culture name, e.g. "zh" for "zh-CN".
        /// </summary>
        public static string GetLanguage(string cultureName)
        {
            return cultureName.Split('-')[0];
        }

        private static ResourceDictionary Load(string culture)
        {
            return new ResourceDictionary { Source = new Uri($"pack://application:,,,/Languages/{culture}.xaml") };
        }
    }
}
