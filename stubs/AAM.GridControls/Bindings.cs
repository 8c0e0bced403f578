// Stand-in for the host's grid-control library (assembly AAM.GridControls), which is not available.
// Tables bound to a list of data items: one row per item, each column reads (and writes back) the
// item's value at its binding path, e.g. "[0]", "Name" or "Selections[2]".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>A column that shows the value found at a binding path of each row's data item.</summary>
    public class BindingDataColumn : DataColumn
    {
        private int _bindingMode = (int)System.Windows.Data.BindingMode.Default;
        private int _contentAlignment = (int)HorizontalAlignment.Stretch;
        private int _headerAlignment = (int)HorizontalAlignment.Stretch;

        public BindingDataColumn(string bindingPath)
        {
            BindingPath = bindingPath;
        }

        /// <summary>Takes the path, converter and mode of a WPF Binding (typed object so that callers
        /// without WPF can still choose the string constructor).</summary>
        public BindingDataColumn(object binding)
        {
            TakeBinding((Binding)binding);
        }

        private void TakeBinding(Binding binding)
        {
            BindingPath = binding.Path != null ? binding.Path.Path : null;
            Converter = binding.Converter;
            _bindingMode = (int)binding.Mode;
        }

        /// <summary>Where the value sits in a row's data item.</summary>
        public string BindingPath { get; private set; }

        /// <summary>Callers set the width as a nullable value; null leaves the automatic width.</summary>
        public new double? Width
        {
            get { return double.IsNaN(base.Width) ? (double?)null : base.Width; }
            set { base.Width = value ?? double.NaN; }
        }

        public BindingMode BindingMode
        {
            get { return (BindingMode)_bindingMode; }
            set { _bindingMode = (int)value; }
        }

        /// <summary>True unless the binding mode only reads.</summary>
        internal bool WritesBack
        {
            get { return _bindingMode == 0 || _bindingMode == 4; } // TwoWay or Default
        }

        private object _converter;

        public IValueConverter Converter
        {
            get { return (IValueConverter)_converter; }
            set { _converter = value; }
        }

        public HorizontalAlignment CellContentHorizontalAlignment
        {
            get { return (HorizontalAlignment)_contentAlignment; }
            set { _contentAlignment = (int)value; }
        }

        public HorizontalAlignment HeaderTextHorizontalAlignment
        {
            get { return (HorizontalAlignment)_headerAlignment; }
            set { _headerAlignment = (int)value; }
        }

        /// <summary>Reads the value at the binding path of an item.</summary>
        internal object ReadFrom(object item)
        {
            object value = BindingPathReader.Read(item, BindingPath);
            return _converter == null ? value : ConvertValue(value, false);
        }

        /// <summary>Writes a value to the binding path of an item.</summary>
        internal void WriteTo(object item, object value)
        {
            BindingPathReader.Write(item, BindingPath, _converter == null ? value : ConvertValue(value, true));
        }

        private object ConvertValue(object value, bool back)
        {
            IValueConverter converter = (IValueConverter)_converter;
            return back ? converter.ConvertBack(value, typeof(object), null, CultureInfo.CurrentCulture)
                : converter.Convert(value, typeof(object), null, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A row bound to one data item.</summary>
    public class BindingDataRow : DataRow
    {
        private bool _loading;

        public BindingDataRow(object dataItem)
        {
            DataItem = dataItem;
            INotifyPropertyChanged notifier = dataItem as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += (s, e) => Refresh();
            }
        }

        /// <summary>The item the row shows.</summary>
        public object DataItem { get; private set; }

        /// <summary>Reads every cell again from the data item.</summary>
        public void Refresh()
        {
            if (_loading || DataTable == null)
            {
                return;
            }
            foreach (BindingDataColumn column in DataTable.Columns.OfType<BindingDataColumn>())
            {
                ((DataCell)this[column]).LoadValue(column.ReadFrom(DataItem));
            }
        }

        protected override void OnCellCreated(DataCell cell)
        {
            BindingDataColumn column = cell.Column as BindingDataColumn;
            if (column != null)
            {
                cell.LoadValue(column.ReadFrom(DataItem));
            }
        }

        protected internal override void OnCellValueChanged(DataCell cell)
        {
            BindingDataColumn column = cell.Column as BindingDataColumn;
            if (column == null || !column.WritesBack || DataItem == null)
            {
                return;
            }
            _loading = true;
            try
            {
                column.WriteTo(DataItem, cell.Value);
            }
            finally
            {
                _loading = false;
            }
        }
    }

    /// <summary>A table with one row per item of its ItemsSource.</summary>
    public class BindingDataTable : DataTable
    {
        private IEnumerable _itemsSource;

        public BindingDataTable(IEnumerable<BindingDataColumn> columns)
        {
            if (columns != null)
            {
                foreach (BindingDataColumn column in columns)
                {
                    Columns.Add(column);
                }
            }
        }

        /// <summary>The data items; each becomes a row, and rows follow the list's changes.</summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                INotifyCollectionChanged old = _itemsSource as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= ItemsSource_CollectionChanged;
                }
                _itemsSource = value;
                INotifyCollectionChanged now = _itemsSource as INotifyCollectionChanged;
                if (now != null)
                {
                    now.CollectionChanged += ItemsSource_CollectionChanged;
                }
                Reset();
            }
        }

        /// <summary>Builds the rows again from the items.</summary>
        public override void Reset()
        {
            Rows.Clear();
            if (_itemsSource == null)
            {
                return;
            }
            foreach (object item in _itemsSource)
            {
                Rows.Add(new BindingDataRow(item));
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int index = e.NewStartingIndex;
                    foreach (object item in e.NewItems)
                    {
                        if (index >= 0 && index <= Rows.Count)
                        {
                            Rows.Insert(index++, new BindingDataRow(item));
                        }
                        else
                        {
                            Rows.Add(new BindingDataRow(item));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        DataRow row = Rows.OfType<BindingDataRow>().FirstOrDefault(r => ReferenceEquals(r.DataItem, item));
                        if (row != null)
                        {
                            Rows.Remove(row);
                        }
                    }
                    break;
                default:
                    Reset();
                    break;
            }
        }
    }

    /// <summary>Reads and writes values at a simple binding path: names, dots and [index] steps.</summary>
    internal static class BindingPathReader
    {
        public static object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path) || path == ".")
            {
                return item;
            }
            List<string> steps = Split(path);
            object current = item;
            foreach (string step in steps)
            {
                if (current == null)
                {
                    return null;
                }
                current = Get(current, step);
            }
            return current;
        }

        public static void Write(object item, string path, object value)
        {
            if (item == null || string.IsNullOrEmpty(path) || path == ".")
            {
                return;
            }
            List<string> steps = Split(path);
            object current = item;
            for (int i = 0; i < steps.Count - 1 && current != null; i++)
            {
                current = Get(current, steps[i]);
            }
            if (current != null)
            {
                Set(current, steps[steps.Count - 1], value);
            }
        }

        private static List<string> Split(string path)
        {
            List<string> steps = new List<string>();
            int start = 0;
            for (int i = 0; i <= path.Length; i++)
            {
                if (i == path.Length || path[i] == '.' || path[i] == '[')
                {
                    if (i > start)
                    {
                        steps.Add(path.Substring(start, i - start));
                    }
                    if (i < path.Length && path[i] == '[')
                    {
                        int end = path.IndexOf(']', i);
                        steps.Add(path.Substring(i, end - i + 1));
                        i = end;
                    }
                    start = i + 1;
                }
            }
            return steps;
        }

        private static object Get(object target, string step)
        {
            if (step.StartsWith("["))
            {
                string key = step.Substring(1, step.Length - 2);
                PropertyInfo indexer = FindIndexer(target.GetType(), key);
                if (indexer == null)
                {
                    return null;
                }
                object index = ConvertKey(indexer, key);
                try
                {
                    return indexer.GetValue(target, new[] { index });
                }
                catch (TargetInvocationException)
                {
                    return null;
                }
            }
            PropertyInfo property = target.GetType().GetProperty(step);
            return property == null ? null : property.GetValue(target, null);
        }

        private static void Set(object target, string step, object value)
        {
            if (step.StartsWith("["))
            {
                string key = step.Substring(1, step.Length - 2);
                PropertyInfo indexer = FindIndexer(target.GetType(), key);
                if (indexer != null && indexer.CanWrite)
                {
                    indexer.SetValue(target, ChangeType(value, indexer.PropertyType), new[] { ConvertKey(indexer, key) });
                }
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(step);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, ChangeType(value, property.PropertyType), null);
            }
        }

        private static PropertyInfo FindIndexer(Type type, string key)
        {
            int number;
            bool isNumber = int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            PropertyInfo found = null;
            foreach (PropertyInfo p in type.GetProperties())
            {
                ParameterInfo[] ps = p.GetIndexParameters();
                if (ps.Length != 1)
                {
                    continue;
                }
                if (isNumber && ps[0].ParameterType == typeof(int))
                {
                    return p;
                }
                if (ps[0].ParameterType == typeof(string) || ps[0].ParameterType == typeof(object))
                {
                    found = p;
                }
            }
            return found;
        }

        private static object ConvertKey(PropertyInfo indexer, string key)
        {
            Type keyType = indexer.GetIndexParameters()[0].ParameterType;
            if (keyType == typeof(int))
            {
                return int.Parse(key, CultureInfo.InvariantCulture);
            }
            return key;
        }

        private static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string && ((string)value).Length == 0 && target != typeof(string))
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (value is IConvertible)
            {
                return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            return value;
        }
    }
}
