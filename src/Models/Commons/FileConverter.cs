/*
 * Joins numbered part files such as name.001 and name.002 into one file in a destination folder,
 * copying each part in numeric order into a single output stream. Any failure is logged and
 * returned as null instead of an exception.
 */
using System;
using System.IO;
using System.Linq;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// ファイル変換クラス。
    /// </summary>
    public static class FileConverter
    {
        /// <summary>
        /// 分割配信されたファイル（fileName.001、fileName.002…）を番号順に結合する。
        /// </summary>
        /// <param name="fileName">結合後のファイル名。</param>
        /// <param name="sourceDirectoryPath">分割ファイルのあるフォルダのパス。</param>
        /// <param name="destinationDirectoryPath">結合後のファイルを置くフォルダのパス。</param>
        /// <returns>結合後のファイルのパス。失敗した場合は<c>null</c>。</returns>
        public static string Merge(string fileName, string sourceDirectoryPath, string destinationDirectoryPath)
        {
            string mergedFilePath = Path.Combine(destinationDirectoryPath, fileName);
            try
            {
                // Only files whose extension parses as an integer are kept, and they are sorted by
                // that number rather than by text, so name.9 comes before name.10, and a file such
                // as name.bak is skipped.
                var partFilePathList = Directory.GetFiles(sourceDirectoryPath, fileName + ".*")
                    .Where(x => int.TryParse(Path.GetExtension(x).TrimStart('.'), out _))
                    .OrderBy(x => int.Parse(Path.GetExtension(x).TrimStart('.')))
                    .ToList();
                if (partFilePathList.Count == 0)
                {
                    LogHelper.Error($"No split file: {fileName}");
                    return null;
                }

                // FileMode.Create truncates any existing file of that name, so an earlier merge
                // result is overwritten rather than appended to.
                using (var destination = new FileStream(mergedFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    foreach (var partFilePath in partFilePathList)
                    {
                        using (var source = new FileStream(partFilePath, FileMode.Open, FileAccess.Read))
                        {
                            source.CopyTo(destination);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return null;
            }

            return mergedFilePath;
        }
    }
}
