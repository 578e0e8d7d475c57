/*
 * One row in the product list, built from a Package and a Content configuration. The constructor
 * copies the selection, the category and the download-file data. ChangeUIText fills the
 * language-dependent texts and then the install-status text. Install status is worked out once,
 * for RC+ items only, by comparing the version with the installed RC+ versions, and is cached.
 * Every IsDownload change calls back into MainWindowViewModel to refresh the download count and
 * the radio buttons.
 */
using System.Collections.Generic;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using RalmeDor.Resources;
using RalmeDor.ViewModels.Commons;

namespace RalmeDor.ViewModels.Data
{
    public class ProductInfo : ViewModelBase
    {
        private enum InstallStatus
        {
            Unknown,
            Unsupported,
            Installed,
            New,
            Update
        }

        /// <summary>
        /// Fixed, unlocalized text shown for items that are not RC+.
        /// </summary>
        private const string c_unsupported = "-";
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly Package _packageConfig;
        private readonly Content _contentConfig;
        private string _productName = string.Empty;
        private bool? _isDownload = false;
        private string _installStatusText = string.Empty;
        /// <summary>
        /// Starts as Unknown, which means not yet computed; SetInstallStatus runs only while it is
        /// Unknown.
        /// </summary>
        private InstallStatus _installStatus;
        private string _description = string.Empty;

        public ProductInfo(MainWindowViewModel mainWindowViewModel, Package packageConfig, Content contentConfig)
        {
            _mainWindowViewModel = mainWindowViewModel;
            _packageConfig = packageConfig;
            _contentConfig = contentConfig;

            FileSizeByte = 0;

            // Goes through the property, so the main view model is notified even during
            // construction; this is why the owner is assigned first.
            IsDownload = _contentConfig.IsSelected;
            CategoryInfo = _contentConfig.CategoryInfo;
            // If there is no DownloadFileInfo, the path, file name and hash stay null.
            InstallerPath = _contentConfig.DownloadFileInfo?.InstallerPath;
            FileName = _contentConfig.DownloadFileInfo?.FileName;
            HashValue = _contentConfig.DownloadFileInfo?.HashValue;
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public double FileSizeByte { get; set; }

        public bool? IsDownload
        {
            get => _isDownload;
            set
            {
                _isDownload = value;
                OnPropertyChanged(nameof(IsDownload));
                // Each toggle refreshes the count, CanDownload and the radio-button state in the
                // main view model.
                _mainWindowViewModel.UpdateWindow();
                _mainWindowViewModel.UpdateRadioButton();
            }
        }

        public string InstallStatusText
        {
            get => _installStatusText;
            set
            {
                _installStatusText = value;
                OnPropertyChanged(nameof(InstallStatusText));
            }
        }

        public string Version { get; set; }

        public string InstallerPath { get; set; }

        public Content.Category CategoryInfo { get; set; }

        public string PackageName { get; set; }

        public string FileName { get; set; }

        public string HashValue { get; set; }

        /// <summary>
        /// UIに表示する説明文。未設定の場合は製品名。
        /// </summary>
        public string Description { get => _description; set {
                // Empty or null falls back to the current product name, for example name "A" with
                // description "" gives "A"; ChangeUIText therefore sets ProductName first.
                if (string.IsNullOrEmpty(value))
                {
                    _description = _productName;
                }
                else
                {
                    _description = value;
                }

                OnPropertyChanged(nameof(Description));
            } }

        /// <summary>
        /// UIに表示する文字列や、ローカライズが設定されている項目を更新します
        /// </summary>
        /// <param name="languageTag"></param>
        public void ChangeUIText(string languageTag)
        {
            // Version has to be set before SetInstallStatusText, because the status comparison
            // reads it.
            PackageName = _packageConfig.UiText.GetName(languageTag);
            Version = _contentConfig.UiText.GetVersion(languageTag);
            ProductName = _contentConfig.UiText.GetName(languageTag);
            Description = _contentConfig.UiText.GetDescription(languageTag);
            SetInstallStatusText();
        }

        private void SetInstallStatusText()
        {
            // Computed only once; later language changes translate the cached status again but
            // never re-check the installation.
            if (_installStatus == InstallStatus.Unknown)
            {
                SetInstallStatus();
            }

            switch (_installStatus)
            {
                case InstallStatus.Unsupported:
                    InstallStatusText = c_unsupported;
                    break;
                case InstallStatus.Installed:
                    InstallStatusText = MessageHelper.GetMessage(LocalizedStringKey.InstallStatusInstalled);
                    break;
                case InstallStatus.New:
                    InstallStatusText = MessageHelper.GetMessage(LocalizedStringKey.InstallStatusNew);
                    break;
                case InstallStatus.Update:
                    InstallStatusText = MessageHelper.GetMessage(LocalizedStringKey.InstallStatusUpdate);
                    break;
                default:
                    InstallStatusText = string.Empty;
                    break;
            }
        }

        private void SetInstallStatus()
        {
            // Only RC+ items get a real status; any other category is Unsupported.
            if (CategoryInfo == Content.Category.RCPlus)
            {
                bool isInstalled = false;

                // インストール済みRC+バージョンにダウンロードしようとしているRC+のバージョンと完全一致するものがあればインストール済みに設定
                foreach (string installedVersion in RCPlusHelper.InstalledRCPlusVersions)
                {
                    // Both sides are lowercased, so versions that differ only in letter case count
                    // as the same.
                    if (Version.ToLowerInvariant() == installedVersion.ToLowerInvariant())
                    {
                        LogHelper.Debug("The distributed version is already installed.");
                        isInstalled = true;
                        _installStatus = InstallStatus.Installed;
                        break;
                    }
                }

                // Reached only when no installed version matched exactly.
                if (!isInstalled)
                {
                    // インストール済みバージョンとダウンロードしようとしているバージョンを比較し、bの方が新しければTrueを返す
                    bool? greaterThanInstalledVersion =
                        InstallHelper.IsUpperVersion(Version, RCPlusHelper.GetInstalledRCPlusVersion());

                    // IsUpperVersion returns bool?: true gives Update, while false and null
                    // (cannot tell) both give New.
                    if (greaterThanInstalledVersion == true)
                    {
                        LogHelper.Debug("The latest version has been distributed.");
                        _installStatus = InstallStatus.Update;
                        return;
                    }

                    if (greaterThanInstalledVersion == false)
                    {
                        LogHelper.Debug("The latest version has not been distributed.");
                        _installStatus = InstallStatus.New;
                        return;
                    }

                    LogHelper.Debug("Not sure if the latest version has been distributed or not.");
                    _installStatus = InstallStatus.New;
                    return;
                }
            }
            else
            {
                _installStatus = InstallStatus.Unsupported;
            }
        }

        /// <summary>
        /// Starts empty and the list reference can't be replaced; only its contents can change.
        /// </summary>
        public List<DistributedProductInfo> DistributedProductInfoList { get; } = new List<DistributedProductInfo>();
    }
}
