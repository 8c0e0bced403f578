using System.Windows;
using System.Windows.Data;

using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Grid control for configuring columns.
    /// </summary>
    public class VALVARIAConfigureColumnGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAConfigureColumnGridControl"/> class.
        /// </summary>
        public VALVARIAConfigureColumnGridControl()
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
            // Unlike the weight editor, this grid attaches no cell validation, so any value is
            // accepted.
            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowRowReorder = false;
        }

        /// <summary>
        /// MainGrid DataSourceChanged event handler.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Data source changed event arguments.</param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Each new table needs its headers set again.
            SetColumnsTemplate();
        }

        /// <summary>
        /// Set content template to apply corresponding display properties for the column headers.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            // Skipped when the view model or table is absent, leaving the default headers.
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate =
                        FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }
        }
    }
}
