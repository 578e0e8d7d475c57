/*
 * Holds the application's runtime settings as static fields and the constant names of the XML
 * configuration and download-record files. Each setting field starts at a compile-time default.
 * LoadAppSettings reads each setting from the appSettings section of App.config, checks its format
 * and range, and falls back to the default on anything missing or out of range. When no server URL
 * is configured, or the configured one is too long, GetDistrServerURL fills a query-string
 * template from four helpers that give language, country, OS and application version.
 * DistributionServerURL stays empty and OptionValue keeps its initial value until LoadAppSettings
 * has run, so call it before reading those fields.
 */
using RalmeDor.Models.Data;
using System;

namespace RalmeDor.Models.Commons
{
    /// <summary>
    /// アプリケーション定数クラス。
    /// </summary>
    public class AppConstants
    {
        /// <summary> デフォルト配信サーバURL。</summary>
        private const string c_defaultDistributionServerBaseURL = "https://download.vendor.example/dsc/du/01/DriverUpdateInfo?PR=IR&CTI=61&{0}&{1}&{2}&{3}";

        /// <summary> デフォルトダウンロードファイル保持分数。</summary>
        private const uint c_defaultMinutesKeepDownloadFile = 1440;

        /// <summary> デフォルトUI設定ファイル読込実施フラグ。</summary>
        private const bool c_defaultLoadUIConfigFile = false;

        /// <summary> デフォルト自己更新設定ファイル読込実施フラグ。</summary>
        private const bool c_defaultLoadUpdaterConfigFile = false;

        /// <summary>デフォルト配信サーバ接続タイムアウト。</summary>
        private static readonly TimeSpan s_defaultSecondsTimeOutGetDistributedProductInfo = TimeSpan.FromSeconds(30);

        /// <summary>オプション指定値用変数。</summary>
        private static readonly string s_optionValue = string.Empty;

        // ==============================================================================
        // Settingsカテゴリ
        // ==============================================================================
        /// <summary>ソフトウェアインストーラーのUI設定ファイル名。</summary>
        public static readonly string MivoTroUIConfigXML = MivoTroUIConfig + ".xml";

        /// <summary>ソフトウェアインストーラーの自己更新設定ファイル名。</summary>
        public static readonly string MivoTroUpdaterConfigXML = MivoTroUpdaterConfig + ".xml";

        /// <summary>配信製品情報ファイル名。</summary>
        public static readonly string DownloadInfoXML = DownloadInfo + ".xml";

        /// <summary>WEBインストーラーのUI設定ファイルの名前。</summary>
        public const string RalmeDorUIConfig = "RalmeDor_UI_Config";

        /// <summary>WEBインストーラーの自己更新設定ファイルの名前。</summary>
        public const string RalmeDorUpdaterConfig = "RalmeDor_Updater_Config";

        /// <summary>UI設定ファイルの名前。</summary>
        public const string MivoTroUIConfig = "MivoTro_UI_Config";

        /// <summary>自己更新設定ファイルの名前。</summary>
        public const string MivoTroUpdaterConfig = "MivoTro_Updater_Config";

        /// <summary>配信製品情報ファイルの名前。</summary>
        public const string DownloadInfo = "Download_Info";

        /// <summary>配信サーバURL。「<see cref="c_defaultDistributionServerBaseURL"/>」を参照。</summary>
        public static string DistributionServerURL = string.Empty;

        /// <summary>ダウンロードファイル保持分数。</summary>
        /// <remarks>一時ファイル保存期限の管理方法は本値からの変換になる。</remarks>
        public static uint MinutesKeepDownloadFile = c_defaultMinutesKeepDownloadFile;

        /// <summary>UI設定ファイル読込実施フラグ。</summary>
        /// <remarks>trueの場合カレントディレクトリにある設定ファイルからUI設定を読み込む。falseの場合は配信製品情報から必要ファイル情報を生成しそれを用いて処理を進める。</remarks>
        public static bool LoadUIConfigFile = c_defaultLoadUIConfigFile;

        /// <summary>自己更新設定ファイル読込実施フラグ。</summary>
        /// <remarks>trueの場合カレントディレクトリにある設定ファイルから自己更新情報を読み込む。falseの場合は配信製品情報から自己更新情報を生成しそれを用いて処理を進める。</remarks>
        public static bool LoadUpdaterConfigFile = c_defaultLoadUpdaterConfigFile;

        /// <summary>配信サーバ接続タイムアウト間隔。Second。</summary>
        /// <remarks>ドライバー更新API配信用製品情報取得のタイムアウト間隔。</remarks>
        public static TimeSpan SecondsTimeOutGetDistributedProductInfo = s_defaultSecondsTimeOutGetDistributedProductInfo;

        /// <summary>オプション指定値。</summary>
        public static string OptionValue = s_optionValue;

        /// <summary>
        /// App.configを読み込む。
        /// </summary>
        /// <returns>成功すれば<c>true</c>。</returns>
        public static bool LoadAppSettings()
        {
            // Becomes true only after every setting below has been processed without an exception.
            // An exception part-way leaves the settings already assigned at their new values and
            // the rest at whatever they held before.
            bool success = false;
            // Each TryParse below writes straight into the static field and leaves 0 or false
            // there when parsing fails, so the else branches that restore defaults are what keep a
            // bad value from sticking. The accepted ranges are 0 to 10080 minutes (one week) for
            // file retention and 0 to 300 seconds for the server timeout. For example, "20000"
            // minutes or "600" seconds revert to 1440 minutes and 30 seconds, and "-5" fails the
            // unsigned parse and also reverts.
            try
            {
                // DistrServerURL。設定なければ生成する。
                if (null == System.Configuration.ConfigurationManager.AppSettings[@"DistrServerURL"])
                {
                    // 配信サーバURL設定なし。
                    DistributionServerURL = GetDistrServerURL();
                }
                else
                {
                    // Only the length is checked. A value that is present but empty passes and is
                    // stored as an empty URL, while anything longer than 255 characters is
                    // replaced by the generated URL.
                    string distrServerURL = System.Configuration.ConfigurationManager.AppSettings[@"DistrServerURL"];

                    // URLのサイズ確認のみ行う。
                    if (255 < distrServerURL.Length)
                    {
                        // For example, a configured URL of 300 characters is discarded and the
                        // template-based URL is built in its place.
                        DistributionServerURL = GetDistrServerURL();
                    }
                    else
                    {
                        DistributionServerURL = distrServerURL;
                    }
                }

                // MinutesKeepDLFile。デフォルト値を利用する。
                if (uint.TryParse(System.Configuration.ConfigurationManager.AppSettings[@"MinutesKeepDLFile"], out MinutesKeepDownloadFile))
                {
                    // 最大期間（最大1週間）よりも値が大きいか確認する。
                    if (10080 < MinutesKeepDownloadFile)
                    {
                        // 最大期間を超過する場合はデフォルト値。
                        MinutesKeepDownloadFile = c_defaultMinutesKeepDownloadFile;
                    }
                }
                else
                {
                    // 値が数値化できない場合はデフォルト値。
                    MinutesKeepDownloadFile = c_defaultMinutesKeepDownloadFile;
                }

                // LoadUIConfigFile。デフォルト値を利用する。
                if (!bool.TryParse(System.Configuration.ConfigurationManager.AppSettings[@"LoadUIConfigFile"], out LoadUIConfigFile))
                {
                    // 値が変換できない場合はデフォルト値。
                    LoadUIConfigFile = c_defaultLoadUIConfigFile;
                }

                // LoadUpdaterConfigFile。デフォルト値を利用する。
                if (!bool.TryParse(System.Configuration.ConfigurationManager.AppSettings[@"LoadUpdaterConfigFile"], out LoadUpdaterConfigFile))
                {
                    // 値が変換できない場合はデフォルト値。
                    LoadUpdaterConfigFile = c_defaultLoadUpdaterConfigFile;
                }

                // SecondsTimeOutGetDistributedProductInfo。デフォルト値を利用する。
                if (uint.TryParse(System.Configuration.ConfigurationManager.AppSettings[@"SecondsTimeOutGetDistributedProductInfo"], out uint secondsTimeOutGetDistributedProductInfo))
                {
                    // ダウンロードファイル保持分数と同様に大きすぎる数値は制限しておく。
                    if (300 < secondsTimeOutGetDistributedProductInfo)
                    {
                        // 制限超値以上の場合はデフォルト値。
                        SecondsTimeOutGetDistributedProductInfo = s_defaultSecondsTimeOutGetDistributedProductInfo;
                    }
                    else
                    {
                        // 正常値。
                        SecondsTimeOutGetDistributedProductInfo = TimeSpan.FromSeconds(secondsTimeOutGetDistributedProductInfo);
                    }
                }
                else
                {
                    // 値が数値化できない場合はデフォルト値。
                    SecondsTimeOutGetDistributedProductInfo = s_defaultSecondsTimeOutGetDistributedProductInfo;
                }

                // OptionValue。設定なければnullとする。
                if (null == System.Configuration.ConfigurationManager.AppSettings[@"OptionValue"] ||
                    System.Configuration.ConfigurationManager.AppSettings[@"OptionValue"] == string.Empty)
                {
                    // オプション指定値設定なし。
                    OptionValue = null;
                }
                else
                {
                    // オプション指定値設定あり。

                    string optionValue = System.Configuration.ConfigurationManager.AppSettings[@"OptionValue"];

                    // サイズ確認のみ行う。
                    if (255 < optionValue.Length)
                    {
                        // A null or empty OptionValue, or one longer than 255 characters, becomes
                        // null rather than the empty string the field starts with, so readers must
                        // allow for null after loading.
                        OptionValue = null;
                    }
                    else
                    {
                        OptionValue = optionValue;
                    }
                }

                success = true;
                LogHelper.Debug(string.Format("Success: {0}", success));
            }
            catch (Exception e)
            {
                // Configuration read errors and errors raised while building the generated URL end
                // here; they are logged and the method returns false instead of throwing.
                LogHelper.Error(e);
            }

            return success;
        }

        /// <summary>
        /// ドライバー更新配信サーバURLを取得する。
        /// </summary>
        /// <returns>ドライバー更新配信サーバURL。</returns>
        private static string GetDistrServerURL()
        {
            // Fills the four placeholders in order: language, country, OS and application version.
            // Each helper returns a complete key=value pair, so the template only supplies the '&'
            // separators. For example, language 'ja' on a 64-bit OS with version '10' gives
            // ...&LG2=JA&, then the country pair, then &OSV=WIN64_10&WEBINST=1.0.0.0.
            return string.Format(c_defaultDistributionServerBaseURL, GetDistrServerURLParamLG2(), GetDistrServerURLParamCN2(), GetDistrServerURLParamOSV(), GetDistrServerURLParamWEBINST());
        }

        /// <summary>
        /// ドライバー更新配信サーバURLの言語パラメータを取得する。
        /// </summary>
        /// <returns>ドライバー更新配信サーバURLの言語パラメータ。</returns>
        private static string GetDistrServerURLParamLG2()
        {
            // Uses the calling thread's UI culture, so the result depends on the culture in effect
            // when LoadAppSettings runs. The tag is upper-cased, so 'ja' becomes 'LG2=JA'.
            string result = string.Format("LG2={0}", WindowsInfoHelper.GetISOLanguageTag(System.Threading.Thread.CurrentThread.CurrentUICulture).ToUpperInvariant());
            LogHelper.Debug(result);
            return result;
        }

        /// <summary>
        /// ドライバー更新配信サーバURLの国パラメータを取得する。
        /// </summary>
        /// <returns>ドライバー更新配信サーバURLの国パラメータ。</returns>
        private static string GetDistrServerURLParamCN2()
        {
            // Takes the country from the same UI culture as the language parameter and upper-cases
            // it before placing it after 'CN2='.
            string result = string.Format("CN2={0}", WindowsInfoHelper.GetISOCountryName(System.Threading.Thread.CurrentThread.CurrentUICulture).ToUpperInvariant());
            LogHelper.Debug(result);
            return result;
        }

        /// <summary>
        /// ドライバー更新配信サーバURLのOSパラメータを取得する。
        /// </summary>
        /// <returns>ドライバー更新配信サーバURLのOSパラメータ。</returns>
        private static string GetDistrServerURLParamOSV()
        {
            string distrServerURLParamOSV = @"OSV=WIN{0}_{1}";
            // Bitness fills the first placeholder: a 64-bit OS gives 'WIN64' and anything else
            // gives 'WIN32'.
            string is64Bit = WindowsInfoHelper.Is64BitOS() ? @"64" : @"32";
            string result;
            var windowsOsInfo = WindowsInfoHelper.GetWindowsOsInfo();
            // A null, empty or whitespace-only version is written as nothing, so a 32-bit system
            // without a version yields 'OSV=WIN32_' with the trailing underscore kept.
            if (string.IsNullOrWhiteSpace(windowsOsInfo.Version))
            {
                result = string.Format(distrServerURLParamOSV, is64Bit, string.Empty);
            }
            else
            {
                result = string.Format(distrServerURLParamOSV, is64Bit, windowsOsInfo.Version);
            }

            LogHelper.Debug(result);
            return result;
        }

        /// <summary>
        /// ドライバー更新配信サーバURLのWEBINSTパラメータを取得する。
        /// </summary>
        /// <returns>ドライバー更新配信サーバURLのWEBINSTパラメータ。</returns>
        private static string GetDistrServerURLParamWEBINST()
        {
            string distrServerURLParamWEBINST = @"WEBINST={0}";
            string version = AppInfo.AppVersion;
            string result = string.Format(distrServerURLParamWEBINST, version);
            LogHelper.Debug(result);
            return result;
        }
    }
}
