/*
 * Builds the application's temporary and download folder paths, and moves files with overwrite,
 * logging a failed move and returning false instead of throwing.
 */
using System;
using System.IO;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// ファイル関連ヘルパークラス。
    /// </summary>
    public static class FileHelper
    {
        /// <summary> ダウンロードフォルダの名前。</summary>
        private const string c_downloadsDirectoryName = @"Downloads";

        /// <summary>
        /// 一時フォルダのパスを取得する。ユーザーの一時フォルダ下のアプリケーションのフォルダ。
        /// </summary>
        /// <returns>一時フォルダのパス。</returns>
        public static string GetTempDirectoryPath()
        {
            // The temporary folder path is only combined here and is not created, unlike the
            // download folder.
            return Path.Combine(Path.GetTempPath(), AppInfo.DirectoryName);
        }

        /// <summary>
        /// ダウンロードしたファイルの保存先フォルダのパスを取得する。なければ作成する。
        /// </summary>
        /// <returns>ユーザーのダウンロードフォルダ下のアプリケーションのフォルダのパス。</returns>
        public static string GetDownloadDirectoryPath()
        {
            string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), c_downloadsDirectoryName, AppInfo.DirectoryName);
            // CreateDirectory does nothing when the folder already exists, so repeated calls
            // return the same path without error.
            Directory.CreateDirectory(directoryPath);
            return directoryPath;
        }

        /// <summary>
        /// ファイルを移動する。移動先にファイルがあれば置き換える。
        /// </summary>
        /// <param name="sourceFilePath">移動元ファイルパス。</param>
        /// <param name="destinationFilePath">移動先ファイルパス。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public static bool MoveFile(string sourceFilePath, string destinationFilePath)
        {
            try
            {
                // File.Move throws when the destination exists, so the old file is deleted first;
                // if the move then fails, false is returned and the deleted file is not restored.
                if (File.Exists(destinationFilePath))
                {
                    File.Delete(destinationFilePath);
                }

                File.Move(sourceFilePath, destinationFilePath);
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
