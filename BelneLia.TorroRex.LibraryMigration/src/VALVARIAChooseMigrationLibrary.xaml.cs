/*
 * A WPF dialog that forwards its button clicks as named commands to the ChooseGrid view model;
 * closing without a confirmed result runs a fallback command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.LibraryMigration {
    public partial class VALVARIAChooseMigrationLibrary : Window {
        public VALVARIAChooseMigrationLibrary() {
            InitializeComponent();
            Closed += VALVARIAChooseMigrationLibrary_Closed;
        }
        private void VALVARIAChooseMigrationLibrary_Closed(object sender, EventArgs e) {
            // A null or false result (Cancel, the title-bar close button, or any other close) runs
            // "CreateCustomizeDirectory".
            if (!DialogResult.HasValue || !DialogResult.Value) {
                ChooseGrid.ViewModel.RunCommand("CreateCustomizeDirectory", null);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            ChooseGrid.ViewModel.RunCommand("Migration", null);
            // This is set before Close so that the Closed handler sees true and skips the fallback
            // command.
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void PreviewButton_Click(object sender, RoutedEventArgs e) {
            // Unlike the other buttons, this leaves the dialog open.
            ChooseGrid.ViewModel.RunCommand("Preview", null);
        }
    }
}
