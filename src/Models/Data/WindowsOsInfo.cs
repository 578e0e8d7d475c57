using RalmeDor.Models.Commons;
using System;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// Windows OS情報
    /// </summary>
    public class WindowsOsInfo
    {
        /// <summary> Versionプロパティ取得</summary>
        public string Version { get; set; }
    }
}
