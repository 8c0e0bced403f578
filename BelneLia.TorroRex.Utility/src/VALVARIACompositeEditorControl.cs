using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A grid editor: a control holding one GridControl (MainGrid) over a view model, with pop-up
    /// editors (composite controls) shown next to the cell being edited. When a cell enters edit
    /// mode, MainGrid_RequestAdorningEditor may name an editor for it; a composite control that
    /// hides itself ends the pop-up and CompositeControl_HideControl ends the cell's editing.
    /// Subclasses override the virtual hooks.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACompositeEditorControl),
            new PropertyMetadata(null, OnViewModelPropertyChanged));

        private readonly Dictionary<string, IValvariaCompositeControl> _compositeControls = new Dictionary<string, IValvariaCompositeControl>();
        private IValvariaUnitValue _luTempUnit;

        public VALVARIACompositeEditorControl()
        {
            MainGrid = new GridControl();
            AdorningEditorManager = new AdorningEditorManager();
            Content = MainGrid;
            MainGrid.DataSourceChanged += (s, e) => MainGrid_DataSourceChanged(s, e);
            MainGrid.CellControlEditModeChanged += MainGrid_CellControlEditModeChanged;
        }

        public GridControl MainGrid { get; private set; }

        public AdorningEditorManager AdorningEditorManager { get; private set; }

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Column widths by column index, as last saved by BackupColumnWidth.
        /// </summary>
        public Dictionary<int, double> ColumnWidthSetting { get; set; }

        public ICommand AddNewColumnCommand { get; set; }

        public ICommand RemoveCutCommand { get; set; }

        public ICommand RemovePropertyCommand { get; set; }

        /// <summary>
        /// Binds the grid's data source to a path below this control, e.g. "ViewModel.Table".
        /// </summary>
        public void SetGridBinding(string path)
        {
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath(path) });
        }

        /// <summary>
        /// Registers a pop-up editor under a name; its HideControl ends the pop-up.
        /// </summary>
        public void InsertCompositeControl(string name, IValvariaCompositeControl control)
        {
            IValvariaCompositeControl old;
            if (_compositeControls.TryGetValue(name, out old))
            {
                old.HideControl -= CompositeControl_HideControlHandler;
            }
            _compositeControls[name] = control;
            control.HideControl += CompositeControl_HideControlHandler;
        }

        public IValvariaCompositeControl GetCompositeControl(string name)
        {
            IValvariaCompositeControl control;
            return _compositeControls.TryGetValue(name, out control) ? control : null;
        }

        /// <summary>
        /// The temperature unit of the lower/upper temperature headers: the last one set by
        /// UpdateLUTempUnit, else the unit of GetTemperatureProperty.
        /// </summary>
        public IValvariaUnitValue GetLUTempUnit()
        {
            if (_luTempUnit == null)
            {
                IValvariaProperty temperature = GetTemperatureProperty();
                if (temperature != null)
                {
                    return temperature.DefaultUnit;
                }
            }
            return _luTempUnit;
        }

        public virtual void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            _luTempUnit = unit;
        }

        public virtual IValvariaProperty GetTemperatureProperty()
        {
            return null;
        }

        /// <summary>
        /// Saves the width of every column of the grid, by column index.
        /// </summary>
        public void BackupColumnWidth()
        {
            Dictionary<int, double> widths = new Dictionary<int, double>();
            for (int i = 0; i < MainGrid._dataGrid.Columns.Count; i++)
            {
                widths[i] = MainGrid._dataGrid.Columns[i].ActualWidth;
            }
            ColumnWidthSetting = widths;
        }

        /// <summary>
        /// True when any selected cell lies in the column.
        /// </summary>
        public bool IsSelectedCellInCol(DataColumn column)
        {
            return MainGrid.SelectedCells.Any(c => c.Column == column);
        }

        public virtual void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }

        /// <summary>
        /// The headers of the selected columns, for copying with the cells.
        /// </summary>
        public virtual string GetSelectColumnString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Called when the unit of a property column is changed in its header.
        /// </summary>
        public virtual void UpdatePropertyData(string PropName, string UnitName)
        {
        }

        /// <summary>
        /// Puts back the column widths the view model keeps (see BackupColumnWidth).
        /// </summary>
        public virtual void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            VALVARIABasicViewModel vm = ViewModel as VALVARIABasicViewModel;
            if (vm == null || vm.ColumnWidthSetting == null)
            {
                return;
            }
            foreach (KeyValuePair<int, double> width in vm.ColumnWidthSetting)
            {
                if (width.Key < MainGrid._dataGrid.Columns.Count && width.Value > 0)
                {
                    MainGrid._dataGrid.Columns[width.Key].Width = new DataGridLength(width.Value);
                }
            }
        }

        /// <summary>
        /// Names the pop-up editor for the cell in e.AdornedCell by setting e.AdorningEditor.
        /// </summary>
        public virtual void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Ends the editing of the cell the hidden editor served.
        /// </summary>
        public virtual void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        /// <summary>
        /// Detaches the pop-up editors; call when the view closes.
        /// </summary>
        public virtual void Closing()
        {
            AdorningEditorManager.HideEditor();
            foreach (IValvariaCompositeControl control in _compositeControls.Values)
            {
                control.HideControl -= CompositeControl_HideControlHandler;
            }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VALVARIACompositeEditorControl)d).OnViewModelChanged(e.OldValue as IValvariaViewModel, e.NewValue as IValvariaViewModel);
        }

        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
            if (!e.Cell.IsInEditMode)
            {
                return;
            }
            RequestAdorningEditorRoutedEventArgs args = new RequestAdorningEditorRoutedEventArgs(null, e.Cell.Cell);
            MainGrid_RequestAdorningEditor(MainGrid, args);
            if (args.AdorningEditor != null)
            {
                AdorningEditorManager.ShowAdornerAroundGeneralControl(e.Cell, args.AdorningEditor);
            }
        }

        private void CompositeControl_HideControlHandler(object sender, VALVARIAHideControlEventArgs e)
        {
            AdorningEditorManager.HideEditor();
            CompositeControl_HideControl(sender, e);
        }
    }
}
