namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// アプリケーション情報クラス。
    /// </summary>
    internal class AppInfo
    {
        /// <summary>
        /// 対応言語タグ。
        /// </summary>
        public class SupportedLanguageTag
        {
            /// <summary> 英語。</summary>
            public const string English = @"en";

            /// <summary> ドイツ語。</summary>
            public const string German = @"de";

            /// <summary> スペイン語。</summary>
            public const string Spanish = @"es";

            /// <summary> フランス語。</summary>
            public const string French = @"fr";

            /// <summary> 日本語。</summary>
            public const string Japanese = @"ja";

            /// <summary> 繁体字中国語。</summary>
            public const string TraditionalChinese = @"zh-Hant";

            /// <summary> 簡体字中国語。</summary>
            public const string SimplifiedChinese = @"zh-Hans";
        }

        /// <summary> アセンブリ名。</summary>
        public const string AssemblyTitle = @"MivoTro";

        /// <summary> アプリケーションのバージョン</summary>
        public const string AppVersion = "1.0.0.0";

        /// <summary>対応UI設定ファイルのバージョン。</summary>
        public const string SupportedUiConfigVersion = @"1.0.0";

        /// <summary>対応自己更新設定ファイルのバージョン。</summary>
        public const string SupportedUpdaterConfigVersion = @"1.0.0";

        /// <summary>会社名。</summary>
        public const string Company = @"Ixvomex Mivolix Corporation";

        /// <summary>
        /// 著作権表示
        /// </summary>
        public const string Copyright = @"©Ixvomex Mivolix Corporation 2024. All rights reserved.";

        /// <summary>
        /// 製品名。
        /// </summary>
        public const string Product = @"MivoTro";

        /// <summary> 実行ファイル名。</summary>
        public const string ExeName = @"MivoTro";

        /// <summary> ディレクトリ名。</summary>
        public const string DirectoryName = @"MivoTro";
    }
}
