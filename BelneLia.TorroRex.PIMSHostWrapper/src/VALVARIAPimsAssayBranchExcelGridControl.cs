/*
 * Shows a read-only grid whose data source is bound to the Table property of the view model.
 * Layout and behaviour settings are applied when the control loads. The binding is set again each
 * time a non-null view model arrives.
 */
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
   public class VALVARIAPimsAssayBranchExcelGridControl : VALVARIACompositeEditorControl
   {
      public VALVARIAPimsAssayBranchExcelGridControl()
      {
         // Settings are applied on Loaded rather than in the constructor. The handler skips all of
         // them when the inner _dataGrid is still null.
         this.Loaded += VALVARIAPimsAssayBranchExcelGridControl_Loaded; 
      }
      private void VALVARIAPimsAssayBranchExcelGridControl_Loaded(object sender, RoutedEventArgs e)
      {
         if (this.MainGrid._dataGrid != null)
         {
            this.MainGrid._dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            this.MainGrid.Margin = new Thickness(10, 20, 0, 0);
            this.MainGrid.AllowColumnReorder = false;

            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Editing, column reordering, filtering and drag and drop are all switched off, so the
            // grid only displays the bound table.
            this.MainGrid._dataGrid.IsReadOnly = true;
            this.MainGrid.IsVerticalScrollDeferred = false;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            this.MainGrid.IsAllowDrag = false;
            this.MainGrid._dataGrid.AllowDrop = false;
         }
      }

      public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
      {
         // A null view model leaves the current binding in place, so the grid keeps showing the
         // last table.
         if (newValue != null)
         {
            // The as cast yields null for any other view model type instead of throwing.
            var m = newValue as VALVARIAPimsAssayBranchExcelGridControlViewModel;
            this.MainGrid.SetBinding(GridControl.DataSourceProperty, new Binding() { Path = new PropertyPath("Table"), Source = m });
         }
      }
   }
}
