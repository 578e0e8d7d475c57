using System.Collections.Generic;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// WEBインストーラー情報のPackageクラス。
    /// </summary>
    public class Package
    {
        /// <summary>
        /// キー。
        /// </summary>
        public string Key { get; set; }

        /// <summary> UIテキスト情報。</summary>
        public UiText UiText { get; set; }

        /// <summary> コンテンツリスト。</summary>
        public List<Content> ContentList { get; } = new List<Content>();
    }
}
