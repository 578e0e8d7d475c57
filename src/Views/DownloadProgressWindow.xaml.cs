/*
 * Progress dialog owned by the main window. It starts the view model's download once its content
 * has rendered and runs the cancel command whenever it closes, so closing by any route goes
 * through cancellation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RalmeDor.Models.Commons;
using RalmeDor.ViewModels;

namespace RalmeDor.Views
{
    /// <summary>
    /// Interaction logic for DownloadProgressWindow.xaml
    /// </summary>
    public partial class DownloadProgressWindow : Window
    {
        readonly DownloadProgressWindowViewModel _downloadProgressWindowViewModel;

        public DownloadProgressWindow(MainWindow mainWindow, MainWindowViewModel mainWindowViewModel, WorkType workType = WorkType.Download)
        {
            InitializeComponent();
            this.Owner = mainWindow;
            _downloadProgressWindowViewModel = new DownloadProgressWindowViewModel(this, mainWindowViewModel, workType);
            DataContext = _downloadProgressWindowViewModel;
            // Sharing the main window's resource dictionary lets this dialog show the language
            // currently selected there.
            Resources = mainWindow.Resources;
        }

        private void DownloadUI_ContentRendered(object sender, EventArgs e)
        {
            _downloadProgressWindowViewModel.DownloadCommand.Execute(this);
        }

        private void DownloadUI_Closing(object sender, CancelEventArgs e)
        {
            // This runs on every close, including one that follows a finished download.
            _downloadProgressWindowViewModel.CancelCommand.Execute(this);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The button only closes the window; cancellation happens in the Closing handler.
            this.Close();
        }
    }
}
