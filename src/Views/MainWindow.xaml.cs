/*
 * Main window of the app. It takes a work type that decides whether it stays hidden (self-update)
 * and passes that type to its view model. After rendering, it asks the view model to fetch the
 * product info list. It also guards a hidden context menu on SpecificKeyBlock that shows only
 * while Ctrl, Alt and Shift are all held. Once that menu's item has revealed the package combo
 * box, the menu stays hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalmeDor.ViewModels;
using RalmeDor.Models.Commons;

namespace RalmeDor.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        readonly MainWindowViewModel _mainWindowViewModel;
        readonly WorkType _workType;

        public MainWindow(WorkType workType = WorkType.Download)
        {
            InitializeComponent();
            _workType = workType;
            if (_workType == WorkType.SelfUpdate)
            {
                // In self-update mode the window is hidden, and work proceeds through the view
                // model without the main UI showing.
                Visibility = Visibility.Hidden;
            }
            _mainWindowViewModel = new MainWindowViewModel(this, workType);
            DataContext = _mainWindowViewModel;
        }

        private void MainUI_ContentRendered(object sender, EventArgs e)
        {
            // Fetching waits until content has rendered, so the window is on screen before the
            // list is requested.
            _mainWindowViewModel.GetProductInfoListCommand.Execute(this);
        }

        private void MainUI_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press without all three of Ctrl, Alt and Shift hides the menu again, so it
            // cannot stay visible by accident.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control
                || (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt
                || (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                // Hide context menu.
                SpecificKeyBlock.ContextMenu.Visibility = Visibility.Hidden;
            }
        }

        private void CultureComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The window's own Resources are passed in so the language switch updates the
            // dictionary that later dialogs share.
            _mainWindowViewModel.SetLanguage(this.Resources);
        }

        private void SpecificKeyBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetVisibilitySpecificKeyBlockContextMenu();
        }

        private void SpecificKeyBlock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetVisibilitySpecificKeyBlockContextMenu();
        }

        private void ShowOtherVerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Revealing the combo box is one-way here. Afterwards,
            // SetVisibilitySpecificKeyBlockContextMenu always hides the menu.
            PackageComboBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Control the visibility of a context menu.
        /// </summary>
        private void SetVisibilitySpecificKeyBlockContextMenu()
        {
            // This check comes first, so the modifier keys no longer matter once the combo box is
            // visible.
            if (PackageComboBox.Visibility == Visibility.Visible)
            {
                // Hide if the combobox for PackageName displayed.
                SpecificKeyBlock.ContextMenu.Visibility = Visibility.Hidden;
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // 'Ctrl + Alt + Shift' only: Show.
                SpecificKeyBlock.ContextMenu.Visibility = Visibility.Visible;
            }
            else
            {
                // Others: Hide.
                SpecificKeyBlock.ContextMenu.Visibility = Visibility.Hidden;
            }
        }
    }
}
