using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for VALVARIASelectAssayGridControl.xaml
    /// </summary>
    public partial class VALVARIASelectAssayGridControl:VALVARIACompositeEditorControl
    {
        #region Constructors
        /// <summary>
        /// VALVARIASelectgAssay Grid Control
        /// </summary>
        public VALVARIASelectAssayGridControl()
            : base()
        {
            // The same ViewModel.Table binding as the cut grid, so replacing the view model or
            // table refreshes the grid.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("ViewModel.Table");
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, binding);
            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MainGrid.BorderThickness = new Thickness(1);
            MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);

        }
        #endregion

        /// <summary>
        /// Occurs when Main Grid the data source changed.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // The grid recreates its columns whenever the data source changes, so header templates
            // must be applied again each time.
            SetColumnsTemplate();
        }

        /// <summary>
        /// Set the column header template of the grid control.
        /// </summary>
        public void SetColumnsTemplate()
        {
            if (MainGrid != null && MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    // Boolean columns get a checkbox header. String columns get a left-aligned
                    // text header. Columns of any other type keep the grid's default header.
                    if(column.DefaultDataType==DataRow.BooleanType)
                        column.HeaderContentTemplate = FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    else if(column.DefaultDataType==DataRow.StringType)
                        column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Occurs when the ViewModel changed
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Building data fills Table, which through the binding triggers header setup. Nothing
            // is built when the view model is set to null.
            if (newValue != null)
                newValue.BuildData();
        }

        /// <summary>
        /// Customize, if the WorkSpaceView closed.
        /// </summary>
        public override void Closing()
        {
            //NOTE: Child Classes can override this function in case some special requirement when closed
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
                ViewModel = null;
            // The view model is cleared before the base close logic so that the grid's binding
            // releases the table.
            base.Closing();
        }
    }
}
