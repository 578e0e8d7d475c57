/*
 * View model of the main window. It holds every loaded product, the distinct package names, and
 * the products of the selected package, and from them works out the download count, whether
 * download is allowed, and the state of the two after-download radio buttons.
 * GetProductInfoListCommand loads the products and selects the first package. The SelectedPackage
 * setter rebuilds the lists, and the ExtractedProductInfoList setter then runs UpdateWindow and
 * UpdateRadioButton. UpdateWindow translates the products again, rebuilds the package names and
 * selects the package again by its stored index. In self-update mode, loading goes straight on to
 * the download dialog and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using static RalmeDor.Models.Data.Content;
using RalmeDor.Resources;
using RalmeDor.ViewModels.Commons;
using RalmeDor.ViewModels.Data;
using RalmeDor.Views;

namespace RalmeDor.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Owner of the message boxes and the progress dialog; it is closed after a self-update.
        /// </summary>
        private readonly MainWindow _owner;
        private readonly WorkType _workType;

        private string _selectedPackage = string.Empty;
        /// <summary>
        /// Remembered by position because package names are localized; after a language change
        /// UpdateWindow selects the same position under its new name.
        /// </summary>
        private int _selectedPackageNameListIndex;
        private string _selectedLanguageTag;
        private Dictionary<string, string> _languageTagDescriptionDict;
        private System.Collections.ObjectModel.ObservableCollection<string> _packageNameList = new System.Collections.ObjectModel.ObservableCollection<string>();
        private System.Collections.ObjectModel.ObservableCollection<ProductInfo> _extractedProductInfoList = new System.Collections.ObjectModel.ObservableCollection<ProductInfo>();
        private string _downloadNumberText = string.Empty;
        private bool _canDownload = true;
        private bool _isCheckedRadioButtonShowFilesAfterDownload = true;
        private bool _isCheckedRadioButtonInstallProductAfterDownload;
        private bool _isEnabledRadioButtonInstallProductAfterDownload = true;

        #endregion Variables

        #region コンストラクタ

        public MainWindowViewModel(MainWindow mainWindow, WorkType workType = WorkType.Download)
        {
            _owner = mainWindow;
            _workType = workType;

            // Has to come first: SelectedLanguageTag's getter calls GetSupportedLanguageTag, which
            // reads the dictionary built here. Its GetMessage calls can also set MessageHelper's
            // shared dictionary from the UI culture.
            SetLanguageList();

            // All three CanExecute methods return true, so the commands are always enabled.
            GetProductInfoListCommand = new RelayCommand(GetProductInfoListCommand_Execute, GetProductInfoListCommand_CanExecute);
            ShowDownloadProgressWindowCommand = new RelayCommand(ShowDownloadProgressWindowCommand_Execute, ShowDownloadProgressWindowCommand_CanExecute);
            ShutdownAppCommand = new RelayCommand(ShutdownAppCommand_Execute, ShutdownAppCommand_CanExecute);
        }

        #endregion コンストラクタ

        #region プロパティ

        public ICommand GetProductInfoListCommand { get; private set; }
        public ICommand ShowDownloadProgressWindowCommand { get; private set; }
        public ICommand ShutdownAppCommand { get; private set; }

        public string SelectedLanguageTag
        {
            get
            {
                // Worked out lazily from the UI culture on first read, with unsupported cultures
                // mapped to English.
                if (_selectedLanguageTag == null)
                {
                    _selectedLanguageTag = GetSupportedLanguageTag(System.Globalization.CultureInfo.CurrentUICulture);
                }

                return _selectedLanguageTag;
            }
            set
            {
                // Only stores the tag and notifies; resources and product texts change when
                // SetLanguage or UpdateWindow next runs.
                _selectedLanguageTag = value;
                base.OnPropertyChanged(nameof(SelectedLanguageTag));
            }
        }

        public Dictionary<string, string> LanguageTagDescriptionDict
        {
            get => _languageTagDescriptionDict;
            set
            {
                _languageTagDescriptionDict = value;
                OnPropertyChanged(nameof(LanguageTagDescriptionDict));
            }
        }

        public string SelectedPackage
        {
            get => _selectedPackage;
            set
            {
                // Stops re-entry: UpdateWindow assigns SelectedPackage on every run, and an
                // unchanged name returns here without reloading.
                if (_selectedPackage == value)
                {
                    return;
                }

                // The index is searched in the current PackageNameList, for example ["A","B"] with
                // "B" gives 1; a name not in the list keeps the old index.
                SetSelectedPackageNameListIndex(value);
                _selectedPackage = value;
                OnPropertyChanged(nameof(SelectedPackage));
                // Rebuilds the lists; the ExtractedProductInfoList setter then calls UpdateWindow,
                // which sets the same name again and stops at the guard.
                LoadPackageList();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> PackageNameList
        {
            get => _packageNameList;
            set
            {
                _packageNameList = value;
                base.OnPropertyChanged(nameof(PackageNameList));
            }
        }

        /// <summary>
        /// Plain property with no change notification; it is replaced once loading finishes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ProductInfo> ProductInfoList { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<ProductInfo> ExtractedProductInfoList
        {
            get => _extractedProductInfoList;
            set
            {
                _extractedProductInfoList = value;
                base.OnPropertyChanged(nameof(ExtractedProductInfoList));
                // ProductInfoクラスにてExtractedProductInfoListから設定する項目を設定するのでUIの更新タイミングはここ
                UpdateWindow();
                UpdateRadioButton();
            }
        }

        public string DownloadNumberText
        {
            get => _downloadNumberText;
            set
            {
                _downloadNumberText = value;
                base.OnPropertyChanged(nameof(DownloadNumberText));
            }
        }

        public bool CanDownload
        {
            get => _canDownload;
            set
            {
                _canDownload = value;
                base.OnPropertyChanged(nameof(CanDownload));
            }
        }

        public bool IsCheckedRadioButtonShowFilesAfterDownload
        {
            get => _isCheckedRadioButtonShowFilesAfterDownload;
            set
            {
                // Checking one option unchecks the other; setting false leaves the other alone, so
                // the two setters never call each other endlessly.
                _isCheckedRadioButtonShowFilesAfterDownload = value; base.OnPropertyChanged(nameof(IsCheckedRadioButtonShowFilesAfterDownload));
                if (value)
                {
                    IsCheckedRadioButtonInstallProductAfterDownload = false;
                }
            }
        }

        public bool IsCheckedRadioButtonInstallProductAfterDownload
        {
            get => _isCheckedRadioButtonInstallProductAfterDownload;
            set
            {
                // Mirror of the setter above, keeping the two options exclusive.
                _isCheckedRadioButtonInstallProductAfterDownload = value; base.OnPropertyChanged(nameof(IsCheckedRadioButtonInstallProductAfterDownload));
                if (value)
                {
                    IsCheckedRadioButtonShowFilesAfterDownload = false;
                }
            }
        }

        public bool IsEnabledRadioButtonInstallProductAfterDownload
        {
            get => _isEnabledRadioButtonInstallProductAfterDownload;
            set { _isEnabledRadioButtonInstallProductAfterDownload = value; base.OnPropertyChanged(nameof(IsEnabledRadioButtonInstallProductAfterDownload)); }
        }

        #endregion プロパティ

        #region パブリックメソッド

        public void SetLanguage(ResourceDictionary stringResource)
        {
            //ローカリゼーションリソースを設定
            ResourceDictionary resourceDictionary = LocalizedStringHelper.GetResourceDictionary(SelectedLanguageTag);
            // Each call appends another dictionary; WPF searches merged dictionaries from the last
            // one added, so the newest language wins.
            stringResource.MergedDictionaries.Add(resourceDictionary);

            // Re-localizes the products and the download-count text for the new language.
            UpdateWindow();
        }

        /// <summary>
        /// コンボボックスやダウンロードの数、各パッケージのダウンロード情報の更新を行います
        /// </summary>
        public void UpdateWindow()
        {
            // Counts only extracted items whose IsDownload is true; for true, false and null the
            // count is 1, so CanDownload becomes true.
            int downloads = 0;
            if (ExtractedProductInfoList != null)
            {
                foreach (ProductInfo extractedProductInfo in ExtractedProductInfoList)
                {
                    if (extractedProductInfo.IsDownload == true)
                    {
                        downloads++;
                    }
                }
            }

            // The count is placed where the localized format string puts its first argument.
            DownloadNumberText = string.Format(MessageHelper.GetMessage(LocalizedStringKey.DownloadItems), downloads.ToString());

            if (downloads == 0)
            {
                CanDownload = false;
            }
            else
            {
                CanDownload = true;
            }

            // Null until the first load completes, so the package part is skipped before then.
            if (ProductInfoList != null)
            {
                System.Collections.ObjectModel.ObservableCollection<string> packageList = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (ProductInfo productInfo in ProductInfoList)
                {
                    // Re-localized before PackageName is read, so the rebuilt list holds names in
                    // the current language; duplicates keep their first-seen order.
                    productInfo?.ChangeUIText(_selectedLanguageTag);
                    if (packageList.Any(x => x == productInfo.PackageName))
                    {
                        continue;
                    }

                    packageList.Add(productInfo.PackageName);
                }

                // Selecting again by index keeps the user's position; a new name triggers
                // LoadPackageList through the setter.
                PackageNameList = packageList;
                if (_selectedPackageNameListIndex >= 0 && PackageNameList.Count > _selectedPackageNameListIndex)
                {
                    SelectedPackage = PackageNameList[_selectedPackageNameListIndex];
                }
            }
        }

        /// <summary>
        /// ダウンロードするファイルの状態によってラジオボタンの状態を変更します
        /// </summary>
        public void UpdateRadioButton()
        {
            // Looks only for whether any extracted item is RC+. If exactly one RC+ item is
            // checked, installing is offered. With zero or two or more checked, the view falls
            // back to showing files and installing is disabled. With no RC+ item, nothing changes.
            foreach (ProductInfo productInformation in ExtractedProductInfoList)
            {
                if (productInformation.CategoryInfo == Category.RCPlus)
                {
                    if (ExtractedProductInfoList.Count(x => x.IsDownload.Value && x.CategoryInfo == Category.RCPlus) ==
                        1)
                    {
                        IsEnabledRadioButtonInstallProductAfterDownload = true;
                    }
                    else
                    {
                        IsCheckedRadioButtonShowFilesAfterDownload = true;
                        IsEnabledRadioButtonInstallProductAfterDownload = false;
                    }

                    break;
                }
            }
        }

        #endregion パブリックメソッド

        #region プライベートメソッド

        private async void GetProductInfoListCommand_Execute()
        {
            // RCPlusとFirmwareをダウンロードし解凍し、parameters.jsonからCategoryがRCPlusとFirmwareのデータを抜き出しProductInfoクラスに変換する
            ProductInfoModel productInfoModel = new ProductInfoModel(_workType, SelectedLanguageTag);
            // Shares the instance's cancellation source with the load.
            List<ProductInfo> productInfoList = await productInfoModel.GetProductInfoList(this, _cancellationTokenSource);

            // Null is treated as a network failure: an error box is shown and the application
            // shuts down.
            if (productInfoList == null)
            {
                MessageHelper.ShowMessageBox(_owner, LocalizedStringKey.MessageNetworkError,
                    MessageHelper.MessageBoxType.Error);
                Application.Current.Shutdown();
                return;
            }

            ProductInfoList = new System.Collections.ObjectModel.ObservableCollection<ProductInfo>(productInfoList);
            if (ProductInfoList != null && ProductInfoList.Count > 0)
            {
                // Selecting the first product's package builds the package and extracted lists
                // through the setter.
                SelectedPackage = ProductInfoList[0].PackageName;
            }

            // Self-update: selects the install option and runs the download command, whose modal
            // dialog blocks until it closes, then closes the main window.
            if (_workType == WorkType.SelfUpdate)
            {
                IsCheckedRadioButtonInstallProductAfterDownload = true;
                ShowDownloadProgressWindowCommand.Execute(this);
                _owner.Close();
            }
        }

        private bool GetProductInfoListCommand_CanExecute()
        {
            return true;
        }

        private void ShowDownloadProgressWindowCommand_Execute()
        {
            // Asks the user when the selected package has both firmware and RC+ items but only one
            // kind is checked; any answer other than Yes cancels.
            if (RecommendToDownloadRCPlusAndFirmware())
            {
                MessageBoxResult messageResult = MessageHelper.ShowMessageBox(_owner, LocalizedStringKey.MessageToRecommendDownloadingAllProducts, MessageHelper.MessageBoxType.Question);
                if (messageResult != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // 新しい画面(進捗・製品インストール・終了)
            DownloadProgressWindow downloadProgressWindow = new DownloadProgressWindow(_owner, this, _workType);
            // Modal; returns once the progress window closes.
            downloadProgressWindow.ShowDialog();
        }

        private bool ShowDownloadProgressWindowCommand_CanExecute()
        {
            return true;
        }

        private void ShutdownAppCommand_Execute()
        {
            Application.Current.Shutdown();
        }

        private bool ShutdownAppCommand_CanExecute()
        {
            return true;
        }

        private void SetLanguageList()
        {
            LanguageTagDescriptionDict =
                new Dictionary<string, string>
                {
                    { AppInfo.SupportedLanguageTag.English, MessageHelper.GetMessage(LocalizedStringKey.English) },
                    { AppInfo.SupportedLanguageTag.German, MessageHelper.GetMessage(LocalizedStringKey.German) },
                    { AppInfo.SupportedLanguageTag.Spanish, MessageHelper.GetMessage(LocalizedStringKey.Spanish) },
                    { AppInfo.SupportedLanguageTag.French, MessageHelper.GetMessage(LocalizedStringKey.French) },
                    { AppInfo.SupportedLanguageTag.Japanese, MessageHelper.GetMessage(LocalizedStringKey.Japanese) },
                    { AppInfo.SupportedLanguageTag.TraditionalChinese, MessageHelper.GetMessage(LocalizedStringKey.TraditionalChinese) },
                    { AppInfo.SupportedLanguageTag.SimplifiedChinese, MessageHelper.GetMessage(LocalizedStringKey.SimplifiedChinese) },
                };
        }

        /// <summary>
        /// Tags not in the language dictionary become English, so the dictionary must already
        /// exist.
        /// </summary>
        private string GetSupportedLanguageTag(System.Globalization.CultureInfo culture)
        {
            string languageTag = WindowsInfoHelper.GetLanguageTagFromSupportedLanguageTag(culture);

            // 現在のシステムロケールが対応する言語設定にない場合は英語にする
            if (!_languageTagDescriptionDict.ContainsKey(languageTag))
            {
                return AppInfo.SupportedLanguageTag.English;
            }

            return languageTag;
        }

        /// <summary>
        /// ダウンロードする製品の情報を再読み込みします
        /// </summary>
        private void LoadPackageList()
        {
            // Nothing to extract before products are loaded.
            if (ProductInfoList == null || ProductInfoList.Count == 0)
            {
                return;
            }

            System.Collections.ObjectModel.ObservableCollection<string> packageNameList =
                new System.Collections.ObjectModel.ObservableCollection<string>();
            System.Collections.ObjectModel.ObservableCollection<ProductInfo> extractedProductInfoList =
                new System.Collections.ObjectModel.ObservableCollection<ProductInfo>();
            foreach (ProductInfo info in ProductInfoList)
            {
                // Package names stay distinct in first-seen order, while the extracted list keeps
                // only the selected package's products.
                if (!packageNameList.Any(x => x == info.PackageName))
                {
                    packageNameList.Add(info.PackageName);
                }

                if (info.PackageName == SelectedPackage)
                {
                    extractedProductInfoList.Add(info);
                }
            }

            PackageNameList = packageNameList;
            // This assignment fires UpdateWindow and UpdateRadioButton through the setter.
            ExtractedProductInfoList = extractedProductInfoList;
        }

        /// <summary>
        /// ユーザーに対しRCPlusとファームウェアを推奨する場合はtrue
        /// </summary>
        /// <returns></returns>
        private bool RecommendToDownloadRCPlusAndFirmware()
        {
            bool recommendDownloadRCPlusAndFirmware = false;

            bool hasFirmware =
                ExtractedProductInfoList.Any(x => x.CategoryInfo == Category.Firmware);
            bool hasRcPlus =
                ExtractedProductInfoList.Any(x => x.CategoryInfo == Category.RCPlus);

            // If either category is absent from the selected package, nothing is recommended.
            if (hasFirmware && hasRcPlus)
            {
                bool firmware = ExtractedProductInfoList.Any(x => x.IsDownload.Value && x.CategoryInfo == Category.Firmware);
                bool rcPlus = ExtractedProductInfoList.Any(x => x.IsDownload.Value && x.CategoryInfo == Category.RCPlus);
                // True only when exactly one kind is checked, for example firmware checked and RC+
                // unchecked; both checked or neither checked gives false.
                if (rcPlus != firmware)
                {
                    recommendDownloadRCPlusAndFirmware = true;
                }
            }

            return recommendDownloadRCPlusAndFirmware;
        }

        private void SetSelectedPackageNameListIndex(string selectedPackageName)
        {
            // Linear search for the first equal name; if none matches, the previous index is kept.
            for (int i = 0; i < PackageNameList.Count; i++)
            {
                if (PackageNameList[i] == selectedPackageName)
                {
                    _selectedPackageNameListIndex = i;
                    break;
                }
            }
        }

        #endregion プライベートメソッド
    }
}
