/*
 * Gathers locale and operating-system facts for the rest of the program: the language and region
 * codes of a CultureInfo, the 64-bit flag, the Windows major version from the registry, and the
 * nearest supported language tag for a culture. The region and registry lookups catch exceptions,
 * log them through LogHelper and return an empty string instead, so callers check for an empty
 * value and need no try block of their own. The supported-tag lookup walks the culture's parent
 * chain against a fixed tag list, so a regional culture falls back to its neutral or script
 * parent.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using RalmeDor.Models.Data;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// Windows情報ヘルパークラス。
    /// </summary>
    public static class WindowsInfoHelper
    {
        /// <summary> Windowsのバージョン情報のレジストリキー。</summary>
        private const string c_currentVersionKeyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary> Windowsのメジャーバージョンのレジストリ値の名前。</summary>
        private const string c_currentMajorVersionNumber = @"CurrentMajorVersionNumber";

        /// <summary> 対応言語タグのリスト。</summary>
        private static readonly string[] s_supportedLanguageTags =
        {
            AppInfo.SupportedLanguageTag.English,
            AppInfo.SupportedLanguageTag.German,
            AppInfo.SupportedLanguageTag.Spanish,
            AppInfo.SupportedLanguageTag.French,
            AppInfo.SupportedLanguageTag.Japanese,
            AppInfo.SupportedLanguageTag.TraditionalChinese,
            AppInfo.SupportedLanguageTag.SimplifiedChinese,
        };

        /// <summary>
        /// カルチャのISO 639-1の2文字の言語コードを取得する。
        /// </summary>
        /// <param name="culture">カルチャ。</param>
        /// <returns>2文字の言語コード。</returns>
        public static string GetISOLanguageTag(CultureInfo culture)
        {
            return culture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// カルチャのISO 3166の2文字の国・地域コードを取得する。
        /// </summary>
        /// <param name="culture">カルチャ。</param>
        /// <returns>2文字の国・地域コード。国・地域のないカルチャでは空文字列。</returns>
        public static string GetISOCountryName(CultureInfo culture)
        {
            try
            {
                // CreateSpecificCulture turns a neutral culture such as "fr" into a specific one,
                // so RegionInfo gets a name that carries a region. A culture without one, such as
                // the invariant culture, makes RegionInfo throw, and the catch returns the empty
                // string.
                return new RegionInfo(CultureInfo.CreateSpecificCulture(culture.Name).Name).TwoLetterISORegionName;
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// OSが64bitか判定する。
        /// </summary>
        /// <returns>64bitなら<c>true</c>。</returns>
        public static bool Is64BitOS()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Windows OS情報をレジストリから取得する。
        /// </summary>
        /// <returns>Windows OS情報。読めなかった場合のバージョンは空文字列。</returns>
        public static WindowsOsInfo GetWindowsOsInfo()
        {
            var windowsOsInfo = new WindowsOsInfo { Version = string.Empty };
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(c_currentVersionKeyPath))
                {
                    // A missing key or a missing value both end in the empty string through the
                    // null-conditional chain. The value is turned to text with ToString, whatever
                    // registry type it holds.
                    windowsOsInfo.Version = key?.GetValue(c_currentMajorVersionNumber)?.ToString() ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            return windowsOsInfo;
        }

        /// <summary>
        /// カルチャが属する対応言語タグを取得する（zh-TWはzh-Hant、fr-CAはfrなど）。
        /// </summary>
        /// <param name="culture">カルチャ。</param>
        /// <returns>対応言語タグ。対応していないカルチャでは空文字列。</returns>
        public static string GetLanguageTagFromSupportedLanguageTag(CultureInfo culture)
        {
            // The loop ends at the invariant culture, whose Name is empty. For example, zh-TW
            // fails, and its parent zh-Hant matches; fr-CA falls back to fr; ko-KR goes to ko and
            // then to the invariant culture, so the result is empty. An empty culture name skips
            // the loop entirely.
            for (CultureInfo current = culture; !string.IsNullOrEmpty(current.Name); current = current.Parent)
            {
                foreach (string languageTag in s_supportedLanguageTags)
                {
                    if (string.Equals(current.Name, languageTag, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returns the list's own spelling, not the culture's, because the
                        // comparison ignores case.
                        return languageTag;
                    }
                }
            }

            return string.Empty;
        }
    }
}
