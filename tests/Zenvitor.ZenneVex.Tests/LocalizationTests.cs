/*
 * Tests the shared localization state: Initialize reads AppSettings.Language, ChangeLanguage swaps
 * the texts LangEx.Get returns and raises LanguageChanged, and every language XML under the source
 * tree holds every key the code looks up. AppSettings and Localization.Instance are static and
 * shared between tests, so each test sets the language and calls Initialize before it reads any
 * text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;
using Zenvitor.ZenneVex.Apis;

namespace Zenvitor.ZenneVex.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void InitializeLoadsTheSavedLanguageOrFallsBackToTheDefault()
        {
            AppSettings.Language = "zh-CN";
            Localization.Instance.Initialize();
            Assert.Equal("关于", LangEx.Get("About"));

            // An unknown culture name makes Initialize write the default language back into
            // AppSettings.Language and load that language's texts.
            AppSettings.Language = "xx-XX";
            Localization.Instance.Initialize();
            Assert.Equal(Localization.DefaultLanguage, AppSettings.Language);
            Assert.Equal("About", LangEx.Get("About"));
            // The assertion fixes both the language names and their order.
            Assert.Equal(new[] { "en-US", "zh-CN" }, Localization.Instance.LangInfos.Select(lang => lang.LanguageName));
        }

        [Fact]
        public void ChangeLanguageSwitchesTheTextsAndTellsTheSubscribers()
        {
            AppSettings.Language = "en-US";
            Localization.Instance.Initialize();
            int raised = 0;
            Action onChanged = () => raised++;
            Localization.LanguageChanged += onChanged;
            try
            {
                Localization.Instance.ChangeLanguage("zh-CN");
            }
            finally
            {
                // Removing the handler in finally keeps the static event from holding this counter
                // for later tests, even if ChangeLanguage throws.
                Localization.LanguageChanged -= onChanged;
            }

            Assert.Equal(1, raised);
            Assert.Equal("设置", LangEx.Get("Setting"));
            // A key with no text comes back as the key itself.
            Assert.Equal("NoSuchKey", LangEx.Get("NoSuchKey"));
        }

        /// <summary>
        /// The keys are the literals the code hands to LangEx.Get and NavigationItem, and the
        /// effect names that the beauty lists show.
        /// </summary>
        [Fact]
        public void EveryShippedLanguageHoldsEveryKeyTheCodeAsksFor()
        {
            // The source folder comes from an AssemblyMetadata entry keyed SrcDir; Single throws
            // if there is none or more than one.
            string srcDir = typeof(LocalizationTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "SrcDir").Value;
            // Captures the first string literal argument when it is all word characters, e.g.
            // LangEx.Get("About") gives About; a key built at run time is not found.
            Regex keyPattern = new Regex(@"(?:LangEx\.Get|new NavigationItem)\(""(\w+)""");
            // SkipLast(1) leaves out the last name of each effect enum, so that member needs no
            // text.
            var keys = Directory.GetFiles(srcDir, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => keyPattern.Matches(File.ReadAllText(file)).Select(match => match.Groups[1].Value))
                .Concat(Enum.GetNames(typeof(FUBeautyType)).SkipLast(1))
                .Concat(Enum.GetNames(typeof(FUFilterType)).SkipLast(1))
                .Distinct().ToList();
            // These guard the scan itself: if the pattern or SrcDir stopped matching, the key list
            // would be empty and the per-file checks would pass with nothing checked.
            Assert.Contains("CatchWinLable", keys);
            Assert.Contains("Helper", keys);

            foreach (string file in Directory.GetFiles(Path.Combine(srcDir, "Languages"), "*.xml"))
            {
                // ToDictionary throws on a repeated or missing Key attribute, so each file must
                // name each key exactly once.
                var texts = XElement.Load(file).Elements("Text").ToDictionary(text => (string)text.Attribute("Key"), text => text.Value);
                // Except yields the keys this file lacks, so a failure lists what to add.
                Assert.Empty(keys.Except(texts.Keys));
                // LivePanelCtrl shows the quoted part of this hint apart from the rest.
                Assert.Matches("^[^\"]*\"[^\"]+\"[^\"]*$", texts["CatchWinLable"]);
            }
        }
    }
}
