using System.Windows;
using System.Windows.Data;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Grid control for editing input weights.
    /// </summary>
    public class VALVARIAInputWeightGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAInputWeightGridControl"/> class.
        /// </summary>
        public VALVARIAInputWeightGridControl()
        {
            // Binding specify part.
            BindingOperations.SetBinding(
                MainGrid,
                GridControl.DataSourceProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("ViewModel.Table"),
                });
            // Filtering and row reordering are turned off so rows stay in the order of the bound
            // table.
            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowRowReorder = false;
            // Every cell edit passes through the numeric, non-negative check below.
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        private void MainGrid_GridCellValidation(
            object sender,
            CellValueValidateEventArgs e)
        {
            // A value that is not a number and a negative number both get the same non-negative
            // message, and the edit is rejected.
            double num;

            // Null becomes a null string, which fails to parse and so takes the reject branch.
            // Parsing uses the current culture.
            if (double.TryParse(e.Value?.ToString(), out num))
            {
                // Zero is accepted. Only values below zero are refused.
                if (num < 0)
                {
                    VALVARIAMessageService.HandleMessage(
                        VALVARIAPimsWrapperResource.MsgOutOfRangeNonNegative);
                    // Result is left untouched when the value is accepted, so its incoming value
                    // decides acceptance.
                    e.Result = false;
                }
            }
            else
            {
                VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.MsgOutOfRangeNonNegative);
                e.Result = false;
            }
        }

        /// <summary>
        /// MainGrid DataSourceChanged event handler.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Data source changed event arguments.</param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Headers are rebuilt on every source change because a new table brings new column
            // objects.
            SetColumnsTemplate();
        }

        /// <summary>
        /// Set content template to apply corresponding display properties for the column headers.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            // Nothing happens until both the view model and the bound table exist. The first
            // source change can arrive before either is set.
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    // A missing resource throws from FindResource. A resource of the wrong type
                    // leaves the header template null.
                    column.HeaderContentTemplate =
                        FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }
        }
    }
}
