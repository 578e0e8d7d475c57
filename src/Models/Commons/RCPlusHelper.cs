/*
 * Finds installed RC+ versions by scanning the machine-wide uninstall entries in the registry and
 * picks the newest one. The list is rebuilt from the registry on every read of the property, and
 * the newest-version search compares entries through InstallHelper.IsUpperVersion.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// インストール済みRC+の情報ヘルパークラス。
    /// </summary>
    public static class RCPlusHelper
    {
        /// <summary> アンインストール情報のレジストリキー。</summary>
        private const string c_uninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary> RC+の表示名。</summary>
        private const string c_rcPlusDisplayName = @"RC+";

        /// <summary>
        /// インストール済みRC+のバージョンのリスト。レジストリのアンインストール情報から読む。
        /// </summary>
        public static List<string> InstalledRCPlusVersions
        {
            get
            {
                var versionList = new List<string>();
                try
                {
                    // Both registry views are read because 32-bit and 64-bit programs keep
                    // separate uninstall entries; on a 32-bit system both views return the same
                    // entries, which the duplicate check drops.
                    foreach (RegistryView registryView in new[] { RegistryView.Registry64, RegistryView.Registry32 })
                    {
                        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                        using (RegistryKey uninstallKey = baseKey.OpenSubKey(c_uninstallKeyPath))
                        {
                            if (uninstallKey == null)
                            {
                                continue;
                            }

                            foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                            {
                                using (RegistryKey subKey = uninstallKey.OpenSubKey(subKeyName))
                                {
                                    string displayName = subKey?.GetValue(@"DisplayName") as string;
                                    string displayVersion = subKey?.GetValue(@"DisplayVersion") as string;
                                    // The name check is a case-sensitive substring match, so any
                                    // display name containing RC+ counts; entries without a
                                    // version, or with a version already listed, are skipped.
                                    if (displayName != null && displayName.Contains(c_rcPlusDisplayName)
                                        && !string.IsNullOrEmpty(displayVersion) && !versionList.Contains(displayVersion))
                                    {
                                        versionList.Add(displayVersion);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any error stops the scan, and the versions gathered so far are still
                    // returned.
                    LogHelper.Error(e);
                }

                return versionList;
            }
        }

        /// <summary>
        /// インストール済みRC+の最も新しいバージョンを取得する。
        /// </summary>
        /// <returns>バージョン。インストールされていなければ空文字列。</returns>
        public static string GetInstalledRCPlusVersion()
        {
            string installedVersion = string.Empty;
            foreach (string version in InstalledRCPlusVersions)
            {
                // The first version is taken as is and is replaced only by a strictly newer one; a
                // null comparison from an unreadable version never replaces it. For 7.4.8, 8.0.0,
                // 7.5 the result is 8.0.0.
                if (string.IsNullOrEmpty(installedVersion) || InstallHelper.IsUpperVersion(version, installedVersion) == true)
                {
                    installedVersion = version;
                }
            }

            return installedVersion;
        }
    }
}
