/*
 * Shows the view model's Table in the inherited main grid with record filtering turned off. The
 * constructor binds the grid's DataSource to ViewModel.Table on this control. Each new table then
 * raises DataSourceChanged, and the override gives every column the same header template, found by
 * resource key.
 */
using System.Windows.Data;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPropertyMatchGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPropertyMatchGridControl()
        {
            MainGrid.AllowRecordFiltering = false;
            BindingOperations.SetBinding(MainGrid, GridControls.GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("ViewModel.Table")
            });
        }
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }
        public virtual void SetColumnsTemplate()
        {
            // No column is templated until both a view model and a data source exist.
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach (var column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as System.Windows.DataTemplate;
                }
            }
        }
    }
}
