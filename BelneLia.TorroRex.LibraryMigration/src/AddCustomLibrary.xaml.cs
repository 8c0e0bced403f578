/*
 * Lets the user enter a name and a file location for a new custom library. A Browse button picks
 * the location with either a save or an open dialog, depending on IsOpen. Every edit of either
 * text box re-queries ButtonCommand, which is enabled only while both boxes hold text. CanClose is
 * the final check the hosting window can call: it rejects a name or file path that a library in
 * VALVARIALibraryConfiguration already uses.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// AddCustomLibrary.xaml 的交互逻辑
    /// </summary>
    public partial class AddCustomLibrary : UserControl, IValvariaGenericWindowContent
    {
        public AddCustomLibrary()
        {
            InitializeComponent();
            // ButtonCommand must exist before the TextChanged handlers are attached, because each
            // handler calls RaiseCanExecuteChanged on it.
            InitializeCommand();

            this.LibraryName.TextChanged += LibraryName_TextChanged;
            this.Location.TextChanged += Location_TextChanged;
        }

        private void Location_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ButtonCommand.RaiseCanExecuteChanged();
        }

        private void LibraryName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ButtonCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Checks each configured library in turn and stops at the first clash, showing a message
        /// and returning false. An empty library list returns true. For each library the name is
        /// tested before the location.
        /// </summary>
        public bool CanClose()
        {
            //check library name local name location not define
            foreach (var item in VALVARIALibraryConfiguration.Libraries)
            {
                // The name comparison is ordinal and case-sensitive, so "Crude" and "crude" are
                // not treated as duplicates.
                if (string.Equals(this.LibraryName.Text, item.Name))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageDuplicateLibraryName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                    return false;
                }

                // Libraries lacking a path or a file name are skipped for the location check only;
                // their names were still compared above.
                if (!string.IsNullOrEmpty(item.FilePath) && !string.IsNullOrEmpty(item.FileName))
                {
                    // Case-insensitive: FilePath "C:\Libs" with FileName "Crude" gives
                    // "C:\Libs\Crude.aal", which also clashes with "c:\libs\CRUDE.AAL".
                    if (string.Equals(this.Location.Text, Path.Combine(item.FilePath,item.FileName+".aal"), StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.MessageDuplicateFileName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                        return false;
                    }
                }
            }
            return true;
        }

        public Control GetUI()
        {
            return this;
        }

        public bool IsOpen { get; set; }

        private void ButtonBrowser_Click(object sender, RoutedEventArgs e)
        {
            // When IsOpen is false, a save dialog with overwrite prompting off chooses where a new
            // file goes; otherwise an open dialog picks an existing file. Cancelling either dialog
            // leaves Location unchanged.
            if (!this.IsOpen)
            {
                var saveFileDialog = new SaveFileDialog {DefaultExt = @"aal", Filter = @"Contoso Assay Management Library|*.aal", RestoreDirectory = true, OverwritePrompt = false};
                // The current Location text becomes the starting directory, even though after an
                // earlier browse it holds a full file path.
                if (!string.IsNullOrEmpty(this.Location.Text))
                    saveFileDialog.InitialDirectory = this.Location.Text;
                var ret = saveFileDialog.ShowDialog();
                if (ret.HasValue && ret.Value)
                    this.Location.Text = saveFileDialog.FileName;
            }
            else
            {
                var openFileDialog = new OpenFileDialog { DefaultExt = @"aal", Filter = @"Contoso Assay Management Library|*.aal", RestoreDirectory = true };
                if (!string.IsNullOrEmpty(this.Location.Text))
                    openFileDialog.InitialDirectory = this.Location.Text;
                var ret = openFileDialog.ShowDialog();
                if (ret.HasValue && ret.Value)
                    this.Location.Text = openFileDialog.FileName;
            }

        }

        public void InitializeCommand()
        {
            this.ButtonCommand = new DelegateCommand<object>(this.ExecuteButtonCommand, this.CanExecuteButtonCommand);
        }

        #region public property
        public DelegateCommand<object> ButtonCommand { get; set; }
        #endregion

        #region private method
        private void ExecuteButtonCommand(Object args)
        {
        }
        private bool CanExecuteButtonCommand(Object args)
        {
            // Text made only of whitespace counts as filled in here.
            if (string.IsNullOrEmpty(this.LibraryName.Text) || string.IsNullOrEmpty(this.Location.Text))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
