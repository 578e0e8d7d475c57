namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// 作業種別。
    /// </summary>
    public enum WorkType
    {
        /// <summary> 製品のダウンロード。</summary>
        Download,

        /// <summary> WEBインストーラーの自己更新。</summary>
        SelfUpdate,
    }
}
