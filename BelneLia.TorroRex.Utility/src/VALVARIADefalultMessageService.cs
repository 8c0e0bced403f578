/*
 * Shows user messages in dialogs titled with the localized product name, either as standard WPF
 * message boxes or through the product's own message box window, whose result is translated to a
 * MessageBoxResult. All three methods are virtual and can be overridden.
 */
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIADefalultMessageService : IValvariaMessageService
    {
        /// <summary>
        /// Informational box with a single OK button and the asterisk icon.
        /// </summary>
        public virtual void HandleMessage(string message)
        {
            MessageBox.Show(message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public virtual MessageBoxResult HandleMessageWithMSStyle(string message, MessageBoxButton choice, MessageBoxImage choosenimage)
        {
            return MessageBox.Show(message, VALVARIAShellResource.Shell_ProductName, choice, choosenimage);
        }

        public virtual MessageBoxResult HandleMessageWithVALVARIAStyle(string message, VALVARIAMessageBoxWindowButton choice, VALVARIAMessageBoxWindowImage choosenimage)
        {
            // OK, Cancel, Yes and No map to the matching MessageBoxResult; any other window result
            // becomes None.
            var result = VALVARIAMessageBoxWindow.Show(message, VALVARIAShellResource.Shell_ProductName, choice, choosenimage);
            if (result == VALVARIAMessageBoxWindowResult.OK)
            {
                return MessageBoxResult.OK;
            }
            else if (result == VALVARIAMessageBoxWindowResult.Cancel)
            {
                return MessageBoxResult.Cancel;
            }
            else if (result == VALVARIAMessageBoxWindowResult.Yes)
            {
                return MessageBoxResult.Yes;
            }
            else if (result == VALVARIAMessageBoxWindowResult.No)
            {
                return MessageBoxResult.No;
            }
            return MessageBoxResult.None;
        }
    }
}
