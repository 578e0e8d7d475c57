namespace RalmeDor.Models.Data
{
    /// <summary>
    /// ダウンロード済みファイルを示すクラス。
    /// </summary>
    public class DownloadedFile
    {
        /// <summary> ドライバー更新用の名前を示す値。</summary>
        public string NameForDriverUpdate { get; set; }

        /// <summary> 更新パッケージのバージョンを示す値。</summary>
        public string DriverVersion { get; set; }

        /// <summary> ファイル名を示す値。</summary>
        public string FileName { get; set; }

        /// <summary> 更新パッケージのファイルサイズを示すByte値。</summary>
        public double DriverSize { get; set; }
    }
}
