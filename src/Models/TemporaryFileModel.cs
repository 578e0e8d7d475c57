/*
 * Prunes the temp download directory. RemoveOldTemporaryFiles keeps only saved records whose
 * SaveDate is not in the future and is at most MinutesKeepDownloadFile minutes old, and whose
 * files still exist. DeleteWithoutKeepingFiles then deletes every other top-level file and every
 * subdirectory. The DownloadInfoXML record is rewritten with the kept entries, and DownloadModel
 * reads those entries to reuse parts.
 */
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RalmeDor.Models
{
    public class TemporaryFileModel
    {
        #region public

        public bool RemoveOldTemporaryFiles()
        {
            // A single timestamp is taken so every record is compared against the same moment.
            var utcNow = DateTime.UtcNow;
            var xmlDocumentModel = new XmlDocumentModel();
            List<TemporaryFileInfo> temporaryFileInfoList = xmlDocumentModel.GetTemporaryFileInfoList();
            List<TemporaryFileInfo> keepingTemporaryFileInfoList = new List<TemporaryFileInfo>();
            if (temporaryFileInfoList != null)
            {
                foreach (var temporaryFileInfo in temporaryFileInfoList)
                {
                    // SaveDate must have a value, because a missing date throws out of this
                    // method.
                    TimeSpan timeSpanDifference = utcNow - temporaryFileInfo.SaveDate.Value;
                    // A record dated in the future gives a negative difference and is dropped.
                    if (TimeSpan.Zero <= timeSpanDifference)
                    {
                        // For example, with a limit of 60 minutes, a record saved 45 minutes ago
                        // gives 45 - 60 = -15 and is kept. One saved 61 minutes ago gives +1 and
                        // is dropped.
                        if (timeSpanDifference - TimeSpan.FromMinutes(AppConstants.MinutesKeepDownloadFile) <= TimeSpan.Zero)
                        {
                            //Remove no existed files.
                            for (var i = temporaryFileInfo.DownloadedContentList.Count - 1; 0 <= i; i--)
                            {
                                // The loop runs backwards so RemoveAt does not shift entries that
                                // are still to be checked.
                                if (!File.Exists(Path.Combine(FileHelper.GetTempDirectoryPath(), temporaryFileInfo.DownloadedContentList[i].FileName)))
                                {
                                    temporaryFileInfo.DownloadedContentList.RemoveAt(i);
                                }
                            }

                            // A record with no remaining files is dropped entirely.
                            if (temporaryFileInfo.DownloadedContentList.Count > 0)
                            {
                                keepingTemporaryFileInfoList.Add(temporaryFileInfo);
                            }
                        }
                    }
                }
            }

            var downloadInfoXMLFilePath = Path.Combine(FileHelper.GetTempDirectoryPath(), AppConstants.DownloadInfoXML);

            // The && short-circuits, so the record is not rewritten if deletion fails. True is
            // returned only when both steps succeed.
            return (DeleteWithoutKeepingFiles(keepingTemporaryFileInfoList) && xmlDocumentModel.SaveDownloadInfo(keepingTemporaryFileInfoList, downloadInfoXMLFilePath));
        }

        /// <summary>
        /// Deletes every top-level temp file whose name appears in no kept record. The old
        /// DownloadInfoXML file is therefore deleted as well, unless a record names it, and the
        /// caller then writes it again.
        /// </summary>
        private bool DeleteWithoutKeepingFiles(List<TemporaryFileInfo> keepingTemporaryFileInfoList)
        {

            if (keepingTemporaryFileInfoList == null)
            {
                return false;
            }

            var success = false;
            try
            {
                var dirInfo = new DirectoryInfo(FileHelper.GetTempDirectoryPath());
                var fileItemList = dirInfo.GetFiles("*", SearchOption.TopDirectoryOnly);
                foreach (var fileInfo in fileItemList)
                {
                    var keeping = false;
                    foreach (var temporaryFileInfo in keepingTemporaryFileInfoList)
                    {
                        if (temporaryFileInfo.DownloadedContentList != null)
                        {
                            foreach (var downloadedInfo in temporaryFileInfo.DownloadedContentList)
                            {
                                if (fileInfo.Name == downloadedInfo.FileName)
                                {
                                    keeping = true;
                                    break;
                                }
                            }
                            if (keeping)
                            {
                                break;
                            }
                        }
                    }
                    if (!keeping)
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }

                // Subdirectories are removed recursively, whatever the records say.
                var dirItemList = dirInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
                foreach (var di in dirItemList)
                {
                    Directory.Delete(di.FullName, true);
                }

                success = true;
            }
            catch (Exception e)
            {
                // The first I/O error stops the pass, leaving the remaining files, and false is
                // returned.
                LogHelper.Error(e);
            }
            return success;
        }
        #endregion public
    }
}
