namespace RalmeDor.Models.Data
{
    /// <summary>
    /// ファイル情報を示すクラス。
    /// </summary>
    public class DownloadFileInfo
    {
        /// <summary>Gets or sets ファイル名称。</summary>
        public string FileName { get; set; }

        /// <summary>Gets or sets インストーラーのパス。</summary>
        public string InstallerPath { get; set; }

        /// <summary>Gets or sets ハッシュ値。</summary>
        public string HashValue { get; set; }
    }
}
