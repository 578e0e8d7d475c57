/*
 * Compares version strings and starts a downloaded installer, first unpacking a zip next to it
 * when an installer path inside the archive is given. Failures become result values instead of
 * exceptions: null for unreadable versions and false for a failed start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// インストール関連ヘルパークラス。
    /// </summary>
    public static class InstallHelper
    {
        /// <summary> zipファイルの拡張子。</summary>
        private const string c_zipExtension = @".zip";

        /// <summary>
        /// バージョンが基準バージョンより新しいか判定する。
        /// </summary>
        /// <param name="version">判定するバージョン。</param>
        /// <param name="baseVersion">基準バージョン。</param>
        /// <returns>新しければ<c>true</c>、新しくなければ<c>false</c>、どちらかがバージョンとして読めなければ<c>null</c>。</returns>
        public static bool? IsUpperVersion(string version, string baseVersion)
        {
            // Version.TryParse needs two to four numeric parts, so "7" gives null. Parts compare
            // numerically, so 1.10 is newer than 1.9, and 7.5.1 is newer than 7.5.
            if (!Version.TryParse(version, out Version targetVersion) || !Version.TryParse(baseVersion, out Version comparedVersion))
            {
                return null;
            }

            return targetVersion > comparedVersion;
        }

        /// <summary>
        /// ダウンロードしたファイルのインストーラーを起動する。
        /// </summary>
        /// <param name="filePath">ダウンロードしたファイルのパス。</param>
        /// <param name="installerPath">zipファイル内のインストーラーのパス。指定があればzipファイルをファイルの横に展開して起動する。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public static bool StartInstaller(string filePath, string installerPath)
        {
            try
            {
                string installerFilePath = filePath;
                // The zip branch needs both a non-empty installer path and a .zip extension in any
                // case; otherwise the downloaded file itself is started.
                if (!string.IsNullOrEmpty(installerPath) && string.Equals(Path.GetExtension(filePath), c_zipExtension, StringComparison.OrdinalIgnoreCase))
                {
                    // The folder is named after the zip without its extension, so
                    // C:\Downloads\Setup.zip unpacks into C:\Downloads\Setup.
                    string extractDirectoryPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
                    if (Directory.Exists(extractDirectoryPath))
                    {
                        // 前回展開したものは置き換える。
                        Directory.Delete(extractDirectoryPath, true);
                    }

                    // ExtractToDirectory fails if the files already exist, which is why the old
                    // folder is removed first.
                    ZipFile.ExtractToDirectory(filePath, extractDirectoryPath);
                    installerFilePath = Path.Combine(extractDirectoryPath, installerPath);
                }

                LogHelper.Info($"Start installer: {installerFilePath}");
                // True is returned once the process is started; the method does not wait for the
                // installer to finish.
                Process.Start(installerFilePath);
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return false;
            }

            return true;
        }
    }
}
