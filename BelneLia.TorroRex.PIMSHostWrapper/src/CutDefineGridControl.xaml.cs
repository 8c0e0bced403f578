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
    /// Interaction logic for CutDefineGridControl.xaml
    /// </summary>
    public partial class CutDefineGridControl : VALVARIACompositeEditorControl
    {
        #region Constructors
        /// <summary>
        /// Cut Define Grid Control
        /// </summary>
        public CutDefineGridControl()
            : base()
        {
            // Binds through the path ViewModel.Table, so the grid's DataSource follows any later
            // replacement of ViewModel or its Table without extra code.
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
                    // Throws ResourceNotFoundException if the key cannot be found in the resource
                    // lookup chain. A non-DataTemplate resource becomes null.
                    column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Occurs when the ViewModel changed
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Building data on assignment fills Table, which through the binding raises
            // DataSourceChanged and then SetColumnsTemplate. No build happens when the view model
            // is cleared.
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
            // The view model is cleared before the base close logic, so the binding drops the
            // table first.
            base.Closing();
        }
    }
}
