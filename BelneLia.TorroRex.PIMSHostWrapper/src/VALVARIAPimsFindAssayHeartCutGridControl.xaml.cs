/*
 * Shows the view model's HeartCut table in a grid and turns the unit control into an in-cell
 * editor for tagged columns. When a view model arrives, it loads the unit control's group list,
 * builds the binding data and then gives tagged columns a property-and-unit header. When a tagged
 * cell is being edited, the grid asks for an adorning editor, and the unit control is reset,
 * pointed at the cell and offered if it can show. Hiding the control ends the cell's edit.
 * Choosing a unit writes it to the view model and refreshes the grid without losing its layout.
 */
using System;
using System.Windows;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  public class VALVARIAPimsFindAssayHeartCutGridControl : VALVARIACompositeEditorControl
  {
    public string VALVARIATitle
    {
      get { return "Aspen Assay Management"; }
    }


    public VALVARIAPimsFindAssayHeartCutGridControl()
    {
      // The binding goes through this control's ViewModel path rather than a fixed object, so the
      // grid's source follows whichever view model is current.
      System.Windows.Data.BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty,
        new System.Windows.Data.Binding()
        {
          Source = this,
          Path =
            new System.Windows.PropertyPath(
              "ViewModel.HeartCut")
        });

      MainGrid.IsVerticalScrollDeferred = true;
      MainGrid.IsHorizontalScrollDeferred = true;
      MainGrid.AllowRecordFiltering = false;


      // These keys must match the names later passed to GetCompositeControl.
      InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl());
      InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
      MainGrid.CellControlEditModeChanged += MainGrid_CellControlEditModeChanged;
      MainGrid.SelectionChanged += MainGrid_SelectionChanged;
      MainGrid.GridCellValidation += MainGrid_GridCellValidation;

    }

    private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
    {
    }

    void MainGrid_SelectionChanged(object sender, RoutedEventArgs args)
    {
      // Forces a layout pass each time the selection changes.
      MainGrid.UpdateLayout();
    }

    void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
    {
      BindingDataRow dr = e.Cell.Row as BindingDataRow;
      object obj = dr.DataItem;

      
      // Matching on DisplayIndex ties this to the column's on-screen position, so moving columns
      // changes which one reaches case 4.
      switch(e.Cell.Column.DisplayIndex)
      {
        case 4://Value
          break;
      }
    }

    public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
    {

      if (newValue != null)
      {
        VALVARIAPimsFindAssayViewModel vm = newValue as VALVARIAPimsFindAssayViewModel;

        var unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;

        if(unitControl != null)
        {
          unitControl.GroupList = vm.GetPropertyGroup();
        }


        // The order matters: setColumnsTemplate walks vm.HeartCut.Columns, so it runs after
        // BuildBindingData and does nothing while HeartCut is null.
        vm.BuildBindingData();

        setColumnsTemplate();
      }
    }

    void vm_OnReBuildHeatCutEvent(object sender, EventArgs e)
    {
      setColumnsTemplate();
    }

    public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
    {
      // Each guard below returns without setting an editor unless the current cell has a row and
      // data, is in edit mode and its column carries a Tag.
      GridControl gridCtl = sender as GridControl;

      if (gridCtl == null)
      {
        return;
      }

      if(gridCtl.CurrentCell == null)
      {
        return;
      }

      if (gridCtl.CurrentCell.Row == null || gridCtl.CurrentCell.Data == null)
      {
        return;
      }

      GridControlCell gridCtlCell = gridCtl.CurrentCell.Data.HostControl;

      if (gridCtlCell == null || !gridCtlCell.IsInEditMode)
        return;

      if (gridCtlCell.GridColumn.DataColumn.Tag == null)
        return;


      IValvariaCompositeControl hideUnitCptControl = GetCompositeControl("UnitControl");
      // Clearing the control with null first keeps data from a previously edited cell out of it.
      hideUnitCptControl.InitializeControl(null);

      var dataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);

      if (dataTag != null)
      {
        hideUnitCptControl.AdorningCell = gridCtlCell;//can't move to other place. Hide control need adorn cell to set focus.
        hideUnitCptControl.InitializeControl(dataTag);

        var unitControl = hideUnitCptControl as VALVARIAUnitControl;

        // The control is offered only if CanShow approves the cell; otherwise no editor is set and
        // the cell link is dropped.
        if (unitControl != null && unitControl.CanShow())
        {
          e.AdorningEditor = (System.Windows.Controls.Control)unitControl;
        }
        else
        {
          e.AdorningEditor = null;
          unitControl.AdorningCell = null;
        }
      }
    }

    public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
    {
      if (e.AdorningCell != null)
      {
        // The edit is committed or discarded according to isCommitChange.
        e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
      }

    }

    private void setColumnsTemplate() 
    {
      VALVARIAPimsFindAssayViewModel vm = ViewModel as VALVARIAPimsFindAssayViewModel;

      if(vm != null && vm.HeartCut!= null)
      {

        foreach (var dataColumn in vm.HeartCut.Columns)
        {
          // Only columns tagged with a VALVARIADataTag get the property-and-unit selector header,
          // and other columns keep their template.
          if ((dataColumn.Tag is VALVARIADataTag))
          {
            // FindResource searches this element and its ancestors and throws if the key is
            // missing, so the template must be defined in reachable resources.
            dataColumn.HeaderContentTemplate = FindResource("PropertyAndUnitSelectorColumnHeaderTemplate") as System.Windows.DataTemplate;
          }
        }
      }
    }

    public override void UpdatePropertyData(string PropName, string UnitName)
    {

      (ViewModel as VALVARIAPimsFindAssayViewModel).CutUnit.Unit = UnitName;

      setColumnsTemplate();
      // The layout is captured before RefreshData and reapplied afterwards, so the refresh does
      // not reset it.
      string currentSettings = MainGrid.SaveLayoutSettings(true);

      MainGrid.RefreshData();

      MainGrid.LoadLayoutSettings(currentSettings);

    }

  }
}
