namespace RalmeDor.Resources
{
    /// <summary>
    /// 文字列リソースのキー。名前は Resources/Strings/StringResource.*.xaml のキーと一致する。
    /// </summary>
    public enum LocalizedStringKey
    {
        /// <summary> アプリケーション名。メッセージボックスのタイトル。</summary>
        RalmeDor,

        /// <summary> 予期しないエラーのメッセージ。</summary>
        MessageUnexpectedError,

        /// <summary> 自己更新を問うメッセージ。</summary>
        MessageToAskUpdate,

        /// <summary> ネットワークエラーのメッセージ。</summary>
        MessageNetworkError,

        /// <summary> ハッシュ値不一致のメッセージ。</summary>
        MessageHashValueError,

        /// <summary> RC+とファームウェアの両方のダウンロードを勧めるメッセージ。</summary>
        MessageToRecommendDownloadingAllProducts,

        /// <summary> ダウンロード件数。{0}に件数が入る。</summary>
        DownloadItems,

        /// <summary> メガバイトの単位。</summary>
        MegaByte,

        /// <summary> インストール状態：インストール済み。</summary>
        InstallStatusInstalled,

        /// <summary> インストール状態：新規。</summary>
        InstallStatusNew,

        /// <summary> インストール状態：更新。</summary>
        InstallStatusUpdate,

        /// <summary> 英語。</summary>
        English,

        /// <summary> ドイツ語。</summary>
        German,

        /// <summary> スペイン語。</summary>
        Spanish,

        /// <summary> フランス語。</summary>
        French,

        /// <summary> 日本語。</summary>
        Japanese,

        /// <summary> 繁体字中国語。</summary>
        TraditionalChinese,

        /// <summary> 簡体字中国語。</summary>
        SimplifiedChinese,
    }
}
