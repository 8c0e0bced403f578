/*
 * Displays a read-only grid bound to the Table property of its view model. Grid settings wait
 * until the control has loaded. A new binding replaces the old one whenever a non-null view model
 * is assigned.
 */
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
   public class VALVARIAPimsAssayBranchGridControl : VALVARIACompositeEditorControl
   {
      public VALVARIAPimsAssayBranchGridControl()
      {
         // The settings depend on the inner _dataGrid. When it is null at load time, the control
         // keeps the grid's defaults.
         this.Loaded += VALVARIAPimsAssayBranchGridControl_Loaded; 
      }
      private void VALVARIAPimsAssayBranchGridControl_Loaded(object sender, RoutedEventArgs e)
      {
         if (this.MainGrid._dataGrid != null)
         {
            this.MainGrid._dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            this.MainGrid.Margin = new Thickness(10, 20, 0, 0);
            this.MainGrid.AllowColumnReorder = false;

            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Read-only cells, together with the disabled reorder, filter and drag options, turn
            // the grid into a display of the table.
            this.MainGrid._dataGrid.IsReadOnly = true;
            this.MainGrid.IsVerticalScrollDeferred = false;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            this.MainGrid.IsAllowDrag = false;
            this.MainGrid._dataGrid.AllowDrop = false;
         }
      }

      public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
      {
         // Clearing the view model to null does not remove the binding, so the previous table
         // stays visible.
         if (newValue != null)
         {
            // Any view model that is not this type casts to null rather than raising an exception.
            var m = newValue as VALVARIAPimsAssayBranchGridControlViewModel;
            this.MainGrid.SetBinding(GridControl.DataSourceProperty, new Binding() { Path = new PropertyPath("Table"), Source = m });
         }
      }
   }
}
