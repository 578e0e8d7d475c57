/*
 * Reads and writes the application's XML files. The UI and self-update configuration files are
 * parsed into a WebInstallerUIConfig: root/package elements become Package objects, and their
 * content children become Content objects carrying localized text, one download file and its
 * dependent download sources. The download record file holds root/download elements, each with a
 * save date and content entries for downloaded packages. It is read into TemporaryFileInfo lists,
 * rewritten whole from such a list, or extended by merging in a newly built download element for
 * products not yet recorded. The reading methods report failure by returning null, and the public
 * save methods by returning false.
 */
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace RalmeDor.Models
{
    /// <summary>
    /// XML関連モデルクラス
    /// </summary>
    public class XmlDocumentModel
    {
        /// <summary>
        /// WEBインストーラー情報を取得する。
        /// </summary>
        /// <param name="workType">作業種別</param>
        /// <returns>WEBインストーラー情報。</returns>
        public WebInstallerUIConfig GetWebInstallerInfo(WorkType workType)
        {
            string filePath;
            // Only Download and SelfUpdate map to a file; any other WorkType returns null without
            // touching the disk. Both files are looked up in the application base directory, not
            // the current working directory.
            switch (workType)
            {
                case WorkType.Download:
                    filePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, AppConstants.MivoTroUIConfigXML);
                    break;
                case WorkType.SelfUpdate:
                    filePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, AppConstants.MivoTroUpdaterConfigXML);
                    break;
                default:
                    return null;
            }

            // Passing a path selects the private overload, which returns null both for a missing
            // file and for a load or parse error.
            return this.ReadXmlWebInstallerInfo(filePath);
        }

        /// <summary>
        /// 一時ファイル情報リストを取得する。
        /// </summary>
        /// <returns>一時ファイル情報リスト。</returns>
        public List<TemporaryFileInfo> GetTemporaryFileInfoList()
        {
            string tempDirectoryPath = FileHelper.GetTempDirectoryPath();

            // Creating the directory here means a first run finds it in place; the reader then
            // finds no record file and returns an empty list.
            if (!Directory.Exists(tempDirectoryPath))
            {
                Directory.CreateDirectory(tempDirectoryPath);
            }

            // Passes the directory, and the reader appends the Download_Info.xml file name itself.
            return this.ReadXmlTemporaryFileInfoList(tempDirectoryPath);
        }

        /// <summary>
        /// ダウンロード情報を保存する。
        /// </summary>
        /// <param name="distributedProductInfoList">ドライバー更新配信用製品情報リスト。</param>
        /// <param name="filePath">ファイルパス。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public bool SaveDownloadInfo(List<DistributedProductInfo> distributedProductInfoList, string filePath)
        {
            // Suppose three products are given and two are already downloaded: one new download
            // element holding one content entry is merged into the file. When all three are
            // downloaded, nothing is written and the result is still true. The merge loads the
            // existing file, so if no file exists at filePath the load throws and the method
            // returns false.
            try
            {
                // ドライバー更新配信用製品情報リストから"DL済み"の製品を除外する。
                List<DistributedProductInfo> notAlreadyDownloadedDistributedProductInfoList =
                    distributedProductInfoList.FindAll(x => (false == x.IsAlreadyDownloaded));

                // "DL済み"がすべての場合はすでにファイルに追加しているため何もしない。
                if (notAlreadyDownloadedDistributedProductInfoList.Count != 0)
                {
                    // ドライバー更新配信用製品情報リストから製品追加情報xmlオブジェクトを作成する。
                    XmlDocument xmlTemporaryFileInfo = this.CreateXmlTemporaryFileInfo(notAlreadyDownloadedDistributedProductInfoList);

                    // 製品追加情報ファイルにマージする。
                    this.MergeToXmlTemporaryFileInfo(xmlTemporaryFileInfo, filePath);
                }
            }
            catch (Exception e)
            {
                // Errors from building the element, such as a DriverLocation that is not an
                // absolute URI, and errors from loading or saving the file all end here. The merge
                // writes the file only at its very end, so an earlier failure leaves the file
                // unchanged.
                LogHelper.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ダウンロード情報を保存する。
        /// </summary>
        /// <param name="temporaryFileInfoList">一時ファイル情報リスト。</param>
        /// <param name="filePath">ファイルパス。</param>
        /// <returns>成功すれば<c>true</c>。</returns>
        public bool SaveDownloadInfo(List<TemporaryFileInfo> temporaryFileInfoList, string filePath)
        {
            try
            {
                // Builds the whole document first and then saves it over filePath in one step,
                // replacing any existing records. A TemporaryFileInfo without a SaveDate throws
                // while the document is being built, so nothing is written and the method returns
                // false.
                XmlDocument xml = this.CreateXmlTemporaryFileInfo(temporaryFileInfoList);
                xml.Save(filePath);
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// WEBインストーラー情報のXMLを読み込む
        /// </summary>
        /// <param name="xmlDocument">xmlドキュメント。</param>
        /// <returns>WEBインストーラー情報。</returns>
        public WebInstallerUIConfig ReadXmlWebInstallerInfo(XmlDocument xmlDocument)
        {
            WebInstallerUIConfig webInstallerUIConfig;
            try
            {
                webInstallerUIConfig = new WebInstallerUIConfig();
                // The path is relative to the document, so the top element must be named root;
                // package elements anywhere else are ignored.
                foreach (XmlNode packageNode in xmlDocument.SelectNodes(@"root/package"))
                {
                    // UI設定ファイルのpackage項目から製品情報を取得する。
                    Package package = new Package
                    {
                        Key = packageNode.Attributes[@"key"].InnerText,
                        UiText = this.GetUiText(packageNode),
                    };
                    // A content element falls back to defaults when optional attributes are
                    // missing. The whole read throws and returns null when a package lacks its key
                    // attribute, a data element lacks language, or a download or file element
                    // lacks its required attributes.
                    foreach (XmlNode contentNode in packageNode.SelectNodes(@"content"))
                    {
                        // UI設定ファイルのcontent項目からダウンロードファイル情報(ダウンロードボタン押下でDLするもの)を取得する。
                        Content content = new Content
                        {
                            CategoryInfo = this.GetCategory(contentNode),
                            IsSelected = this.GetIsSelected(contentNode),
                            UiText = this.GetUiText(contentNode),
                            DownloadFileInfo = this.GetDownloadFileInfo(contentNode),
                        };
                        // Sources are appended after the initializer to the list Content already
                        // creates, so DownloadSourceList is never null even when there are no
                        // download elements.
                        content.DownloadSourceList.AddRange(this.GetDownloadSourceList(contentNode));
                        package.ContentList.Add(content);
                    }

                    webInstallerUIConfig.PackageList.Add(package);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Any failure discards the partly built config, so callers never receive a
                // half-filled result.
                return null;
            }

            return webInstallerUIConfig;
        }

        /// <summary>
        /// WEBインストーラー情報のXMLを読み込む
        /// </summary>
        /// <param name="filePath">ファイルパス。</param>
        /// <returns>WEBインストーラー情報。</returns>
        private WebInstallerUIConfig ReadXmlWebInstallerInfo(string filePath)
        {
            // Stays null when the file does not exist, so null means either a missing file or a
            // failed read, while an existing file with no packages gives an empty config.
            WebInstallerUIConfig webInstallerUIConfig = null;
            try
            {
                if (File.Exists(filePath))
                {
                    webInstallerUIConfig = new WebInstallerUIConfig();
                    var xmlDocument = new XmlDocument();
                    // Load throws on malformed XML or an unreadable file, and the catch turns that
                    // into null.
                    xmlDocument.Load(filePath);
                    // Maps packages and contents exactly as the XmlDocument overload does.
                    foreach (XmlNode packageNode in xmlDocument.SelectNodes(@"root/package"))
                    {
                        // UI設定ファイルのpackage項目から製品情報を取得する。
                        Package package = new Package
                        {
                            Key = packageNode.Attributes[@"key"].InnerText,
                            UiText = this.GetUiText(packageNode),
                        };
                        foreach (XmlNode contentNode in packageNode.SelectNodes(@"content"))
                        {
                            // UI設定ファイルのcontent項目からダウンロードファイル情報(ダウンロードボタン押下でDLするもの)を取得する。
                            Content content = new Content
                            {
                                CategoryInfo = this.GetCategory(contentNode),
                                IsSelected = this.GetIsSelected(contentNode),
                                UiText = this.GetUiText(contentNode),
                                DownloadFileInfo = this.GetDownloadFileInfo(contentNode),
                            };
                            content.DownloadSourceList.AddRange(this.GetDownloadSourceList(contentNode));
                            package.ContentList.Add(content);
                        }

                        webInstallerUIConfig.PackageList.Add(package);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }

            return webInstallerUIConfig;
        }

        /// <summary>
        /// カテゴリをXML情報より取得する。
        /// </summary>
        /// <param name="contentNode">content項目xmlノード。</param>
        /// <returns>カテゴリ。</returns>
        private Content.Category GetCategory(XmlNode contentNode)
        {
            Content.Category category;
            // Compares the attribute case-insensitively; a missing attribute gives null through ?.
            // and falls to Other. For example, 'RC+' becomes RCPlus and 'Driver' becomes Other.
            switch (contentNode.Attributes[@"category"]?.InnerText.ToLowerInvariant())
            {
                case @"firmware":
                    category = Content.Category.Firmware;
                    break;
                case @"rc+":
                    category = Content.Category.RCPlus;
                    break;
                case @"tp4":
                    category = Content.Category.TP4;
                    break;
                default:
                    category = Content.Category.Other;
                    break;
            }

            return category;
        }

        /// <summary>
        /// 選択状態をXML情報より取得する。
        /// </summary>
        /// <param name="contentNode">content項目xmlノード。</param>
        /// <returns>選択状態。</returns>
        private bool GetIsSelected(XmlNode contentNode)
        {
            bool isSelected;
            // Only the text 'false', in any case, deselects. A missing attribute or any other
            // value, such as 'no' or '0', leaves the content selected.
            switch (contentNode.Attributes[@"isSelected"]?.InnerText.ToLowerInvariant())
            {
                case @"true":
                    isSelected = true;
                    break;
                case @"false":
                    isSelected = false;
                    break;
                default:
                    isSelected = true;
                    break;
            }

            return isSelected;
        }

        /// <summary>
        /// UIテキストをXML情報より取得する。
        /// </summary>
        /// <param name="xmlNode">xmlノード。</param>
        /// <returns>UIテキスト。</returns>
        private UiText GetUiText(XmlNode xmlNode)
        {
            UiText uiText = new UiText();
            // Processes the three paths in turn, and the path text itself decides which setter
            // receives each value.
            List<string> xpaths = new List<string>();
            xpaths.Add(@"ui_name/data");
            xpaths.Add(@"ui_version/data");
            xpaths.Add(@"ui_description/data");
            foreach (string xpath in xpaths)
            {
                foreach (XmlNode dataNode in xmlNode.SelectNodes(xpath))
                {
                    // The language attribute is required: a data element without it throws a
                    // NullReferenceException that aborts the whole configuration read.
                    string language = dataNode.Attributes[@"language"].InnerText;
                    string text = dataNode.InnerText;
                    // Empty or whitespace-only text is skipped, so a blank entry for a language
                    // lets the 'other' fallback or an empty string apply instead. For a repeated
                    // language the setters keep the first value, and their false result is ignored
                    // here.
                    if (null != text && !string.IsNullOrWhiteSpace(text))
                    {
                        if (xpath.Contains(@"ui_name"))
                        {
                            uiText.SetName(language, text);
                        }
                        else if (xpath.Contains(@"ui_version"))
                        {
                            uiText.SetVersion(language, text);
                        }
                        else if (xpath.Contains(@"ui_description"))
                        {
                            uiText.SetDescription(language, text);
                        }
                    }
                }
            }

            return uiText;
        }

        /// <summary>
        /// ダウンロードソースリストをXML情報より取得する。
        /// </summary>
        /// <param name="xmlNode">xmlノード。</param>
        /// <returns>ダウンロードソースリスト。</returns>
        private List<DownloadSource> GetDownloadSourceList(XmlNode xmlNode)
        {
            List<DownloadSource> downloadInfos = new List<DownloadSource>();
            foreach (XmlNode downloadNode in xmlNode.SelectNodes(@"download"))
            {
                DownloadSource downloadInfo = new DownloadSource();
                // Every download element needs both attributes; a missing one throws, while a
                // present but blank value only drops that one entry.
                string moduleName = downloadNode.Attributes[@"module_name"].InnerText;
                string nameForDriverUpdate = downloadNode.Attributes[@"name_for_driver_update"].InnerText;
                if (null != moduleName && !string.IsNullOrWhiteSpace(moduleName)
                    && null != nameForDriverUpdate && !string.IsNullOrWhiteSpace(nameForDriverUpdate))
                {
                    downloadInfo.ModuleName = moduleName;
                    downloadInfo.NameForDriverUpdate = nameForDriverUpdate;
                    downloadInfos.Add(downloadInfo);
                }
            }

            return downloadInfos;
        }

        /// <summary>
        /// ダウンロードファイル情報をXML情報より取得する。
        /// </summary>
        /// <param name="xmlNode">xmlノード。</param>
        /// <returns>ダウンロードファイル情報。</returns>
        private DownloadFileInfo GetDownloadFileInfo(XmlNode xmlNode)
        {
            List<DownloadFileInfo> downloadFileInfos = new List<DownloadFileInfo>();
            foreach (XmlNode fileNode in xmlNode.SelectNodes(@"file"))
            {
                DownloadFileInfo downloadFileInfo = new DownloadFileInfo();
                // file_name is required; installer_path and hash_value are optional and stay null
                // when absent.
                string fileName = fileNode.Attributes[@"file_name"].InnerText;
                string installerPath = fileNode.Attributes[@"installer_path"]?.InnerText;
                string hashValue = fileNode.Attributes[@"hash_value"]?.InnerText;
                if (null != fileName && !string.IsNullOrWhiteSpace(fileName))
                {
                    downloadFileInfo.FileName = fileName;
                    downloadFileInfo.InstallerPath = installerPath;
                    downloadFileInfo.HashValue = hashValue;
                    downloadFileInfos.Add(downloadFileInfo);
                }
            }

            // Only the first file element with a non-blank file_name is used and later ones are
            // dropped. With no such element, the content's DownloadFileInfo is null.
            if (downloadFileInfos.Count > 0)
            {
                return downloadFileInfos[0];
            }

            return null;
        }

        /// <summary>
        /// 一時ファイル情報のXMLを読み込む
        /// </summary>
        /// <param name="filePath">ファイルパス。</param>
        /// <returns>一時ファイル情報。</returns>
        private List<TemporaryFileInfo> ReadXmlTemporaryFileInfoList(string filePath)
        {
            // The argument is the directory, and the record file name is appended below. A missing
            // file returns this empty list while a read or parse failure returns null, so callers
            // must handle both.
            List<TemporaryFileInfo> temporaryFileInfoList = new List<TemporaryFileInfo>();

            // ファイル名を合わせる。
            filePath = Path.Combine(filePath, AppConstants.DownloadInfoXML);

            try
            {
                if (File.Exists(filePath))
                {
                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(filePath);
                    // ダウンロード情報を取得する。
                    foreach (XmlNode downloadNode in xmlDocument.SelectNodes(@"root/download"))
                    {
                        TemporaryFileInfo temporaryFileInfo = new TemporaryFileInfo();
                        DateTime saveDate;
                        // save_date is required but may be unparseable. Parsing uses the invariant
                        // culture and adjusts to UTC, so the 'Z'-suffixed time written by the
                        // create methods comes back as a UTC value. An unparseable date leaves
                        // SaveDate null.
                        if (DateTime.TryParse(downloadNode.Attributes[@"save_date"].InnerText, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out saveDate))
                        {
                            temporaryFileInfo.SaveDate = saveDate;
                        }

                        foreach (XmlNode contentNode in downloadNode.SelectNodes("content"))
                        {
                            DownloadedFile downloadedFile = new DownloadedFile
                            {
                                NameForDriverUpdate = contentNode.Attributes[@"name_for_driver_update"].InnerText,
                                DriverVersion = contentNode.Attributes[@"driver_version"].InnerText,
                                FileName = contentNode.Attributes[@"file_name"].InnerText,
                            };
                            // Parsed with the current culture, the same culture ToString uses when
                            // the size is written; an unparseable size leaves DriverSize at 0.
                            if (double.TryParse(contentNode.Attributes[@"driver_size"].InnerText, out double driverSize))
                            {
                                downloadedFile.DriverSize = driverSize;
                            }

                            temporaryFileInfo.DownloadedContentList.Add(downloadedFile);
                        }

                        temporaryFileInfoList.Add(temporaryFileInfo);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }

            return temporaryFileInfoList;
        }

        /// <summary>
        /// xmlオブジェクトを組み立てる。
        /// </summary>
        /// <param name="distributedProductInfoList">ドライバー更新配信用製品情報リスト。</param>
        /// <returns>製品追加情報xmlオブジェクト。</returns>
        private XmlDocument CreateXmlTemporaryFileInfo(List<DistributedProductInfo> distributedProductInfoList)
        {
            // The universal sortable pattern is the same in every culture (yyyy-MM-dd HH:mm:ssZ)
            // and is applied to the UTC time, which matches what the reader expects.
            string saveDate = DateTime.UtcNow.ToString(Thread.CurrentThread.CurrentCulture.DateTimeFormat.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture);
            XmlDocument xmlDocument = new XmlDocument();

            XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration(@"1.0", @"UTF-8", null);
            xmlDocument.AppendChild(xmlDeclaration);
            XmlElement rootNode = xmlDocument.CreateElement(@"root");
            xmlDocument.AppendChild(rootNode);
            XmlElement downloadNode = xmlDocument.CreateElement(@"download");
            // All products passed in one call share this single download element and its one save
            // date.
            downloadNode.SetAttribute(@"save_date", saveDate);
            downloadNode.SetAttribute(@"webinst_version", AppInfo.AppVersion);
            rootNode.AppendChild(downloadNode);
            foreach (DistributedProductInfo info in distributedProductInfoList)
            {
                XmlElement contentNode = xmlDocument.CreateElement(@"content");
                contentNode.SetAttribute(@"name_for_driver_update", info.NameForDriverUpdate);
                contentNode.SetAttribute(@"driver_version", info.DriverVersion);
                // For example, a location whose path ends in /drivers/pkg.exe stores file_name
                // 'pkg.exe'. A relative or malformed location throws UriFormatException and the
                // save fails.
                var uri = new Uri(info.DriverLocation);
                contentNode.SetAttribute(@"file_name", uri.Segments.Last());
                // The size string is copied exactly as received, without parsing.
                contentNode.SetAttribute(@"driver_size", info.DriverSize);
                downloadNode.AppendChild(contentNode);
            }

            return xmlDocument;
        }

        /// <summary>
        /// xmlオブジェクトを組み立てる。
        /// </summary>
        /// <param name="temporaryFileInfoList">一時ファイル情報リスト。</param>
        /// <returns>xmlドキュメント。</returns>
        private XmlDocument CreateXmlTemporaryFileInfo(List<TemporaryFileInfo> temporaryFileInfoList)
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration(@"1.0", @"UTF-8", null);
            xmlDocument.AppendChild(xmlDeclaration);
            XmlElement rootNode = xmlDocument.CreateElement(@"root");
            xmlDocument.AppendChild(rootNode);
            // Writes one download element per entry and keeps each entry's own save date; the
            // current time is not used here.
            foreach (TemporaryFileInfo temporaryFileInfo in temporaryFileInfoList)
            {
                XmlElement downloadNode = xmlDocument.CreateElement(@"download");
                // .Value throws InvalidOperationException when SaveDate is null, which is the case
                // for a record whose date could not be parsed on reading.
                downloadNode.SetAttribute(@"save_date", temporaryFileInfo.SaveDate.Value.ToString(Thread.CurrentThread.CurrentCulture.DateTimeFormat.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture));
                downloadNode.SetAttribute(@"webinst_version", AppInfo.AppVersion);
                rootNode.AppendChild(downloadNode);
                foreach (DownloadedFile downloadedFile in temporaryFileInfo.DownloadedContentList)
                {
                    XmlElement contentNode = xmlDocument.CreateElement(@"content");
                    contentNode.SetAttribute(@"name_for_driver_update", downloadedFile.NameForDriverUpdate);
                    contentNode.SetAttribute(@"driver_version", downloadedFile.DriverVersion);
                    contentNode.SetAttribute(@"file_name", downloadedFile.FileName);
                    // Written with the current culture, the same culture the reader parses with.
                    contentNode.SetAttribute(@"driver_size", downloadedFile.DriverSize.ToString());
                    downloadNode.AppendChild(contentNode);
                }
            }

            return xmlDocument;
        }

        /// <summary>
        /// 配信製品情報XMLにマージする。
        /// </summary>
        /// <param name="additionalInfo">手動追加分情報。</param>
        /// <param name="filePath">ファイルパス。</param>
        private void MergeToXmlTemporaryFileInfo(XmlDocument additionalInfo, string filePath)
        {
            // 既存XMLを取得する。
            XDocument outputXmlData = XDocument.Load(filePath);

            // 追加情報のルート要素を回収する。
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The existing file is loaded just above. The new XmlDocument is serialized into
                // memory so it can be reloaded as an XDocument and its elements moved across.
                additionalInfo.Save(memoryStream);
                memoryStream.Flush();
                // Rewinding is needed because Save leaves the position at the end; loading from
                // there would find no content and throw.
                memoryStream.Position = 0;

                XDocument xmlDataWithoutXmlLang = XDocument.Load(memoryStream);

                // Appends only the root's child download elements, after the existing ones, so
                // each merge adds one more download element and removes or deduplicates nothing
                // already in the file.
                outputXmlData.Root.Add(xmlDataWithoutXmlLang.Root.Elements());
                // Overwrites the file in place with the combined document.
                outputXmlData.Save(filePath);
            }
        }
    }
}
