/*
 * A dialog that offers a list of assay names and keeps the chosen name and an add-to-all-branches
 * flag as dependency properties. It closes with a true or false dialog result. A caller assigns
 * AssayNames before showing the window and reads SelectedAssayName and IsAddToAllBranches once
 * ShowDialog returns true.
 */
using System.Collections.Generic;
using System.Windows;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAPimsSetupAddAssayWindow.xaml
    /// </summary>
    public partial class VALVARIAPimsSetupAddAssayWindow : Window
    {
        /// <summary>
        /// AssayNames defaults to null until a caller assigns a list.
        /// </summary>
        public static readonly DependencyProperty AssayNamesProperty = DependencyProperty.Register(
            "AssayNames",
            typeof(List<string>),
            typeof(VALVARIAPimsSetupAddAssayWindow),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedAssayNameProperty = DependencyProperty.Register(
            "SelectedAssayName",
            typeof(string),
            typeof(VALVARIAPimsSetupAddAssayWindow),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The flag defaults to false unless it is set.
        /// </summary>
        public static readonly DependencyProperty IsAddToAllBranchesProperty = DependencyProperty.Register(
            "IsAddToAllBranches",
            typeof(bool),
            typeof(VALVARIAPimsSetupAddAssayWindow),
            new UIPropertyMetadata(false));

        public VALVARIAPimsSetupAddAssayWindow()
        {
            InitializeComponent();
            // Sets the help id through the attached property from VALVARIAHelpProvider.
            SetValue(VALVARIAHelpProvider.HelpIdProperty, "408");
        }

        public List<string> AssayNames
        {
            get => (List<string>)GetValue(AssayNamesProperty);
            set => SetValue(AssayNamesProperty, value);
        }

        public string SelectedAssayName
        {
            get => (string)GetValue(SelectedAssayNameProperty);
            set => SetValue(SelectedAssayNameProperty, value);
        }

        public bool IsAddToAllBranches
        {
            get => (bool)GetValue(IsAddToAllBranchesProperty);
            set => SetValue(IsAddToAllBranchesProperty, value);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set when the window was opened with ShowDialog, and true
            // becomes ShowDialog's return value.
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller the dialog was cancelled.
            DialogResult = false;
            Close();
        }
    }
}
