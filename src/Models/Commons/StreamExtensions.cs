/*
 * Copies one stream into another chunk by chunk, reporting the running byte total after each
 * write, and turns cancellation or I/O errors into a false result.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// Streamの拡張メソッド。
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// 進捗を通知しながらストリームをコピーする。
        /// </summary>
        /// <param name="source">コピー元ストリーム。</param>
        /// <param name="destination">コピー先ストリーム。</param>
        /// <param name="bufferSize">一度にコピーするバイト数。</param>
        /// <param name="progress">コピー済みバイト数の通知先。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>最後までコピーすれば<c>true</c>。キャンセルされた場合や読み書きに失敗した場合は<c>false</c>。</returns>
        public static async Task<bool> CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long> progress, CancellationToken cancellationToken)
        {
            try
            {
                byte[] buffer = new byte[bufferSize];
                long totalBytes = 0;
                int bytesRead;
                // A read of 0 bytes ends the loop. Progress gets the cumulative total, not the
                // chunk size: 1000 bytes with a 400-byte buffer report 400, 800, then 1000.
                while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                    totalBytes += bytesRead;
                    progress?.Report(totalBytes);
                }
            }
            catch (Exception e)
            {
                // Cancellation arrives as an OperationCanceledException and ends here too, so the
                // return value alone does not tell it apart from a failure.
                LogHelper.Error(e);
                return false;
            }

            return true;
        }
    }
}
