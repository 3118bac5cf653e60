using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// The texts of the user interface. Each language is one XML file in the Languages folder
    /// beside the program: a Language root with Name and DisplayName, and one Text element per key.
    /// </summary>
    public class Localization
    {
        public const string DefaultLanguage = "en-US";

        public static Localization Instance { get; } = new Localization();

        /// <summary>
        /// Raised after ChangeLanguage has loaded a language.
        /// </summary>
        public static event Action LanguageChanged;

        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public LangInfoEx[] LangInfos { get; private set; } = new LangInfoEx[0];

        public static string LanguagePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"); }
        }

        /// <summary>
        /// Lists the shipped languages and loads AppSettings.Language, or the default language when
        /// that one has no file.
        /// </summary>
        public void Initialize()
        {
            LangInfos = Directory.GetFiles(LanguagePath, "*.xml").OrderBy(file => file)
                .Select(file => XElement.Load(file))
                .Select(root => new LangInfoEx((string)root.Attribute("Name"), (string)root.Attribute("DisplayName")))
                .ToArray();
            if (!LangInfos.Any(lang => lang.LanguageName == AppSettings.Language))
            {
                AppSettings.Language = DefaultLanguage;
            }
            ChangeLanguage(AppSettings.Language);
        }

        public void ChangeLanguage(string languageName)
        {
            XElement root = XElement.Load(Path.Combine(LanguagePath, languageName + ".xml"));
            texts = root.Elements("Text").ToDictionary(text => (string)text.Attribute("Key"), text => text.Value);
            LanguageChanged?.Invoke();
        }

        public string GetText(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }

    public class LangInfoEx
    {
        public LangInfoEx(string languageName, string displayName)
        {
            LanguageName = languageName;
            DisplayName = displayName;
        }

        public string LanguageName { get; }

        public string DisplayName { get; }
    }

    public static class LangEx
    {
        /// <summary>
        /// The current language's text for the key, or the key itself when the language has none.
        /// </summary>
        public static string Get(string key)
        {
            return Localization.Instance.GetText(key);
        }
    }
}
