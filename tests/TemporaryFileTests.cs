/*
 * Tests the download record used for resuming, and the cleanup of the application's temporary
 * folder. xUnit makes a new instance for each test, so the constructor deletes and recreates the
 * folder before every test. XmlDocumentModel writes and reads the record, and TemporaryFileModel
 * does the cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using Xunit;

namespace RalmeDor.Tests
{
    /// <summary>
    /// ユーザーの一時フォルダ下のアプリケーションのフォルダを使うテスト。
    /// </summary>
    public class TemporaryFileTests
    {
        private readonly string _tempDirectoryPath = FileHelper.GetTempDirectoryPath();
        private readonly string _downloadInfoFilePath = Path.Combine(FileHelper.GetTempDirectoryPath(), AppConstants.DownloadInfoXML);

        public TemporaryFileTests()
        {
            if (Directory.Exists(_tempDirectoryPath))
            {
                Directory.Delete(_tempDirectoryPath, true);
            }

            Directory.CreateDirectory(_tempDirectoryPath);
        }

        /// <summary>
        /// Builds a distributed entry whose DriverLocation ends in the part file name
        /// "&lt;name&gt;.zip.001", with size "100".
        /// </summary>
        private static DistributedProductInfo Part(string name, bool isAlreadyDownloaded)
        {
            return new DistributedProductInfo
            {
                NameForDriverUpdate = name,
                DriverVersion = "8.0.0",
                DriverLocation = "http://127.0.0.1/files/" + name + ".zip.001",
                DriverSize = "100",
                IsAlreadyDownloaded = isAlreadyDownloaded,
            };
        }

        /// <summary>
        /// Builds a record entry whose name and file name are the same.
        /// </summary>
        private static DownloadedFile Downloaded(string fileName)
        {
            return new DownloadedFile { NameForDriverUpdate = fileName, DriverVersion = "1", FileName = fileName, DriverSize = 1 };
        }

        [Fact]
        public void SaveDownloadInfo_RecordsFinishedPartsForResuming()
        {
            // 起動時の一時ファイル整理で空の記録ができ、中断時にその記録へ追記される。
            Assert.True(new TemporaryFileModel().RemoveOldTemporaryFiles());
            var xmlDocumentModel = new XmlDocumentModel();
            // Each save appends one group to the record. The first group holds only PartA, because
            // PartB is marked as already downloaded.
            Assert.True(xmlDocumentModel.SaveDownloadInfo(new List<DistributedProductInfo> { Part("PartA", false), Part("PartB", true) }, _downloadInfoFilePath));
            Assert.True(xmlDocumentModel.SaveDownloadInfo(new List<DistributedProductInfo> { Part("PartC", false) }, _downloadInfoFilePath));

            List<TemporaryFileInfo> list = xmlDocumentModel.GetTemporaryFileInfoList();

            Assert.Equal(2, list.Count);
            // SaveDate is stored in UTC, so it is compared with UtcNow.
            Assert.True(DateTime.UtcNow - list[0].SaveDate.Value < TimeSpan.FromMinutes(5));
            DownloadedFile downloadedFile = Assert.Single(list[0].DownloadedContentList);
            Assert.Equal("PartA", downloadedFile.NameForDriverUpdate);
            Assert.Equal("8.0.0", downloadedFile.DriverVersion);
            // The file name is the last segment of DriverLocation, and the size string "100" is
            // parsed to a number.
            Assert.Equal("PartA.zip.001", downloadedFile.FileName);
            Assert.Equal(100, downloadedFile.DriverSize);
            Assert.Equal("PartC", Assert.Single(list[1].DownloadedContentList).NameForDriverUpdate);
        }

        [Fact]
        public void SaveDownloadInfo_FailsWithoutRecordFile()
        {
            // Without the record file made by the cleanup, the save returns false.
            Assert.False(new XmlDocumentModel().SaveDownloadInfo(new List<DistributedProductInfo> { Part("PartA", false) }, _downloadInfoFilePath));
        }

        [Fact]
        public void RemoveOldTemporaryFiles_KeepsFreshListedFilesOnly()
        {
            var fresh = new TemporaryFileInfo { SaveDate = DateTime.UtcNow.AddMinutes(-10) };
            fresh.DownloadedContentList.Add(Downloaded("fresh.001"));
            fresh.DownloadedContentList.Add(Downloaded("missing.001"));
            // With the default of 1440 minutes, this group is dated 1450 minutes ago, which is
            // past the limit.
            var expired = new TemporaryFileInfo { SaveDate = DateTime.UtcNow.AddMinutes(-AppConstants.MinutesKeepDownloadFile - 10) };
            expired.DownloadedContentList.Add(Downloaded("expired.001"));
            var xmlDocumentModel = new XmlDocumentModel();
            // This overload writes the prepared groups to the record as they are.
            Assert.True(xmlDocumentModel.SaveDownloadInfo(new List<TemporaryFileInfo> { fresh, expired }, _downloadInfoFilePath));
            foreach (string fileName in new[] { "fresh.001", "expired.001", "unlisted.tmp" })
            {
                File.WriteAllText(Path.Combine(_tempDirectoryPath, fileName), "x");
            }

            // A subdirectory is expected to be removed as well.
            Directory.CreateDirectory(Path.Combine(_tempDirectoryPath, "extracted"));

            Assert.True(new TemporaryFileModel().RemoveOldTemporaryFiles());

            // Only the record and fresh.001 remain. The expired file, the unlisted file and the
            // directory are gone.
            Assert.Equal(new[] { _downloadInfoFilePath, Path.Combine(_tempDirectoryPath, "fresh.001") }, Directory.GetFileSystemEntries(_tempDirectoryPath).OrderBy(x => x));
            TemporaryFileInfo kept = Assert.Single(xmlDocumentModel.GetTemporaryFileInfoList());
            // missing.001 is dropped from the record because its file does not exist, and the
            // expired group is dropped whole.
            Assert.Equal("fresh.001", Assert.Single(kept.DownloadedContentList).FileName);
        }
    }
}
