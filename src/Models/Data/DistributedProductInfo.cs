using System;
using System.Collections.Generic;
using System.Linq;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// ドライバー更新配信用製品情報を示すクラス。
    /// </summary>
    public class DistributedProductInfo
    {
        /// <summary>Gets or sets a value indicating whether ダウンロード完了状態取得。</summary>
        public bool IsAlreadyDownloaded { get; set; }

        /// <summary>Gets or sets Driver更新配信用の製品名。</summary>
        public string NameForDriverUpdate { get; set; } = string.Empty;

        /// <summary>Gets or sets ドライバーのバージョン。</summary>
        public string DriverVersion { get; set; } = string.Empty;

        /// <summary>Gets or sets 更新パッケージのURL。</summary>
        public string DriverLocation { get; set; } = string.Empty;

        /// <summary>Gets or sets 更新パッケージのファイルサイズ。</summary>
        public string DriverSize { get; set; } = string.Empty;

        /// <summary>Gets or sets サポートしているOSリスト。</summary>
        public List<string> SupportedOSList { get; set; }

        /// <summary>
        /// ファイル名を取得する。
        /// </summary>
        /// <returns>ファイル名。</returns>
        public string GetFileName()
        {
            // Throws UriFormatException when DriverLocation is empty or relative, and the default
            // value is string.Empty.
            var uri = new Uri(this.DriverLocation);
            return uri.Segments.Last();
        }

        /// <summary>
        /// ファイルサイズを取得する。
        /// </summary>
        /// <returns>ファイルサイズ</returns>
        public double GetBytesFileSize()
        {
            if (double.TryParse(this.DriverSize, out double size))
            {
                return size;
            }

            // -1 marks a size that cannot be parsed. Parsing uses the current culture.
            return -1;
        }
    }
}
