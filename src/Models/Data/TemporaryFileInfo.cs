using System;
using System.Collections.Generic;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// 一時ファイル情報を示すクラス。WEBインストーラーが利用する。
    /// </summary>
    public class TemporaryFileInfo
    {
        /// <summary> 保存日時を示す値。</summary>
        public DateTime? SaveDate { get; set; }

        /// <summary> ダウンロードリスト。</summary>
        public List<DownloadedFile> DownloadedContentList { get; } = new List<DownloadedFile>();
    }
}
