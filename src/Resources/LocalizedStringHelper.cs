/*
 * Loads a per-language XAML string dictionary and looks up localized text by key. Each lookup
 * method takes its dictionary from a culture, from the UI culture or from the caller, indexes it
 * by the key's enum name, and turns line-feed markers into real newlines. Any exception is logged
 * as fatal and turns into an empty string. Each successful GetResourceDictionary call also stores
 * the new dictionary in MessageHelper.ResourceDictionary, so the two culture-based lookups replace
 * the dictionary that MessageHelper uses afterwards.
 */
using System;
using System.Threading;
using System.Windows;
using RalmeDor.Models.Commons;
using RalmeDor.ViewModels.Commons;

namespace RalmeDor.Resources
{
    public class LocalizedStringHelper
    {
        /// <summary>
        /// Verbatim string: these are the four characters backslash, r, backslash, n, not a real
        /// CR/LF, so resource text can carry the marker and get Environment.NewLine in its place.
        /// </summary>
        public const string LineFeedCode = @"\r\n";
        public static string GetLocalizedStringFromSystemLocale(LocalizedStringKey key)
        {
            string message;

            try
            {
                // Builds a fresh dictionary from the thread's formatting culture on every call,
                // which also replaces MessageHelper's shared dictionary.
                ResourceDictionary resourceDictionary =
                    GetResourceDictionary(WindowsInfoHelper.GetLanguageTagFromSupportedLanguageTag(Thread.CurrentThread.CurrentCulture));
                // If the value isn't a string, the cast throws; if it is null, Contains throws;
                // either way the catch below returns an empty string.
                message = (string)(resourceDictionary[key.ToString()]);

                if (message.Contains(LineFeedCode))
                {
                    message = message.Replace(LineFeedCode, Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                // A bad culture tag, a resource file that fails to load or a bad key all end here,
                // so callers get an empty string, never an exception or null.
                LogHelper.Fatal(e);
                message = string.Empty;
            }

            return message;
        }

        public static string GetLocalizedStringFromUI(LocalizedStringKey key)
        {
            string message;

            try
            {
                // Same as the method above, but uses the UI culture instead of the formatting
                // culture.
                ResourceDictionary resourceDictionary =
                    GetResourceDictionary(
                        WindowsInfoHelper.GetLanguageTagFromSupportedLanguageTag(Thread.CurrentThread.CurrentUICulture));
                message = (string)(resourceDictionary[key.ToString()]);

                if (message.Contains(LineFeedCode))
                {
                    message = message.Replace(LineFeedCode, Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
                message = string.Empty;
            }

            return message;
        }

        public static string GetLocalizedString(ResourceDictionary resourceDictionary, LocalizedStringKey key)
        {
            string message;

            try
            {
                // Uses the caller's dictionary as it is, so MessageHelper.ResourceDictionary is
                // left untouched.
                message = (string)resourceDictionary[key.ToString()];

                if (message.Contains(LineFeedCode))
                {
                    message = message.Replace(LineFeedCode, Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
                message = string.Empty;
            }

            return message;
        }

        /// <summary>
        /// Gets the string resource dictionary for the language tag.
        /// </summary>
        /// <param name="languageTag"></param>
        /// <returns></returns>
        public static ResourceDictionary GetResourceDictionary(string languageTag)
        {
            // A null or blank tag falls back to the English tag.
            if (string.IsNullOrWhiteSpace(languageTag))
            {
                languageTag = AppInfo.SupportedLanguageTag.English;
            }

            // Tag X resolves to the relative resource "Resources/Strings/StringResource.X.xaml".
            ResourceDictionary resourceDictionary = new ResourceDictionary()
            {
                Source = new Uri("Resources/Strings/StringResource." + languageTag + ".xaml", UriKind.Relative)
            };

            // Side effect: whichever call to this method ran last decides the dictionary that
            // MessageHelper.GetMessage reads.
            MessageHelper.ResourceDictionary = resourceDictionary;

            return resourceDictionary;
        }
    }
}
