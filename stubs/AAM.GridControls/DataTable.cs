// Stand-in for the host's grid-control library (assembly AAM.GridControls), which is not available.
// The grid's own table model (not System.Data): a table of columns and rows whose cells keep real values.
// Touches no WPF type on its own paths, so it also works where WPF cannot run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>How a cell shows and edits its value.</summary>
    public enum CellUIType
    {
        Default,
        TextBox,
        TextBlock,
        Label,
        PlainText,
        CheckBox,
        ComboBox,
        Combo,
        ComboEditor,
        IsComboEditor,
        ComboSuggestion
    }

    /// <summary>One cell of a grid row.</summary>
    public interface IDataCell
    {
        DataRow Row { get; }
        DataColumn Column { get; }
        object Value { get; set; }
        Type ValueType { get; }
        string ValueAsString { get; }
        bool IsReadOnly { get; set; }
        CellUIType UIType { get; set; }
        IEnumerable ItemsSource { get; set; }
        Brush Background { get; set; }
        object Tag { get; set; }
        string Tooltip { get; set; }
        string Mask { get; set; }
        ControlTemplate NormalTemplate { get; set; }
        Brush Foreground { get; set; }
        FontWeight FontWeight { get; set; }
        HorizontalAlignment ContentHorizontalAlignment { get; set; }
        GridControlCell HostControl { get; set; }
    }

    /// <summary>A cell: keeps its value and how it is shown.</summary>
    public class DataCell : IDataCell, INotifyPropertyChanged
    {
        private object _value;
        private bool _isReadOnly;
        private CellUIType _uiType;

        public DataCell(DataRow row, DataColumn column)
        {
            Row = row;
            Column = column;
            _isReadOnly = column != null && column.IsReadOnly;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataRow Row { get; private set; }

        public DataColumn Column { get; private set; }

        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                {
                    return;
                }
                _value = value;
                if (Row != null)
                {
                    Row.OnCellValueChanged(this);
                }
                OnPropertyChanged("Value");
            }
        }

        /// <summary>Sets the value without handing it back to the row's data item.</summary>
        internal void LoadValue(object value)
        {
            _value = value;
            OnPropertyChanged("Value");
        }

        public Type ValueType
        {
            get
            {
                if (_value != null)
                {
                    return _value.GetType();
                }
                return Column != null ? Column.DefaultDataType : null;
            }
        }

        public string ValueAsString
        {
            get
            {
                if (_value == null)
                {
                    return string.Empty;
                }
                string mask = !string.IsNullOrEmpty(Mask) ? Mask : Column != null ? Column.ValueDisplayFormat : null;
                if (!string.IsNullOrEmpty(mask) && _value is IFormattable)
                {
                    return ((IFormattable)_value).ToString(mask, null);
                }
                return _value.ToString();
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; OnPropertyChanged("IsReadOnly"); }
        }

        public CellUIType UIType
        {
            get { return _uiType; }
            set { _uiType = value; OnPropertyChanged("UIType"); }
        }

        public IEnumerable ItemsSource { get; set; }

        public Brush Background { get; set; }

        public object Tag { get; set; }

        public string Tooltip { get; set; }

        /// <summary>The number format the value is shown with, e.g. "f2".</summary>
        public string Mask { get; set; }

        /// <summary>The template the cell is shown with; null uses the column's.</summary>
        public ControlTemplate NormalTemplate { get; set; }

        public Brush Foreground { get; set; }

        // WPF value types are kept boxed or as numbers, so the cell loads where WPF is missing.
        private object _fontWeight;
        private int _contentAlignment = 3; // HorizontalAlignment.Stretch

        public FontWeight FontWeight
        {
            get { return _fontWeight == null ? FontWeights.Normal : (FontWeight)_fontWeight; }
            set { _fontWeight = value; OnPropertyChanged("FontWeight"); }
        }

        public HorizontalAlignment ContentHorizontalAlignment
        {
            get { return (HorizontalAlignment)_contentAlignment; }
            set { _contentAlignment = (int)value; OnPropertyChanged("ContentHorizontalAlignment"); }
        }

        /// <summary>The control that shows the cell, while it is on screen.</summary>
        public GridControlCell HostControl { get; set; }

        public override string ToString()
        {
            return ValueAsString;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>A place in the grid: a row and a column.</summary>
    public class GridCell
    {
        public GridCell(DataRow row, DataColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataRow Row { get; private set; }

        public DataColumn Column { get; private set; }
    }

    /// <summary>A place in the grid with the cell found there.</summary>
    public class DataCellInfo : GridCell
    {
        public DataCellInfo(DataRow row, DataColumn column)
            : base(row, column)
        {
        }

        /// <summary>The cell at this place, or null when the row or column is missing.</summary>
        public IDataCell Data
        {
            get
            {
                if (Row == null || Column == null)
                {
                    return null;
                }
                return Row[Column];
            }
        }

        public static implicit operator DataCell(DataCellInfo info)
        {
            return info == null ? null : info.Data as DataCell;
        }
    }

    /// <summary>A column of the grid's table.</summary>
    public class DataColumn : INotifyPropertyChanged
    {
        private string _header;
        private double _width = double.NaN;
        private int _displayIndex = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged("Header"); }
        }

        public string Name { get; set; }

        public Type DefaultDataType { get; set; }

        public double Width
        {
            get { return _width; }
            set { _width = value; OnPropertyChanged("Width"); }
        }

        public bool IsReadOnly { get; set; }

        public object Tag { get; set; }

        public bool IsColumnSelected { get; set; }

        public bool CanChangeVisibility { get; set; } = true;

        public bool CanSorting { get; set; } = true;

        public bool IsFrozen { get; set; }

        /// <summary>The number format values of the column are shown with.</summary>
        public string ValueDisplayFormat { get; set; }

        /// <summary>The template the column's cells are shown with; null shows the value as text.</summary>
        public ControlTemplate NormalTemplate { get; set; }

        /// <summary>Where the grid shows the column; until the grid says otherwise, its place in the table.</summary>
        public int DisplayIndex
        {
            get { return _displayIndex >= 0 || DataTable == null ? _displayIndex : DataTable.Columns.IndexOf(this); }
            set { _displayIndex = value; }
        }

        /// <summary>The control showing the column header while it is on screen.</summary>
        internal DataColumnHeaderControl HeaderControl { get; set; }

        public DataColumnHeaderControl GetHeaderControl()
        {
            return HeaderControl;
        }

        private int _visibility; // Visibility.Visible

        /// <summary>Whether the grid shows the column.</summary>
        public Visibility Visibility
        {
            get { return (Visibility)_visibility; }
            set { _visibility = (int)value; OnPropertyChanged("Visibility"); }
        }

        /// <summary>The template of the column header; null shows Header as text.</summary>
        private DataTemplate _headerContentTemplate;

        public DataTemplate HeaderContentTemplate
        {
            get { return _headerContentTemplate; }
            set { _headerContentTemplate = value; OnPropertyChanged("HeaderContentTemplate"); }
        }

        /// <summary>The table that holds the column.</summary>
        public DataTable DataTable { get; internal set; }

        public override string ToString()
        {
            return _header ?? base.ToString();
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>A row of the grid's table: one cell per column of its table.</summary>
    public class DataRow
    {
        public static readonly Type StringType = typeof(string);
        public static readonly Type BooleanType = typeof(bool);
        public static readonly Type DoubleType = typeof(double);
        public static readonly Type Double = typeof(double);
        public static readonly Type Int32Type = typeof(int);

        private readonly Dictionary<DataColumn, DataCell> _cells = new Dictionary<DataColumn, DataCell>();

        /// <summary>The table that holds the row.</summary>
        public DataTable DataTable { get; internal set; }

        public object Tag { get; set; }

        /// <summary>True for the row the user is adding at the bottom of the grid.</summary>
        public bool IsNewlyAdded { get; set; }

        /// <summary>The cell of the given column; it is made on first use.</summary>
        public IDataCell this[DataColumn column]
        {
            get
            {
                if (column == null)
                {
                    return null;
                }
                DataCell cell;
                if (!_cells.TryGetValue(column, out cell))
                {
                    cell = new DataCell(this, column);
                    _cells.Add(column, cell);
                    OnCellCreated(cell);
                }
                return cell;
            }
        }

        /// <summary>The cell of the column at the given index of the row's table.</summary>
        public IDataCell this[int columnIndex]
        {
            get { return this[DataTable.Columns[columnIndex]]; }
        }

        public int ColumnCount
        {
            get { return DataTable == null ? 0 : DataTable.Columns.Count; }
        }

        /// <summary>Called once for each cell when it is made.</summary>
        protected virtual void OnCellCreated(DataCell cell)
        {
        }

        /// <summary>Called after a cell's value was set.</summary>
        protected internal virtual void OnCellValueChanged(DataCell cell)
        {
        }
    }

    /// <summary>The grid's table: columns and rows.</summary>
    public class DataTable
    {
        private readonly ObservableCollection<DataColumn> _columns = new ObservableCollection<DataColumn>();
        private readonly ObservableCollection<DataRow> _rows = new ObservableCollection<DataRow>();

        public DataTable()
        {
            _columns.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (DataColumn c in e.NewItems)
                    {
                        c.DataTable = this;
                    }
                }
            };
            _rows.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (DataRow r in e.NewItems)
                    {
                        r.DataTable = this;
                    }
                }
            };
        }

        public ObservableCollection<DataColumn> Columns
        {
            get { return _columns; }
        }

        public ObservableCollection<DataRow> Rows
        {
            get { return _rows; }
        }

        /// <summary>Removes every row.</summary>
        public virtual void Reset()
        {
            Rows.Clear();
        }


        /// <summary>A new row of this table; it is not added.</summary>
        public DataRow NewRow()
        {
            return new DataRow { DataTable = this };
        }
    }

}
