/*
 * Binds the inherited main grid, with filtering disabled, to ViewModel.Table through a binding
 * sourced on this control rather than on DataContext. Whenever the bound table is replaced, the
 * DataSourceChanged override walks the new table's columns and gives each the header template
 * stored under one resource key.
 */
using System.Windows.Data;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIATuningParameterGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIATuningParameterGridControl()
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
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach(var column in MainGrid.DataSource.Columns)
                {
                    // FindResource throws if the key cannot be found, while the as cast leaves the
                    // template null if the resource is not a DataTemplate.
                    column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as System.Windows.DataTemplate;
                }
            }
        }
    }
}
