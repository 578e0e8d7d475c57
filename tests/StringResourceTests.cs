/*
 * Checks that each language's string resource XAML defines, with non-blank text, every
 * LocalizedStringKey name and every key that the view XAML files use through DynamicResource.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using RalmeDor.Resources;
using Xunit;

namespace RalmeDor.Tests
{
    public class StringResourceTests
    {
        [Fact]
        public void EveryLanguageDefinesEveryKeyTheCodeAndTheWindowsUse()
        {
            // Goes four levels up from the test output directory to reach src, so the check
            // depends on the build output layout.
            string sourceDirectoryPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src"));
            // Only the form {DynamicResource Key} with word characters is collected; other ways of
            // referring to a key are not.
            var windowKeys = Directory.GetFiles(Path.Combine(sourceDirectoryPath, "Views"), "*.xaml")
                .SelectMany(x => Regex.Matches(File.ReadAllText(x), @"\{DynamicResource (\w+)\}").Cast<Match>())
                .Select(x => x.Groups[1].Value);
            var expectedKeys = Enum.GetNames(typeof(LocalizedStringKey)).Concat(windowKeys).Distinct().ToList();
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

            foreach (string languageTag in new[] { "en", "de", "es", "fr", "ja", "zh-Hant", "zh-Hans" })
            {
                XDocument strings = XDocument.Load(Path.Combine(sourceDirectoryPath, "Resources", "Strings", $"StringResource.{languageTag}.xaml"));
                // An entry with blank text counts as missing.
                var keys = strings.Root.Elements().Where(x => !string.IsNullOrWhiteSpace(x.Value)).Select(x => (string)x.Attribute(xaml + "Key"));

                Assert.Empty(expectedKeys.Except(keys));
                // DownloadItems must keep its {0} placeholder for the count. Single throws if the
                // key is missing or appears twice.
                Assert.Contains("{0}", strings.Root.Elements().Single(x => (string)x.Attribute(xaml + "Key") == nameof(LocalizedStringKey.DownloadItems)).Value);
            }
        }
    }
}
