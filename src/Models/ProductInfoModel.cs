/*
 * Builds the list of products on offer for the chosen work type. GetProductInfoList loads the
 * distribution listing through DistributedProductInfoModel. It then loads the UI or updater
 * config, either from a file in the application folder or by finding the config's entry in that
 * listing and fetching its XML. Finally it joins the config's packages and contents to the listing
 * entries by name. A null at either of the first two steps makes the whole result null. The work
 * type and language tag given to the constructor choose the config and the UI text.
 */
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using RalmeDor.ViewModels;
using RalmeDor.ViewModels.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RalmeDor.Models
{
    public class ProductInfoModel
    {
        private readonly WorkType _workType;
        private readonly string _languageTag;
        public ProductInfoModel(WorkType workType, string languageTag)
        {
            _workType = workType;
            _languageTag = languageTag;
        }

        /// <summary>
        /// Null means the listing or the config could not be obtained. An empty list means nothing
        /// in the config matched the listing.
        /// </summary>
        public async Task<List<ProductInfo>> GetProductInfoList(MainWindowViewModel mainWindowViewModel, CancellationTokenSource cancellationTokenSource)
        {

            var distributedProductInfoModel = new DistributedProductInfoModel();
            var distributedProductInfoList = await distributedProductInfoModel.GetDistributedProductInfoList(cancellationTokenSource.Token);

            if (distributedProductInfoList == null)
            {
                return null;
            }

            var webInstallerInfo = await GetWebInstallerInfo(_workType, distributedProductInfoList, cancellationTokenSource.Token);
            if (webInstallerInfo == null)
            {
                return null;
            }

            return MakeProductInfoList(mainWindowViewModel, webInstallerInfo, distributedProductInfoList);
        }

        private List<ProductInfo> MakeProductInfoList(MainWindowViewModel mainWindowViewModel,
            WebInstallerUIConfig webInstallerInfo, List<DistributedProductInfo> distributedProductInfoList)
        {
            // When any input is null, the result is an empty list rather than null.
            if (mainWindowViewModel == null || webInstallerInfo == null || distributedProductInfoList == null)
            {
                return new List<ProductInfo>();
            }
            List<ProductInfo> productInfoList = new List<ProductInfo>();
            // Each content item becomes a candidate ProductInfo. Each of its download sources
            // takes the first listing entry with the same name, adds that entry's size and appends
            // it as a part.
            foreach (var packageItem in webInstallerInfo.PackageList)
            {
                foreach (var contentItem in packageItem.ContentList)
                {
                    bool isValid = true;
                    var productInfo = new ProductInfo(mainWindowViewModel, packageItem, contentItem);
                    productInfo.ChangeUIText(_languageTag);
                    foreach (var downloadSourceItem in contentItem.DownloadSourceList)
                    {
                        foreach (var distributedProductInfoItem in distributedProductInfoList)
                        {
                            //Compare string strictly.
                            if (downloadSourceItem.NameForDriverUpdate == distributedProductInfoItem.NameForDriverUpdate)
                            {
                                // DriverSize is parsed with double.TryParse, using the current
                                // culture. If it cannot be parsed, the whole content item is
                                // dropped. For example, sources matching sizes "1000" and "2500"
                                // give FileSizeByte 3500 and two parts, so DownloadModel treats
                                // the product as split.
                                if (!double.TryParse(distributedProductInfoItem.DriverSize, out var driverSizeDouble))
                                {
                                    isValid = false;
                                    break;
                                }
                                productInfo.FileSizeByte += driverSizeDouble;
                                productInfo.DistributedProductInfoList.Add(distributedProductInfoItem);
                                // Only the first matching listing entry is used for each source.
                                break;
                            }
                        }
                        if (!isValid)
                        {
                            break;
                        }
                    }

                    // A content item is kept only if every size parsed and at least one source
                    // matched. Sources without a match are skipped, so a product can end up with
                    // fewer parts than sources.
                    if (isValid && productInfo.DistributedProductInfoList.Count > 0)
                    {
                        productInfoList.Add(productInfo);
                    }
                }
            }
            return productInfoList;
        }

        private async Task<WebInstallerUIConfig> GetWebInstallerInfo(WorkType workType, List<DistributedProductInfo> distributedProductInfoList, CancellationToken cancellationToken)
        {
            XmlDocumentModel xmlDocumentModel = new XmlDocumentModel();

            System.Xml.XmlDocument xmlDocument = null;
            LogHelper.Info($"WorkType {workType}");
            // Any other WorkType leaves xmlDocument null, and that null is passed on to
            // ReadXmlWebInstallerInfo.
            if (workType == WorkType.Download)
            {
                // The file is read from the application base directory. Errors from Load are not
                // caught in this class, so they reach the caller of GetProductInfoList.
                if (AppConstants.LoadUIConfigFile == true)
                {
                    //Load ui config.xml file
                    var xmlConfigFilePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, AppConstants.MivoTroUIConfigXML);
                    LogHelper.Debug($"Get From {xmlConfigFilePath}");
                    xmlDocument = new System.Xml.XmlDocument();
                    xmlDocument.Load(xmlConfigFilePath);
                }
                else
                {
                    // Dots become underscores, so a version such as "1.2" gives the key suffix
                    // "_1_2".
                    string appVersionFormat = AppInfo.SupportedUiConfigVersion.Replace('.', '_');
                    string keyNameForDriverUpdate;
                    if (String.IsNullOrEmpty(AppConstants.OptionValue))
                    {
                        keyNameForDriverUpdate = $"{AppConstants.RalmeDorUIConfig}_{appVersionFormat}";
                    }
                    else
                    {
                        // When OptionValue is set, its decrypted text is appended after "_x_". An
                        // empty decryption result returns null, which makes GetProductInfoList
                        // return null.
                        var decodedStringFromOptionValue = CryptoUtility.AesDecrypt(AppConstants.OptionValue);
                        if (String.IsNullOrEmpty(decodedStringFromOptionValue))
                        {
                            return null;
                        }
                        keyNameForDriverUpdate = $"{AppConstants.RalmeDorUIConfig}_{appVersionFormat}_x_{decodedStringFromOptionValue}";
                    }
                    // The result is null when no listing entry carries this key.
                    xmlDocument = await GetConfigFromServer(keyNameForDriverUpdate, distributedProductInfoList, cancellationToken);
                }

            }
            else if (workType == WorkType.SelfUpdate)
            {
                if (AppConstants.LoadUpdaterConfigFile == true)
                {
                    //Load updater config.xml file
                    var xmlConfigFilePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, AppConstants.MivoTroUpdaterConfigXML);
                    LogHelper.Debug($"Get From {xmlConfigFilePath}");
                    xmlDocument = new System.Xml.XmlDocument();
                    xmlDocument.Load(xmlConfigFilePath);
                }
                else
                {
                    //Download from Server
                    string appVersionFormat = AppInfo.SupportedUpdaterConfigVersion.Replace('.', '_');
                    var keyNameForDriverUpdate = $"{AppConstants.RalmeDorUpdaterConfig}_{appVersionFormat}";
                    xmlDocument = await GetConfigFromServer(keyNameForDriverUpdate, distributedProductInfoList, cancellationToken);
                }
            }
            // A null result from ReadXmlWebInstallerInfo is what GetProductInfoList treats as a
            // failed config.
            return xmlDocumentModel.ReadXmlWebInstallerInfo(xmlDocument);
        }

        /// <summary>
        /// Finds the first listing entry whose name equals the key and fetches the XML at that
        /// entry's DriverLocation. It returns null when there is no such entry.
        /// </summary>
        private async Task<System.Xml.XmlDocument> GetConfigFromServer(string keyNameForDriverUpdate, List<DistributedProductInfo> distributedProductInfoList, CancellationToken cancellationToken)
        {
            Uri uri = null;
            System.Xml.XmlDocument xmlDocument = null;
            foreach (var distributedProductInfoItem in distributedProductInfoList)
            {
                if (distributedProductInfoItem.NameForDriverUpdate == keyNameForDriverUpdate)
                {
                    uri = new Uri(distributedProductInfoItem.DriverLocation);
                    break;
                }
            }
            if (uri != null)
            {
                xmlDocument = await GetXMLFromServer(uri, cancellationToken);
            }
            return xmlDocument;
        }

        /// <summary>
        /// A non-success status returns an empty XmlDocument rather than null. A failed request,
        /// whose null response throws on the status check, or unreadable XML returns null.
        /// </summary>
        private async Task<System.Xml.XmlDocument> GetXMLFromServer(Uri uri, CancellationToken cancellationToken)
        {
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            try
            {
                using (var response = await HttpClientModel.GetInstance(AppConstants.SecondsTimeOutGetDistributedProductInfo).GetAsync(uri, cancellationToken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        // DTDs are prohibited, so a document that declares one throws during Load
                        // and yields null.
                        var xmlSettings = new System.Xml.XmlReaderSettings() { DtdProcessing = System.Xml.DtdProcessing.Prohibit };
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            using (var reader = System.Xml.XmlReader.Create(stream, xmlSettings))
                            {
                                xmlDocument.Load(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
                return null;
            }
            return xmlDocument;
        }
    }
}
