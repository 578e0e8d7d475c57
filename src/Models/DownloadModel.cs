/*
 * Downloads the parts of each selected product into the temp directory, reusing parts left by an
 * interrupted earlier run, then moves or merges them into the target directory and checks their
 * SHA-256 hash. Download walks each product's DistributedProductInfo parts. It compares each part
 * against the saved records through IsAlreadyDownloaded, or streams it with DownloadAsync through
 * the shared HttpClientModel while reporting progress. A single-part product is then moved and a
 * multi-part one merged, and IsValidFile checks the result. HasNwError and HasHashValueError stay
 * on the instance to explain a short result list. On a network error or cancellation, the finished
 * split parts are saved so a later run can skip them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using RalmeDor.ViewModels.Data;

namespace RalmeDor.Models
{
    public class DownloadModel
    {
        #region public

        /// <summary>
        /// This is only ever set to true here, when a part download fails while no cancellation is
        /// pending.
        /// </summary>
        public bool HasNwError { get; private set; } = false;
        /// <summary>
        /// This holds the result of the most recent hash check, and a failed check stops the
        /// product loop.
        /// </summary>
        public bool HasHashValueError { get; private set; } = false;
        #endregion public

        #region public

        /// <summary>
        /// allFileTotalBytes is the grand total used for every progress report. The returned paths
        /// are products that were moved or merged and passed any hash check. On an exception, it is
        /// logged and the paths collected so far are returned.
        /// </summary>
        public async Task<List<string>> Download(List<ProductInfo> productInfoList, string directoryPath, IProgress<DownloadProgressInfo> progress, double allFileTotalBytes, CancellationTokenSource cancellationTokenSource)
        {
            var downloadedFilePathList = new List<string>();
            try
            {
                // This is the running sum of part sizes already handled. Each progress report is
                // offset by it, so the bar covers all products.
                double downloadedBytes = 0;

                var tmpDirectoryPath = FileHelper.GetTempDirectoryPath();
                var xmlDocumentModel = new XmlDocumentModel();
                // Records from earlier interrupted runs are loaded once and used for every part.
                List<TemporaryFileInfo> downloadInfoList = xmlDocumentModel.GetTemporaryFileInfoList();
                // Only parts of multi-part products are collected here, so single-part products
                // are never recorded for reuse.
                var downloadedSplittedProductList = new List<DistributedProductInfo>();
                foreach (var productInfo in productInfoList)
                {

                    // After the part loop, these hold the last part's paths. The merge uses the
                    // last part's name without its extension, and the move uses the single part's
                    // paths.
                    string tmpFilePath = string.Empty;
                    string toDownloadFilePath = string.Empty;
                    foreach (var distributedProductInfo in productInfo.DistributedProductInfoList)
                    {
                        // Cancellation breaks only this inner loop. The checks below then skip the
                        // merge, and every later product's loop breaks at its first part.
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                        tmpFilePath = Path.Combine(tmpDirectoryPath, distributedProductInfo.GetFileName());
                        toDownloadFilePath = Path.Combine(directoryPath, distributedProductInfo.GetFileName());

                        if (!IsAlreadyDownloaded(distributedProductInfo, downloadInfoList, tmpFilePath))
                        {
                            // FileMode.Create truncates an existing temp file, so a part that is
                            // not reusable is fetched again from its start.
                            using (var fileStream = new FileStream(tmpFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                // DownloadAsync returns false on a failed request, a non-success
                                // status, missing progress or a non-positive total, or an
                                // unsuccessful copy. A false result while cancellation is pending
                                // is not counted as a network error.
                                if (!await DownloadAsync(new Uri(distributedProductInfo.DriverLocation), fileStream,
                                        progress, downloadedBytes, allFileTotalBytes, cancellationTokenSource.Token))
                                {
                                    if (!cancellationTokenSource.IsCancellationRequested)
                                    {
                                        HasNwError = true;
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //Already Downloaded
                            distributedProductInfo.IsAlreadyDownloaded = true;
                            // The whole part size is reported in one step, so progress jumps past
                            // the reused part.
                            progress.Report(new DownloadProgressInfo(
                                distributedProductInfo.GetBytesFileSize(), downloadedBytes, allFileTotalBytes));
                        }

                        if (!HasNwError || !cancellationTokenSource.IsCancellationRequested)
                        {
                            // Each part's size is added after it is handled, whether it was
                            // downloaded or reused, so the next part's reports start at the right
                            // offset.
                            downloadedBytes += distributedProductInfo.GetBytesFileSize();

                            if(IsDistributedBySplit(productInfo))
                            {
                                downloadedSplittedProductList.Add(distributedProductInfo);
                            }
                        }

                    }
                    // Files are moved or merged only when no network error occurred and no
                    // cancellation is pending. The work runs through Task.Run, so file copying and
                    // hashing stay off the caller's context.
                    if (!HasNwError && !cancellationTokenSource.IsCancellationRequested)
                    {
                        await Task.Run(() =>
                        {
                            string mergedFilePath = null;
                            if (IsDistributedBySplit(productInfo))
                            {
                                // The base name of the last part, the temp directory and the
                                // target directory are passed in. A null or empty return counts as
                                // no file.
                                mergedFilePath = FileConverter.Merge(Path.GetFileNameWithoutExtension(toDownloadFilePath), tmpDirectoryPath, Path.GetDirectoryName(toDownloadFilePath));
                            }
                            else if (FileHelper.MoveFile(tmpFilePath, toDownloadFilePath))
                            {
                                mergedFilePath = toDownloadFilePath;
                            }

                            if (!string.IsNullOrEmpty(mergedFilePath))
                            {
                                // An empty HashValue skips verification, and the file is accepted
                                // as it is.
                                if (!string.IsNullOrEmpty(productInfo.HashValue))
                                {
                                    HasHashValueError = !IsValidFile(mergedFilePath, productInfo.HashValue);
                                    if (HasHashValueError)
                                    {
                                        // A mismatched file is deleted, so it never appears in the
                                        // target directory or in the result.
                                        File.Delete(mergedFilePath);
                                    }
                                }
                                if (!HasHashValueError)
                                {
                                    downloadedFilePathList.Add(mergedFilePath);
                                }
                            }
                        });
                    }

                    // A failed hash check stops processing of all remaining products.
                    if (HasHashValueError)
                    {
                        break;
                    }
                }

                // The reuse record is written only after an interruption. It goes to
                // DownloadInfoXML in the temp directory, the same file that TemporaryFileModel
                // later prunes and rewrites.
                if (HasNwError || cancellationTokenSource.IsCancellationRequested)
                {
                    xmlDocumentModel.SaveDownloadInfo(downloadedSplittedProductList, Path.Combine(tmpDirectoryPath, AppConstants.DownloadInfoXML));
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
            }
            return downloadedFilePathList;
        }

        /// <summary>
        /// A part counts as reusable only if its temp file exists, a saved record matches its name,
        /// version, file name and declared size, and the file's actual length equals that size. For
        /// example, a record of 1048576 bytes with 524288 bytes on disk returns false, and the part
        /// is fetched again.
        /// </summary>
        private bool IsAlreadyDownloaded(DistributedProductInfo distributedProductInfo, List<TemporaryFileInfo> downloadInfoList, string filePath)
        {
            if (distributedProductInfo == null || downloadInfoList == null || downloadInfoList.Count == 0 || !File.Exists(filePath))
            {
                return false;
            }

            var isAlreadyDownloaded = false;
            foreach (var item in downloadInfoList)
            {
                foreach (var downloadedFile in item.DownloadedContentList)
                {
                    if (downloadedFile == null)
                    {
                        continue;
                    }

                    if (distributedProductInfo.NameForDriverUpdate == downloadedFile.NameForDriverUpdate
                        && distributedProductInfo.DriverVersion == downloadedFile.DriverVersion
                        && distributedProductInfo.GetFileName() == downloadedFile.FileName
                        && distributedProductInfo.GetBytesFileSize() == downloadedFile.DriverSize)
                    {
                        var fileInfo = new FileInfo(filePath);
                        // The length is converted to double so it can be compared with DriverSize,
                        // which is held as a double.
                        var size = Convert.ToDouble(fileInfo.Length);
                        if (downloadedFile.DriverSize == size)
                        {
                            isAlreadyDownloaded = true;
                            break;
                        }
                    }
                }
                if (isAlreadyDownloaded)
                {
                    break;
                }
            }
            return isAlreadyDownloaded;
        }

        /// <summary>
        /// Copies one response body into destination with an 81920-byte buffer. The fixed
        /// downloadedBytes offset and allFileTotalBytes are attached to every count from the copy,
        /// so reports place this part within the whole download.
        /// </summary>
        private async Task<bool> DownloadAsync(Uri uri, Stream destination, IProgress<DownloadProgressInfo> progress, double downloadedBytes, double allFileTotalBytes, CancellationToken cancellationToken)
        {
            bool success = false;
            int defaultBufferSize = 81920;
            // This uses the same timeout as the listing request, so HttpClientModel.GetInstance
            // keeps its current client instead of replacing it.
            using (var response = await HttpClientModel.GetInstance(AppConstants.SecondsTimeOutGetDistributedProductInfo).GetAsync(uri, cancellationToken))
            {
                // A failed request comes back as null and yields false.
                if (response != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        using (var downloadStream = await response.Content.ReadAsStreamAsync())
                        {
                            if (downloadStream.CanTimeout)
                            {
                                // HttpClientModel requests only headers before returning, so the
                                // body is read here. This sets a per-read timeout equal to the
                                // client's timeout, in milliseconds.
                                downloadStream.ReadTimeout =  (int)AppConstants.SecondsTimeOutGetDistributedProductInfo.TotalMilliseconds;
                            }

                            // The method returns false without copying when there is nothing to
                            // report progress to or the total is not positive. The caller treats
                            // this as a network error unless cancellation is pending.
                            if (progress == null || allFileTotalBytes <= 0)
                            {
                                return false;
                            }

                            // Progress<long> raises its callback on the context captured when it
                            // is created, so reports arrive there rather than on the copying
                            // thread.
                            var progressHandler = new Progress<long>(totalBytes =>
                                progress.Report(new DownloadProgressInfo(totalBytes, downloadedBytes, allFileTotalBytes)));

                            success = await downloadStream.CopyToAsync(destination, defaultBufferSize, progressHandler, cancellationToken);
                        }
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// A product is split when it has more than one part. A product with exactly one part is
        /// moved instead of merged.
        /// </summary>
        private bool IsDistributedBySplit(ProductInfo productInfo)
        {
            if (productInfo.DistributedProductInfoList.Count > 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hashes the file with SHA-256 and compares the lowercase hex text exactly with hashValue.
        /// An expected value in uppercase hex therefore does not match.
        /// </summary>
        private bool IsValidFile(string filePath, string hashValue)
        {
            var isValidFile = false;

            if (!File.Exists(filePath) || string.IsNullOrEmpty(hashValue))
            {
                return false;
            }

            try
            {
                byte[] hashByteArray;
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                using (SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider())
                {
                    hashByteArray = sha256.ComputeHash(fs);
                }
                
                // byte[] to string
                StringBuilder sb = new StringBuilder();
                foreach (var hashByte in hashByteArray)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 32-byte hash
                    // becomes 64 characters.
                    sb.Append(hashByte.ToString("x2"));
                }
                if (hashValue == sb.ToString())
                {
                    isValidFile = true;
                }
                else
                {
                    LogHelper.Error($"The saved file is incorrect. : {Path.GetFileName(filePath)}");
                }
            }
            catch (Exception ex)
            {
                // Read or hash errors are logged, and the file then counts as invalid.
                LogHelper.Fatal(ex);
            }
            
            return isValidFile;
        }

        #endregion public
    }
}
