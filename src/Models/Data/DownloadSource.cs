namespace RalmeDor.Models.Data
{
    /// <summary>
    /// WEBインストーラー情報のDownloadSourceクラス。
    /// </summary>
    public class DownloadSource
    {
        /// <summary>Gets or sets モジュールのファイル名称。</summary>
        public string ModuleName { get; set; }

        /// <summary>Gets or sets モジュールから参照される、モジュールを検索するためのドライバー更新配信用の名称。</summary>
        public string NameForDriverUpdate { get; set; }
    }
}
