/*
 * Drives the download progress window: it downloads the products checked in the main window into
 * the download folder and shows progress. It then reports an error, opens the folder, or starts
 * the installers and exits the application. Progress flows from DownloadModel through a Progress
 * callback into two bound properties, and the cancel command signals the same cancellation source
 * that the download receives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using RalmeDor.Models.Data;
using RalmeDor.Resources;
using RalmeDor.ViewModels.Commons;
using RalmeDor.ViewModels.Data;
using RalmeDor.Views;

namespace RalmeDor.ViewModels
{
    public class DownloadProgressWindowViewModel : ViewModelBase
    {
        #region Variables

        private readonly DownloadProgressWindow _owner;
        private readonly MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// A self-update always ends by starting the installers and shutting down, whatever
        /// download-end option is selected in the main window.
        /// </summary>
        private readonly WorkType _workType;

        private double _progressValue;
        private string _progressText = string.Empty;

        #endregion Variables

        #region コンストラクタ

        public DownloadProgressWindowViewModel(DownloadProgressWindow downloadProgressWindow, MainWindowViewModel mainWindowViewModel, WorkType workType)
        {
            _owner = downloadProgressWindow;
            _mainWindowViewModel = mainWindowViewModel;
            _workType = workType;

            DownloadCommand = new RelayCommand(DownloadCommand_Execute, DownloadCommand_CanExecute);
            CancelCommand = new RelayCommand(CancelCommand_Execute, CancelCommand_CanExecute);
        }

        #endregion コンストラクタ

        #region プロパティ

        public ICommand DownloadCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// プログレスバーの値（進捗率）。
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        /// <summary>
        /// プログレスバーの下に表示するダウンロード済みサイズ。
        /// </summary>
        public string ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                OnPropertyChanged(nameof(ProgressText));
            }
        }

        #endregion プロパティ

        #region プライベートメソッド

        /// <summary>
        /// チェックされた製品をダウンロードし、完了後にフォルダを開くかインストーラーを起動します
        /// </summary>
        private async void DownloadCommand_Execute()
        {
            List<ProductInfo> productInfoList = _mainWindowViewModel.ExtractedProductInfoList.Where(x => x.IsDownload == true).ToList();
            // One combined byte total for the whole batch is passed to Download along with the
            // progress reporter.
            double allFileTotalBytes = productInfoList.Sum(x => x.FileSizeByte);
            string directoryPath = FileHelper.GetDownloadDirectoryPath();
            // Progress<T> captures the context it is created on, so when this runs on the UI
            // thread the reports update the bound properties there.
            var progress = new Progress<DownloadProgressInfo>(info =>
            {
                ProgressValue = info.PercentageValue;
                ProgressText = info.Message;
            });

            DownloadModel downloadModel = new DownloadModel();
            List<string> downloadedFilePathList = await downloadModel.Download(productInfoList, directoryPath, progress, allFileTotalBytes, _cancellationTokenSource);

            // The outcome is checked in a fixed order: a network error wins over a hash error, and
            // either message is shown even when cancellation was also requested.
            if (downloadModel.HasNwError)
            {
                MessageHelper.ShowMessageBox(_owner, LocalizedStringKey.MessageNetworkError, MessageHelper.MessageBoxType.Error);
            }
            else if (downloadModel.HasHashValueError)
            {
                MessageHelper.ShowMessageBox(_owner, LocalizedStringKey.MessageHashValueError, MessageHelper.MessageBoxType.Error);
            }
            else if (_cancellationTokenSource.IsCancellationRequested)
            {
                // キャンセル時は画面がすでに閉じられている。
                return;
            }
            else if (_workType == WorkType.SelfUpdate || _mainWindowViewModel.IsCheckedRadioButtonInstallProductAfterDownload)
            {
                foreach (string filePath in downloadedFilePathList)
                {
                    // Each downloaded file is matched to its product by file name; with no match
                    // the installer path is null, and the file itself is started.
                    ProductInfo productInfo = productInfoList.FirstOrDefault(x => x.FileName == Path.GetFileName(filePath));
                    InstallHelper.StartInstaller(filePath, productInfo?.InstallerPath);
                }

                // The application exits right after starting the installers, so the window is not
                // closed separately here.
                Application.Current.Shutdown();
                return;
            }
            else if (_mainWindowViewModel.IsCheckedRadioButtonShowFilesAfterDownload)
            {
                Process.Start(directoryPath);
            }

            // Reached after an error message, after opening the folder, or when neither install
            // nor show-folder is chosen.
            _owner.Close();
        }

        private bool DownloadCommand_CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Cancelling only signals the token shared with the running download;
        /// DownloadCommand_Execute checks it after the await, unless an error flag was set first.
        /// </summary>
        private void CancelCommand_Execute()
        {
            // 中断した分割ファイルはDownloadModelが再開用に記録する。
            _cancellationTokenSource.Cancel();
        }

        private bool CancelCommand_CanExecute()
        {
            return true;
        }

        #endregion プライベートメソッド
    }
}
