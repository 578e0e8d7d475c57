using System.Collections.Generic;

namespace RalmeDor.Models.Data
{
    /// <summary>
    /// WEBインストーラー情報のContentクラス。
    /// </summary>
    public class Content
    {
        /// <summary>
        /// カテゴリを示す列挙型。
        /// </summary>
        public enum Category
        {
            /// <summary> Other。</summary>
            Other,

            /// <summary> Firmware。</summary>
            Firmware,

            /// <summary> RC+。</summary>
            RCPlus,

            /// <summary> TP4。</summary>
            TP4,
        }

        /// <summary>Gets or sets カテゴリ。</summary>
        public Category CategoryInfo { get; set; }

        /// <summary>Gets or sets 選択状態。</summary>
        /// <remarks>"IsSelected"項目があれば指定に従う。なければ「✔状態」。</remarks>
        public bool IsSelected { get; set; }

        /// <summary> UIテキスト情報。</summary>
        public UiText UiText { get; set; }

        /// <summary>ダウンロードファイルです。ダウンロードボタンを押すとダウンロード対象となるファイルを指します。</summary>
        public DownloadFileInfo DownloadFileInfo { get; set; }

        /// <summary>ダウンロードファイルが依存しているファイルのリストです。ダウンロードボタンを押す（ダウンロードファイルをダウンロードする）と自動でダウンロードされます。</summary>
        public List<DownloadSource> DownloadSourceList { get; set; } = new List<DownloadSource>();
    }
}
