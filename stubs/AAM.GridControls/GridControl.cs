// Stand-in for the host's grid-control library (assembly AAM.GridControls), which is not available.
// A plain WPF grid: it shows a DataTable of the grid's own model in a WPF DataGrid, one
// GridControlCell per cell, and raises the grid's events (validation, context menu, paste).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.EventArgs;
using Infragistics.Windows.DataPresenter;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>The column of the inner data grid that shows one DataColumn; its Header is the DataColumn.</summary>
    public class GridColumn : DataGridTemplateColumn
    {
        public GridColumn(DataColumn dataColumn, int index)
        {
            DataColumn = dataColumn;
            Header = dataColumn;
            IsReadOnly = dataColumn.IsReadOnly;
            if (!double.IsNaN(dataColumn.Width))
            {
                Width = dataColumn.Width;
            }
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(GridControlCell));
            factory.SetBinding(GridControlCell.CellProperty, new Binding("[" + index.ToString(CultureInfo.InvariantCulture) + "]"));
            factory.SetValue(GridControlCell.GridColumnProperty, this);
            ClipboardContentBinding = new Binding("[" + index.ToString(CultureInfo.InvariantCulture) + "].ValueAsString");
            CellTemplate = new DataTemplate { VisualTree = factory };
            HeaderTemplate = CreateHeaderTemplate(dataColumn);
            Visibility = dataColumn.Visibility;
            dataColumn.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Visibility")
                {
                    Visibility = dataColumn.Visibility;
                }
                else if (e.PropertyName == "Header" || e.PropertyName == "HeaderContentTemplate")
                {
                    HeaderTemplate = CreateHeaderTemplate(dataColumn);
                }
                else if (e.PropertyName == "Width" && !double.IsNaN(dataColumn.Width))
                {
                    Width = dataColumn.Width;
                }
            };
        }

        public DataColumn DataColumn { get; private set; }

        /// <summary>A header control showing the DataColumn with its HeaderContentTemplate, or its Header as text.</summary>
        private static DataTemplate CreateHeaderTemplate(DataColumn column)
        {
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(DataColumnHeaderControl));
            if (column.HeaderContentTemplate != null)
            {
                header.SetBinding(ContentControl.ContentProperty, new Binding());
                header.SetValue(ContentControl.ContentTemplateProperty, column.HeaderContentTemplate);
            }
            else
            {
                header.SetBinding(ContentControl.ContentProperty, new Binding("Header"));
            }
            return new DataTemplate { VisualTree = header };
        }
    }

    /// <summary>The control that shows one cell; double-click or F2 edits it.</summary>
    public class GridControlCell : ContentControl
    {
        public static readonly DependencyProperty CellProperty = DependencyProperty.Register(
            "Cell", typeof(IDataCell), typeof(GridControlCell), new PropertyMetadata(null, OnCellChanged));

        public static readonly DependencyProperty GridColumnProperty = DependencyProperty.Register(
            "GridColumn", typeof(GridColumn), typeof(GridControlCell), new PropertyMetadata(null));

        private TextBox _editor;

        public GridControlCell()
        {
            Focusable = true;
            MouseDoubleClick += (s, e) => BeginEditModeIfPossible(true);
        }

        public IDataCell Cell
        {
            get { return (IDataCell)GetValue(CellProperty); }
            set { SetValue(CellProperty, value); }
        }

        public GridColumn GridColumn
        {
            get { return (GridColumn)GetValue(GridColumnProperty); }
            set { SetValue(GridColumnProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return _editor != null; }
        }

        /// <summary>Shows a text box over the value unless the cell is read-only.</summary>
        public bool BeginEditModeIfPossible(bool selectAll)
        {
            if (IsInEditMode || Cell == null || Cell.IsReadOnly)
            {
                return IsInEditMode;
            }
            _editor = new TextBox { Text = Cell.ValueAsString };
            _editor.KeyDown += Editor_KeyDown;
            _editor.LostKeyboardFocus += (s, e) => EndEditModeIfPossible(true);
            Content = _editor;
            if (selectAll)
            {
                _editor.SelectAll();
            }
            _editor.Focus();
            RaiseEditModeChanged();
            return true;
        }

        /// <summary>Leaves edit mode; with commit the text goes to the cell if the grid's validation accepts it.</summary>
        public bool EndEditModeIfPossible(bool commit)
        {
            if (!IsInEditMode)
            {
                return true;
            }
            TextBox editor = _editor;
            _editor = null;
            if (commit && Cell != null)
            {
                object value = ConvertText(editor.Text, Cell.ValueType);
                GridControl grid = GridControl.FindOwner(this);
                if (grid == null || grid.ValidateCell(Cell, value))
                {
                    Cell.Value = value;
                }
            }
            ShowValue();
            RaiseEditModeChanged();
            return true;
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                EndEditModeIfPossible(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                EndEditModeIfPossible(false);
                e.Handled = true;
            }
        }

        private void RaiseEditModeChanged()
        {
            GridControl grid = GridControl.FindOwner(this);
            if (grid != null)
            {
                grid.OnCellControlEditModeChanged(this);
            }
        }

        private void ShowValue()
        {
            if (Cell == null)
            {
                Content = null;
                return;
            }
            ControlTemplate template = Cell.NormalTemplate ?? (Cell.Column == null ? null : Cell.Column.NormalTemplate);
            if (template != null)
            {
                Template = template;
                Content = Cell.Value;
                return;
            }
            IEnumerable<object> items = Cell.ItemsSource == null ? null : Cell.ItemsSource.Cast<object>();
            if (items != null && (Cell.UIType == CellUIType.ComboBox || Cell.UIType == CellUIType.Combo || Cell.UIType == CellUIType.ComboEditor))
            {
                ComboBox combo = new ComboBox { ItemsSource = items.ToList(), SelectedItem = Cell.Value, IsEnabled = !Cell.IsReadOnly };
                combo.SelectionChanged += (s, e) =>
                {
                    GridControl grid = GridControl.FindOwner(this);
                    if (Cell != null && !Equals(Cell.Value, combo.SelectedItem) && (grid == null || grid.ValidateCell(Cell, combo.SelectedItem)))
                    {
                        Cell.Value = combo.SelectedItem;
                    }
                };
                Content = combo;
                return;
            }
            if (Cell.Value is bool)
            {
                CheckBox check = new CheckBox { IsChecked = (bool)Cell.Value, IsEnabled = !Cell.IsReadOnly };
                check.Click += (s, e) =>
                {
                    GridControl grid = GridControl.FindOwner(this);
                    if (grid == null || grid.ValidateCell(Cell, check.IsChecked == true))
                    {
                        Cell.Value = check.IsChecked == true;
                    }
                };
                Content = check;
                return;
            }
            TextBlock text = new TextBlock { Text = Cell.ValueAsString, FontWeight = Cell.FontWeight, HorizontalAlignment = Cell.ContentHorizontalAlignment };
            if (Cell.Foreground != null)
            {
                text.Foreground = Cell.Foreground;
            }
            if (!string.IsNullOrEmpty(Cell.Tooltip))
            {
                text.ToolTip = Cell.Tooltip;
            }
            Content = text;
            Background = Cell.Background;
        }

        private static object ConvertText(string text, Type type)
        {
            if (type == null || type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private static void OnCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControlCell control = (GridControlCell)d;
            IDataCell oldCell = e.OldValue as IDataCell;
            if (oldCell != null && oldCell.HostControl == control)
            {
                oldCell.HostControl = null;
            }
            IDataCell newCell = e.NewValue as IDataCell;
            if (newCell != null)
            {
                newCell.HostControl = control;
            }
            control.ShowValue();
        }
    }

    /// <summary>The control showing a column header; the DataColumn knows it while it is loaded.</summary>
    public class DataColumnHeaderControl : ContentControl
    {
        public DataColumnHeaderControl()
        {
            Loaded += (s, e) => { DataColumn column = Column(); if (column != null) column.HeaderControl = this; };
            Unloaded += (s, e) => { DataColumn column = Column(); if (column != null && column.HeaderControl == this) column.HeaderControl = null; };
        }

        private DataColumn Column()
        {
            return DataContext as DataColumn ?? Content as DataColumn;
        }
    }

    /// <summary>The header shown at the left of each row.</summary>
    public class DataRowHeaderControl : ContentControl
    {
    }

    /// <summary>
    /// The grid: a plain WPF control holding a data grid that shows DataSource, with the selection,
    /// edit, context-menu and paste events of the grid library.
    /// </summary>
    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(DataTable), typeof(GridControl), new PropertyMetadata(null, OnDataSourceChanged));

        /// <summary>The inner data grid.</summary>
        public readonly XamDataGrid _dataGrid;

        public GridControl()
        {
            _dataGrid = new XamDataGrid
            {
                AutoGenerateColumns = false,
                SelectionUnit = DataGridSelectionUnit.CellOrRowHeader,
                CanUserAddRows = false,
                CanUserDeleteRows = false
            };
            _dataGrid.SelectionChanged += (s, e) => RaiseSelectionChanged();
            _dataGrid.SelectedCellsChanged += (s, e) => RaiseSelectionChanged();
            _dataGrid.ContextMenuOpening += DataGrid_ContextMenuOpening;
            _dataGrid.LoadingRow += (s, e) => e.Row.Header = new DataRowHeaderControl { DataContext = e.Row.Item };
            _dataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => Paste(), (s, e) => e.CanExecute = CanPaste()));
            _dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            _dataGrid.ColumnDisplayIndexChanged += (s, e) =>
            {
                foreach (GridColumn column in _dataGrid.Columns.OfType<GridColumn>())
                {
                    column.DataColumn.DisplayIndex = column.DisplayIndex;
                }
            };
            Content = _dataGrid;
        }

        public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        public event EventHandler<CellValueValidateEventArgs> GridCellValidation;

        public event EventHandler<DefaultContextMenuEventArgs> DefaultContextMenuOpening;

        public event EventHandler<CellPastingEventArgs> CellPasting;

        public event EventHandler<GridControlPastingEventArgs> DataPasting;

        public event EventHandler<GridControlCanPasteEventArgs> CanPasteChecking;

        public event EventHandler<GridControlCellEventArgs> CellControlEditModeChanged;

        public event RoutedEventHandler SelectionChanged;

        public DataTable DataSource
        {
            get { return (DataTable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>The inner data grid.</summary>
        public XamDataGrid DataGridControlInstance
        {
            get { return _dataGrid; }
        }

        /// <summary>The rows shown, in order.</summary>
        public IEnumerable<DataRow> BoundRows
        {
            get { return DataSource == null ? Enumerable.Empty<DataRow>() : DataSource.Rows.ToList(); }
        }

        /// <summary>The cell with the keyboard focus.</summary>
        public DataCellInfo CurrentCell
        {
            get
            {
                DataGridCellInfo info = _dataGrid.CurrentCell;
                GridColumn column = info.Column as GridColumn;
                return new DataCellInfo(info.Item as DataRow, column == null ? null : column.DataColumn);
            }
        }

        public DataRow CurrentDataRow
        {
            get { return _dataGrid.CurrentItem as DataRow; }
        }

        public IEnumerable<DataCellInfo> SelectedCells
        {
            get
            {
                return _dataGrid.SelectedCells
                    .Where(c => c.Item is DataRow && c.Column is GridColumn)
                    .Select(c => new DataCellInfo((DataRow)c.Item, ((GridColumn)c.Column).DataColumn))
                    .ToList();
            }
        }

        /// <summary>Rows of which every cell is selected.</summary>
        public IEnumerable<DataRow> SelectedRows
        {
            get
            {
                int columns = _dataGrid.Columns.Count(c => c.Visibility == Visibility.Visible);
                return SelectedCells.GroupBy(c => c.Row).Where(g => columns > 0 && g.Select(c => c.Column).Distinct().Count() >= columns).Select(g => g.Key).ToList();
            }
        }

        /// <summary>Columns of which every cell is selected.</summary>
        public IEnumerable<DataColumn> SelectedColumns
        {
            get
            {
                int rows = _dataGrid.Items.Count;
                return SelectedCells.GroupBy(c => c.Column).Where(g => rows > 0 && g.Select(c => c.Row).Distinct().Count() >= rows).Select(g => g.Key).ToList();
            }
        }

        public bool HasSelection
        {
            get { return _dataGrid.SelectedCells.Count > 0; }
        }

        public bool AllowRecordFiltering { get; set; }

        public Visibility FilterHeaderVisibility { get; set; }

        public bool IsVerticalScrollDeferred
        {
            get { return ScrollViewer.GetIsDeferredScrollingEnabled(_dataGrid); }
            set { ScrollViewer.SetIsDeferredScrollingEnabled(_dataGrid, value); }
        }

        public bool IsHorizontalScrollDeferred { get; set; }

        public bool AllowColumnReorder
        {
            get { return _dataGrid.CanUserReorderColumns; }
            set { _dataGrid.CanUserReorderColumns = value; }
        }

        public bool AllowRowReorder { get; set; }

        public bool AllowColumnChooser { get; set; }

        public bool IsAllowDrag { get; set; }

        /// <summary>Marks the last row as the row the user is adding.</summary>
        public bool ShowLastRowAsNewlyAdded { get; set; }

        public SortingMode SortingMode
        {
            get { return _dataGrid.CanUserSortColumns ? SortingMode.Single : SortingMode.None; }
            set { _dataGrid.CanUserSortColumns = value != SortingMode.None; }
        }

        public DataGridHeadersVisibility HeadersVisibility
        {
            get { return _dataGrid.HeadersVisibility; }
            set { _dataGrid.HeadersVisibility = value; }
        }

        public DataGridSelectionMode SelectionMode
        {
            get { return _dataGrid.SelectionMode; }
            set { _dataGrid.SelectionMode = value; }
        }

        public Brush AlternatingRowBackground
        {
            get { return _dataGrid.AlternatingRowBackground; }
            set { _dataGrid.AlternatingRowBackground = value; _dataGrid.AlternationCount = value == null ? 0 : 2; }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return _dataGrid.VerticalScrollBarVisibility; }
            set { _dataGrid.VerticalScrollBarVisibility = value; }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return _dataGrid.HorizontalScrollBarVisibility; }
            set { _dataGrid.HorizontalScrollBarVisibility = value; }
        }

        /// <summary>Shows the filter header of the columns as AllowRecordFiltering and FilterHeaderVisibility say.</summary>
        public void SyncColumnsFilterVisibility()
        {
            _dataGrid.ColumnHeaderHeight = AllowRecordFiltering && FilterHeaderVisibility == Visibility.Visible ? double.NaN : _dataGrid.ColumnHeaderHeight;
        }

        public void ScrollIntoView(object item)
        {
            if (item != null)
            {
                _dataGrid.ScrollIntoView(item);
            }
        }

        public void SelectRow(DataRow row)
        {
            _dataGrid.UnselectAllCells();
            foreach (DataGridColumn column in _dataGrid.Columns)
            {
                _dataGrid.SelectedCells.Add(new DataGridCellInfo(row, column));
            }
            _dataGrid.ScrollIntoView(row);
        }

        public void DeselectAll()
        {
            _dataGrid.UnselectAllCells();
        }

        /// <summary>Reads every bound row again from its data item and redraws the grid.</summary>
        public void RefreshData()
        {
            foreach (Bindings.BindingDataRow row in BoundRows.OfType<Bindings.BindingDataRow>())
            {
                row.Refresh();
            }
            BuildColumns();
        }

        /// <summary>The column order and widths as text, to give back to LoadLayoutSettings.</summary>
        public string SaveLayoutSettings(bool includeWidths)
        {
            return string.Join(";", _dataGrid.Columns.OfType<GridColumn>().Select(c =>
                (DataSource == null ? -1 : DataSource.Columns.IndexOf(c.DataColumn)).ToString(CultureInfo.InvariantCulture) + "," +
                c.DisplayIndex.ToString(CultureInfo.InvariantCulture) + "," +
                (includeWidths ? c.ActualWidth.ToString(CultureInfo.InvariantCulture) : string.Empty)));
        }

        /// <summary>Puts back the column order and widths saved by SaveLayoutSettings.</summary>
        public void LoadLayoutSettings(string settings)
        {
            if (string.IsNullOrEmpty(settings) || DataSource == null)
            {
                return;
            }
            foreach (string part in settings.Split(';'))
            {
                string[] values = part.Split(',');
                int index, displayIndex;
                double width;
                if (values.Length < 3 || !int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out index)
                    || index < 0 || index >= DataSource.Columns.Count)
                {
                    continue;
                }
                GridColumn column = _dataGrid.Columns.OfType<GridColumn>().FirstOrDefault(c => c.DataColumn == DataSource.Columns[index]);
                if (column == null)
                {
                    continue;
                }
                if (int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out displayIndex) && displayIndex < _dataGrid.Columns.Count)
                {
                    column.DisplayIndex = displayIndex;
                }
                if (double.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out width) && width > 0)
                {
                    column.Width = width;
                }
            }
        }

        /// <summary>Asks the GridCellValidation handlers whether a value may go into a cell.</summary>
        public bool ValidateCell(IDataCell cell, object value)
        {
            EventHandler<CellValueValidateEventArgs> handler = GridCellValidation;
            if (handler == null)
            {
                return true;
            }
            CellValueValidateEventArgs args = new CellValueValidateEventArgs(cell, value);
            handler(this, args);
            return args.Result;
        }

        internal void OnCellControlEditModeChanged(GridControlCell cell)
        {
            EventHandler<GridControlCellEventArgs> handler = CellControlEditModeChanged;
            if (handler != null)
            {
                handler(this, new GridControlCellEventArgs(cell));
            }
        }

        internal static GridControl FindOwner(DependencyObject element)
        {
            return FindParent<GridControl>(element);
        }

        private void BuildColumns()
        {
            _dataGrid.Columns.Clear();
            _dataGrid.ItemsSource = null;
            DataTable table = DataSource;
            if (table == null)
            {
                return;
            }
            for (int i = 0; i < table.Columns.Count; i++)
            {
                _dataGrid.Columns.Add(new GridColumn(table.Columns[i], i));
            }
            foreach (DataRow row in table.Rows)
            {
                row.IsNewlyAdded = false;
            }
            if (ShowLastRowAsNewlyAdded && table.Rows.Count > 0)
            {
                table.Rows[table.Rows.Count - 1].IsNewlyAdded = true;
            }
            _dataGrid.ItemsSource = table.Rows;
        }

        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            BuildColumns();
        }

        private void RaiseSelectionChanged()
        {
            RoutedEventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            DefaultContextMenuEventArgs args = new DefaultContextMenuEventArgs
            {
                GridControl = this,
                DefaultContextMenu = new ContextMenu(),
                SourceCell = FindParent<DataGridCell>(source),
                SourceColumnHeader = FindParent<DataGridColumnHeader>(source)
            };
            args.IsOpenFromGridCell = args.SourceCell != null;
            args.IsOpenFromColumnHeader = args.SourceColumnHeader != null;
            args.IsOpenFromRowHeader = FindParent<DataGridRowHeader>(source) != null;
            EventHandler<DefaultContextMenuEventArgs> handler = DefaultContextMenuOpening;
            if (handler != null)
            {
                handler(this, args);
            }
            e.Handled = true;
            if (args.DefaultContextMenu.Items.Count > 0)
            {
                args.DefaultContextMenu.PlacementTarget = _dataGrid;
                args.DefaultContextMenu.IsOpen = true;
            }
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            GridControlCell host = CurrentCell.Data == null ? null : CurrentCell.Data.HostControl;
            if (host == null || host.IsInEditMode)
            {
                return;
            }
            if (e.Key == Key.F2)
            {
                host.BeginEditModeIfPossible(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Delete && !host.Cell.IsReadOnly && ValidateCell(host.Cell, null))
            {
                host.Cell.Value = null;
                e.Handled = true;
            }
        }

        private bool CanPaste()
        {
            EventHandler<GridControlCanPasteEventArgs> handler = CanPasteChecking;
            GridControlCanPasteEventArgs args = new GridControlCanPasteEventArgs { CanPaste = Clipboard.ContainsText() || Clipboard.ContainsData("ClipboardGridCellData") };
            if (handler != null)
            {
                handler(this, args);
            }
            return args.CanPaste;
        }

        /// <summary>Pastes the clipboard text, tab-separated columns and one line per row, from the current cell on.</summary>
        private void Paste()
        {
            DataTable table = DataSource;
            DataCellInfo start = CurrentCell;
            if (table == null || start.Row == null || start.Column == null)
            {
                return;
            }
            GridClipboardObject gridData = Clipboard.ContainsData("ClipboardGridCellData") ? Clipboard.GetData("ClipboardGridCellData") as GridClipboardObject : null;
            IList<IList<string>> data = ParseClipboardText(gridData != null && gridData.Content != null ? gridData.Content : Clipboard.GetText());
            int startRow = table.Rows.IndexOf(start.Row);
            int startColumn = table.Columns.IndexOf(start.Column);
            GridControlPastingEventArgs pasting = new GridControlPastingEventArgs(data, startRow, startColumn);
            EventHandler<GridControlPastingEventArgs> handler = DataPasting;
            if (handler != null)
            {
                handler(this, pasting);
            }
            if (pasting.Cancel || pasting.Handled)
            {
                return;
            }
            for (int i = 0; i < data.Count && startRow + i < table.Rows.Count; i++)
            {
                for (int j = 0; j < data[i].Count && startColumn + j < table.Columns.Count; j++)
                {
                    IDataCell cell = table.Rows[startRow + i][startColumn + j];
                    if (cell.IsReadOnly)
                    {
                        continue;
                    }
                    CellPastingEventArgs args = new CellPastingEventArgs(cell, data[i][j], i, j);
                    EventHandler<CellPastingEventArgs> cellHandler = CellPasting;
                    if (cellHandler != null)
                    {
                        cellHandler(this, args);
                    }
                    if (args.Result && ValidateCell(cell, args.Value))
                    {
                        cell.Value = args.Value;
                    }
                }
            }
        }

        /// <summary>Splits clipboard text into rows (lines) and columns (tabs).</summary>
        public static IList<IList<string>> ParseClipboardText(string text)
        {
            List<IList<string>> rows = new List<IList<string>>();
            if (string.IsNullOrEmpty(text))
            {
                return rows;
            }
            string[] lines = text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            foreach (string line in lines)
            {
                rows.Add(line.Split('\t').ToList());
            }
            return rows;
        }

        private static T FindParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControl grid = (GridControl)d;
            DataTable oldTable = e.OldValue as DataTable;
            if (oldTable != null)
            {
                oldTable.Columns.CollectionChanged -= grid.Columns_CollectionChanged;
            }
            DataTable newTable = e.NewValue as DataTable;
            if (newTable != null)
            {
                newTable.Columns.CollectionChanged += grid.Columns_CollectionChanged;
            }
            grid.BuildColumns();
            EventHandler<DataSourceChangedEventArgs> handler = grid.DataSourceChanged;
            if (handler != null)
            {
                handler(grid, new DataSourceChangedEventArgs(e.OldValue as DataTable, e.NewValue as DataTable));
            }
        }
    }

    /// <summary>Shows an editor control over a grid cell or another control, in the adorner layer.</summary>
    public class AdorningEditorManager
    {
        private Popup _popup;

        /// <summary>Shows the editor next to the given control.</summary>
        public void ShowAdornerAroundGeneralControl(Control target, Control editor)
        {
            HideEditor();
            _popup = new Popup
            {
                PlacementTarget = target,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = editor,
                IsOpen = true
            };
        }

        /// <summary>Hides the editor shown last, if any.</summary>
        public void HideEditor()
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
                _popup.Child = null;
                _popup = null;
            }
        }
    }
}

namespace BelneLia.TorroRex.GridControls.Filter
{
    /// <summary>How a column filter compares a cell value with its operand.</summary>
    public enum DataColumnFilterOperator
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        Contains,
        NotContains,
        BeginsWith,
        NotBeginsWith,
        EndsWith,
        NotEndsWith
    }
}
