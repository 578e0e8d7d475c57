/*
 * Adds TLS 1.2 to the process-wide allowed protocols while keeping those already enabled.
 */
using System.Net;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// TLS設定ヘルパークラス。
    /// </summary>
    public static class TlsHelper
    {
        /// <summary>
        /// 配信サーバとの通信でTLS 1.2を有効にする。
        /// </summary>
        public static void SetSupportedTls()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
