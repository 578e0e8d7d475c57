/*
 * Entry point and startup for a single-instance WPF app. Main checks a named system-wide mutex and
 * exits quietly if another instance holds it; otherwise it builds the App, loads settings and runs
 * it, and any exception that escapes is logged as fatal and reported in an error box. On startup,
 * TLS is configured, old temporary files are removed and, when no option value is set, the
 * distributed product list is checked for a newer version. If the user agrees, MainWindow opens in
 * self-update mode; otherwise it opens in download mode.
 */
using System;
using System.Threading;
using System.Windows;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using RalmeDor.ViewModels.Commons;
using RalmeDor.Views;

namespace RalmeDor
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a static field so the owned mutex stays referenced, and so held, for the life of
        /// the process.
        /// </summary>
        private static Mutex s_mutex;
        [STAThread]
        public static void Main()
        {
            // The check runs before any App object exists, so a second instance leaves without
            // creating windows.
            if (IsAlreadyRun())
            {
                // 多重起動防止
                return;
            }

            try
            {
                // Settings are loaded after InitializeComponent and before Run, so code that runs
                // once Run starts sees the loaded values.
                App app = new App();
                app.InitializeComponent();

                // Load AppSettings.
                AppConstants.LoadAppSettings();

                // Run applcation.
                app.Run();
            }
            catch (Exception exp)
            {
                LogHelper.Fatal(exp);
                MessageHelper.ShowMessageBox(RalmeDor.Resources.LocalizedStringKey.MessageUnexpectedError, MessageHelper.MessageBoxType.Error);
            }
        }

        /// <summary>
        /// Being async void, any exception after the first await cannot reach the try/catch in
        /// Main.
        /// </summary>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            TlsHelper.SetSupportedTls();

            WorkType workType = WorkType.Download;
            TemporaryFileModel temporaryFileModel = new TemporaryFileModel();
            temporaryFileModel.RemoveOldTemporaryFiles();

            // The update prompt appears only when no option value was given. A null check result
            // (list unavailable or version unclear) counts the same as not outdated.
            if (string.IsNullOrEmpty(AppConstants.OptionValue))
            {
                bool? result = await this.IsOldVersion();
                if (result == true && MessageHelper.ShowMessageBox(RalmeDor.Resources.LocalizedStringKey.MessageToAskUpdate, MessageHelper.MessageBoxType.Question) == MessageBoxResult.Yes)
                {
                    workType = WorkType.SelfUpdate;
                }
            }

            MainWindow mainWindow = new MainWindow(workType);
            mainWindow.Show();
        }

        private static bool IsAlreadyRun()
        {
            bool result = false;
            string mutexName = string.Format("Global\\{0}", "MivoTro");
            s_mutex = new System.Threading.Mutex(false, mutexName);
            // A zero timeout returns at once; false means another process owns the mutex, so this
            // handle is closed and the instance is reported as already running.
            if (!s_mutex.WaitOne(0, false))
            {
                s_mutex.Close();
                s_mutex = null;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns null when the list is null or empty or has no entry with the expected name.
        /// Otherwise it returns the result of the first matching entry only, because every branch
        /// breaks.
        /// </summary>
        private async System.Threading.Tasks.Task<bool?> IsOldVersion()
        {
            bool? result = null;
            DistributedProductInfoModel model = new DistributedProductInfoModel();
            var list = await model.GetDistributedProductInfoList(CancellationToken.None);
            if (list == null || list.Count == 0)
            {
                return null;
            }
            foreach (var distribution in list)
            {
                if (distribution.NameForDriverUpdate == "RalmeDor")
                {
                    bool? judge = InstallHelper.IsUpperVersion(distribution.DriverVersion, AppInfo.AppVersion);
                    if (judge == true)
                    {
                        LogHelper.Debug("The latest version has been distributed.");
                        result = true;
                        break;
                    }
                    else if (judge == false)
                    {
                        LogHelper.Debug("The latest version has not been distributed.");
                        result = false;
                        break;
                    }
                    else
                    {
                        LogHelper.Debug("Not sure if the latest version has been distributed or not.");
                        result = null;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
