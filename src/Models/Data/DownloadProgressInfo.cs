/*
 * Holds a snapshot of overall download progress across several files. The constructor adds one
 * file's byte count to the bytes of files already finished, giving a running total. It then works
 * out a percentage of all bytes and a megabyte text for display.
 */
using RalmeDor.Resources;
using RalmeDor.ViewModels.Commons;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// ダウンロード進捗情報を示すクラス。
    /// </summary>
    public class DownloadProgressInfo
    {
        /// <summary>
        /// コンストラクター。
        /// </summary>
        /// <param name="totalBytes">合計バイト数。</param>
        /// <param name="totalBytesOffset">合計バイトオフセット。</param>
        /// <param name="allFileTotalBytes">全ファイルの合計バイト数</param>
        public DownloadProgressInfo(double totalBytes, double totalBytesOffset, double allFileTotalBytes)
        {
            // For example, 2,000,000 bytes into the current file plus an offset of 3,000,000 from
            // earlier files, over 10,000,000 in all, gives TotalBytes 5,000,000 and
            // PercentageValue 50.
            this.TotalBytes = totalBytes + totalBytesOffset;
            this.AllFileTotalBytes = allFileTotalBytes;
            // This is double division, so an AllFileTotalBytes of zero yields Infinity or NaN
            // rather than an exception.
            this.PercentageValue = this.TotalBytes / this.AllFileTotalBytes * 100;
        }

        /// <summary>
        /// 合計バイト数。
        /// </summary>
        public double TotalBytes { get; private set; }

        /// <summary>
        /// 全ファイルの合計バイト数。
        /// </summary>
        public double AllFileTotalBytes { get; private set; }

        /// <summary>
        /// 進捗率。
        /// </summary>
        public double PercentageValue { get; private set; }

        /// <summary>
        /// 表示メッセージ。
        /// </summary>
        public string Message
        {
            get
            {
                // MByteに変換。
                double totalByteMByte = this.TotalBytes / 1000000;

                // MByteに変換。
                double allFileTotalByteMByte = this.AllFileTotalBytes / 1000000;

                // Uses decimal megabytes (1,000,000 bytes) with two decimals in the current
                // culture, for example '5.00 / 10.00' followed by the localized unit text.
                return string.Format("{0} / {1} {2}", totalByteMByte.ToString(@"F2"), allFileTotalByteMByte.ToString(@"F2"), MessageHelper.GetMessage(LocalizedStringKey.MegaByte));
            }
        }
    }
}
