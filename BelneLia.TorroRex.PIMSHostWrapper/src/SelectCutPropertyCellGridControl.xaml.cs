/*
 * A WPF composite editor whose grid shows the view model's Table, with record filtering, sorting,
 * column reordering and row headers turned off. The constructor merges a template dictionary so
 * that FindResource can find two templates. One is the button-with-edit-box template handed to
 * each new view model. The other is the header template put on every column when the data source
 * changes. Closing undoes this in turn before the base close.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IValvariaViewModel = BelneLia.TorroRex.UI.Infrastructure.IValvariaViewModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class SelectCutPropertyCellGridControl : VALVARIACompositeEditorControl
    {
        public SelectCutPropertyCellGridControl()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new System.Uri("pack://application:,,,/VALVARIA.PIMSHostWrapper;Component/ReCut/Common/CustomizeTemplate.xaml");
            Resources.MergedDictionaries.Add(resourceDictionary);
            MainGrid.AllowRecordFiltering = false;
            MainGrid.FilterHeaderVisibility = Visibility.Collapsed;
            MainGrid.AllowColumnReorder = false;
            MainGrid.SortingMode = GridControls.SortingMode.None;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            // DataSource follows this control's ViewModel.Table, so swapping the view model or its
            // table replaces the grid's source.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
        }

        public ControlTemplate CellTemplate { get; set; }


        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Closing sets ViewModel to null, which lands here and skips the template command.
            if (newValue == null)
            {
                return;
            }
            newValue.RunCommand("SetControlTemplate", FindResource("ButtonWithEditBox") as ControlTemplate);
        }
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        public virtual void SetColumnsTemplate()
        {
            // Without a view model or a table, no header templates change.
            if (ViewModel != null && MainGrid.DataSource != null)
            {
                foreach (GridControls.DataColumn column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }
        }

        public override void Closing()
        {
            // Header templates are detached first, while the columns still exist, and only then
            // are rows cleared and the table reset.
            if (MainGrid.DataSource != null && MainGrid.DataSource.Columns.Count > 0)
            {
                foreach (GridControls.DataColumn column in MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = null;
                }
            }
            MainGrid.DeselectAll();
            if (MainGrid.DataSource != null && MainGrid.DataSource.Rows != null)
            {
                MainGrid.DataSource.Rows.Clear();
            }
            if(MainGrid.DataSource != null && MainGrid.DataSource.Columns != null)
            {
                MainGrid.DataSource.Reset();
            }
            MainGrid.DataSource = null;
            // This null view model reaches OnViewModelChanged's early return.
            ViewModel = null;
            Content = null;
            DataContext = null;
            base.Closing();
        }
    }
}
