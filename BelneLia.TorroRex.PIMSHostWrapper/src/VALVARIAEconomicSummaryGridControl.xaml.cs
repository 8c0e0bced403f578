using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIAEconomicSummaryGridControl.xaml
    /// </summary>
    public class VALVARIAEconomicSummaryGridControl : VALVARIACompositeEditorControl
    {
        private List<string> _rowHeaders = new List<string>();
        public VALVARIAEconomicSummaryGridControl()
        {
            MainGrid.AllowColumnReorder = false;
            MainGrid.AllowRecordFiltering = false;
            Loaded += VALVARIAEconomicSummaryGridControl_Loaded;
        }

        /// <summary>
        /// All layout is applied on Loaded, so row headers set after loading are not shown until
        /// the control loads again.
        /// </summary>
        void VALVARIAEconomicSummaryGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainGrid._dataGrid != null)
            {
                //Now this control is not represented a really grid as its column header was still visible.
                MainGrid._dataGrid.RowHeaderWidth = 130;//Twweak the column width of summary for some zoom setting
                // The style is cleared before the template is set, and a new style is applied only
                // after that.
                MainGrid._dataGrid.RowHeaderStyle = null;
                MainGrid._dataGrid.RowHeaderTemplate = FindResource("TextRowHeader") as DataTemplate;
                MainGrid._dataGrid.RowHeaderStyle = FindResource("TextRowHeaderStyle") as Style;
                MainGrid._dataGrid.HeadersVisibility = DataGridHeadersVisibility.Row;
                MainGrid._dataGrid.IsReadOnly = true;

                //Set RowHeader
                var items = MainGrid._dataGrid.ItemsSource;
                if (items == null)
                    return;
                int i = 0;
                foreach (var item in items)
                {
                    // ContainerFromItem gives null for rows that have not been generated, such as
                    // virtualized rows off screen, so such rows are skipped.
                    DataGridRow row = MainGrid._dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    if (row != null && RowHeaders.Count > i)
                    {
                        row.Header = RowHeaders[i];
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Left empty on purpose so the base view-model handling does not run for this read-only
        /// summary.
        /// </summary>
        public override void OnViewModelChanged(UI.Infrastructure.IValvariaViewModel oldValue, UI.Infrastructure.IValvariaViewModel newValue)
        {
        }

        public List<string> RowHeaders
        {
            get { return _rowHeaders; }
            set { _rowHeaders = value; }
        }
    }
}
