/*
 * Validates edits in a grid bound to its view model's Table, accepting blanks and non-negative
 * numbers only. The constructor binds the grid, disables the column chooser and record filtering,
 * and hooks the validation handler, and OnViewModelChanged builds the new view model's data.
 * Unlike the buy table, every column gets the same check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    internal class VALVARIAPimsCrdDistlTableGridControl : VALVARIACompositeEditorControl
    {
        private string MessgeInvalidInput
        {
            get
            {
                return "Input value ({0}) is invalid. Please input a numeric value.";
            }
        }

        private string MessageNegativeNotAllowed
        {
            get
            {
                return "Negative value({0}) is not allowed.";
            }
        }

        public VALVARIAPimsCrdDistlTableGridControl()
        {
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowColumnChooser = false;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
        }

        /// <summary>
        /// A null value is rejected with no warning, while an empty string is accepted. Because "as
        /// string" gives null for any non-string value, a boxed number such as 5.0 also lands in
        /// the accept branch without being checked.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (e.Value == null)
            {
                e.Result = false;
                return;
            }

            if (string.IsNullOrEmpty(e.Value as string))
            {
                e.Result = true;
                return;
            }

            double dValue = double.NaN;

            // Parsing uses the current culture, unlike the buy table's ParseDoubleByGalvara.
            if (!double.TryParse(e.Value as string, out dValue))
            {
                MessageBox.Show(
                    string.Format(MessgeInvalidInput, e.Value),
                    VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                e.Result = false;
                return;
            }
            // A string such as "-2" parses and then fails here. An entry that passes both checks
            // returns with e.Result left as it was.
            if (dValue < 0)
            {
                MessageBox.Show(
                   string.Format(MessageNegativeNotAllowed, dValue),
                   VALVARIAShellResource.Shell_ProductName,
                   MessageBoxButton.OK,
                   MessageBoxImage.Warning);
                e.Result = false;
                return;
            }
        }

        /// <summary>
        /// A null view model is ignored; otherwise it builds its data, and no template is handed
        /// over first.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue == null)
            {
                return;
            }

            newValue.BuildData();
        }


    }
}
