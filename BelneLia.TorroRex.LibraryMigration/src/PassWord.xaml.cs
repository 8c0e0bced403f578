/*
 * Asks for the password that unlocks the override in ModifyCustomLibrary; CanClose compares the
 * entry ordinally with a fixed string literal, shows an error and returns false on a mismatch.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Interaction logic for PassWord.xaml
    /// </summary>
    public partial class PassWord : UserControl, IValvariaGenericWindowContent
    {
        public PassWord()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
            // The comparison is ordinal and case-sensitive, so the entry must match exactly.
            if (!string.Equals(this.Password.Password,
                                "<manage-password>"))
            {
                Window window = VALVARIAUtility.GetParentByType(this, typeof(Window)) as Window;
                MessageBox.Show(VALVARIABasicScreensResource.ErrorPassword, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Control GetUI()
        {
            // The control is its own window content, placed by InputPassWord into a plain Window.
            return this;
        }
    }
}
