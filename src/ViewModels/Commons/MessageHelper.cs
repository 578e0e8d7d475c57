/*
 * Resolves localized message text and shows it in WPF message boxes. GetMessage reads the shared
 * ResourceDictionary when one is set. Otherwise it falls back to a UI-culture lookup, which
 * through GetResourceDictionary fills that shared dictionary for later calls. The two
 * ShowMessageBox overloads turn a box type into buttons and an icon, and use the RalmeDor key's
 * text as the caption.
 */
using System.Windows;
using RalmeDor.Resources;

namespace RalmeDor.ViewModels.Commons
{
    public class MessageHelper
    {
        public enum MessageBoxType
        {
            Infomation,
            Error,
            Question
        }

        /// <summary>
        /// Static and shared by the whole app; it is written by
        /// LocalizedStringHelper.GetResourceDictionary and read by GetMessage.
        /// </summary>
        public static ResourceDictionary ResourceDictionary { get; set; }

        public static string GetMessage(LocalizedStringKey key)
        {
            // On the first call the fallback lookup also sets ResourceDictionary, so later calls
            // take the direct path.
            if (ResourceDictionary == null)
            {
                return LocalizedStringHelper.GetLocalizedStringFromUI(key);
            }

            return LocalizedStringHelper.GetLocalizedString(ResourceDictionary, key);
        }

        public static MessageBoxResult ShowMessageBox(Window owner, LocalizedStringKey key, MessageBoxType type)
        {
            MessageBoxResult result = MessageBoxResult.None;
            // With no owner nothing is shown and the result is None, unlike the ownerless
            // overload, which always shows a box.
            if (owner == null)
            {
                return result;
            }

            // The owner is raised above other windows while the modal box is open, and reset once
            // MessageBox.Show returns.
            owner.Topmost = true; //アプリケーションを最前面へ

            switch (type)
            {
                case MessageBoxType.Infomation:
                    result = MessageBox.Show(owner, GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case MessageBoxType.Error:
                    result = MessageBox.Show(owner, GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case MessageBoxType.Question:
                    // Yes/No with No as the default button.
                    result = MessageBox.Show(owner, GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    break;
            }

            owner.Topmost = false; //解除

            return result;
        }

        /// <summary>
        /// Same type-to-button mapping as the owner overload, but the box has no owner window.
        /// </summary>
        public static MessageBoxResult ShowMessageBox(LocalizedStringKey key, MessageBoxType type)
        {
            MessageBoxResult result = MessageBoxResult.None;

            // A type value outside the three cases shows nothing and returns None.
            switch (type)
            {
                case MessageBoxType.Infomation:
                    result = MessageBox.Show(GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case MessageBoxType.Error:
                    result = MessageBox.Show(GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case MessageBoxType.Question:
                    result = MessageBox.Show(GetMessage(key), GetMessage(LocalizedStringKey.RalmeDor),
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    break;
            }

            return result;
        }
    }
}
