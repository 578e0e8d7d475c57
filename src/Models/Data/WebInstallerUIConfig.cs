using System.Collections.Generic;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// WEBインストーラー情報を示すクラス。
    /// </summary>
    public class WebInstallerUIConfig
    {
        /// <summary> 製品パッケージリスト。</summary>
        public List<Package> PackageList { get; } = new List<Package>();
    }
}
