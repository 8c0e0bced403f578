/*
 * Keeps an ordered dictionary of filter items, each a name mapped to two strings, and shows it as
 * a four-column grid of name, minimum, maximum and unit. Commands arrive through RunCommand, which
 * replaces or edits that dictionary and then calls BuildData. BuildData rebuilds RawData and a
 * fresh binding table from the dictionary, swaps it into Table and formats each row's cells.
 * Minimum and maximum values typed into earlier rows are carried into the rebuilt rows by name,
 * unless a Clear is in progress. GetPropertyFilter and GetFilterUnits read RawData to turn the
 * grid into filter conditions and units, and ExportTableModel copies it into a TableModel.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.Infrastructure;
using GridControls = BelneLia.TorroRex.GridControls;
using GridBindings = BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls.Filter;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyFilterViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( String property )
        {
            if ( null != PropertyChanged )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( property ) );
            }
        }
        #endregion

        #region Injection
        private IEventAggregator _eventAggregator;
        #endregion

        #region Constructors
        /// <summary>
        /// Setting EventAggregator through its property rather than the field runs the register
        /// hook for the injected aggregator. The Type string set here is later copied into exported
        /// table models.
        /// </summary>
        public VALVARIAPropertyFilterViewModel( IUnityContainer container, IEventAggregator eventAggregator )
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            Type = "VALVARIAPropertyFilterViewModel";
        }
        #endregion       

        #region Dependency properties
        /// <summary>
        /// Unity may inject this property again after construction. The setter does nothing when
        /// the same instance is assigned. Otherwise it unregisters from the old aggregator before
        /// registering with the new one.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                if ( _eventAggregator != value )
                {
                    if ( _eventAggregator != null )
                        UnregisterEvents( _eventAggregator );

                    _eventAggregator = value;

                    if ( _eventAggregator != null )
                        RegisterEvents( _eventAggregator );
                }
            }
        }
        #endregion

        #region Unregister and register event aggregator subscribers
        private void UnregisterEvents( IEventAggregator aggregator )
        {
            //Do nothing
        }

        private void RegisterEvents( IEventAggregator aggregator )
        {
            //Do nothing
        }
        #endregion


        #region Properties

        private GridControls.DataTable _table = null;
        public GridControls.DataTable Table
        {
            get { return _table; }
            private set
            {
                if ( _table != value )
                {
                    // The old binding table is detached from its source before Reset, and its
                    // source is emptied when it is a VALVARIADataCollection.
                    var oldValue = _table as GridBindings.BindingDataTable;
                    if ( oldValue != null )
                    {
                        var DataSource = oldValue.ItemsSource as VALVARIADataCollection;
                        oldValue.ItemsSource = null;
                        if ( DataSource != null )
                            DataSource.Clear();
                        oldValue.Reset();
                    }

                    _table = value;
                }
                // PropertyChanged is raised on every assignment, even when the same table is
                // assigned again.
                OnPropertyChanged( "Table" );
            }
        }

        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// RawData is the same object across rebuilds. BuildBindingData clears and refills its
        /// DataRecords rather than replacing it, so the new table's ItemsSource is always this
        /// collection's records.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            private set
            {
                _rawData = value;
                OnPropertyChanged( "RawData" );
            }
        }

        #endregion

        #region Build tabular data
        public override void BuildData()
        {
            // With no filter items dictionary nothing is rebuilt, and the current table and rows
            // are left as they are.
            if ( _filterItemsInfo == null )
                return;
            // The new table is built before it is assigned, so BuildBindingData can still see the
            // current Table and RawData when it decides whether to carry old minimum and maximum
            // values over.
            Table = BuildBindingData();
            // Formatting runs after the assignment and walks the new table's rows alongside
            // RawData.DataRecords by position.
            SetTableFormat( Table );
            IsDirty = false;
        }
        #endregion

        #region Binding and build data

        /// <summary>
        /// These are the fixed positions inside each record: 0 is the name, 1 the minimum, 2 the
        /// maximum and 3 the unit. CreateBindingFields, SetTableFormat and GetPropertyFilter all
        /// rely on them. GetPropertyFilter and GetFilterUnits read the unit through Last(), which
        /// matches index 3 only while a record has exactly four columns.
        /// </summary>
        private int _minvalueindex = 1;
        private int _maxvalueindex = 2;
        private int _unitindex = 3;

        /// <summary>
        /// Build binding field
        /// </summary>
        /// <returns></returns>
        public IEnumerable<GridBindings.BindingDataColumn> CreateBindingFields()
        {
            // Each column binds by index path ("[0]" to "[3]") into a record's columns. The Tag
            // strings become field names when the table is exported.
            List<GridBindings.BindingDataColumn> PropertyDataFields = new List<GridBindings.BindingDataColumn>();

            #region name column

            var DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if ( ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey( 0 ) )
            {
                DataColumnWidth = ColumnWidthSetting[0];
            }

            var NameDataColumn = new GridBindings.BindingDataColumn( "[0]" )
            {
                Header = Localization.VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = GridControls.DataRow.StringType,
                Width = new double?( 200 ),
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                Tag = "PropName",
                CanChangeVisibility = false,
			 CanSorting = true
            };

            PropertyDataFields.Add( NameDataColumn );

            #endregion

            #region min add column
            // Each editable column's width comes from ColumnWidthSetting, keyed by column index,
            // and falls back to the predefined default otherwise. For example, with a setting of
            // {2: 120}, the max column is 120 wide and the min and unit columns use the default.
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if ( ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey( _minvalueindex ) )
            {
                DataColumnWidth = ColumnWidthSetting[_minvalueindex];
            }

            var MinColumn = new GridBindings.BindingDataColumn( "[" + _minvalueindex.ToString() + "]" )
            {
                Header = Localization.VALVARIABasicScreensResource.ColumnHeaderMin,
                DefaultDataType = GridControls.DataRow.DoubleType,
                Width = new double?( DataColumnWidth ),
                Tag = "MinValue",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right

            };

            PropertyDataFields.Add( MinColumn );
            #endregion

            #region max add column
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if ( ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey( _maxvalueindex ) )
            {
                DataColumnWidth = ColumnWidthSetting[_maxvalueindex];
            }

            var MaxColumn = new GridBindings.BindingDataColumn( "[" + _maxvalueindex.ToString() + "]" )
            {
                Header = Localization.VALVARIABasicScreensResource.ColumnHeaderMax,
                DefaultDataType = GridControls.DataRow.DoubleType,
                Width = new double?( DataColumnWidth ),
                Tag = "MaxValue",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right

            };

            PropertyDataFields.Add( MaxColumn );
            #endregion

            #region unit add column
           
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if ( ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey( _unitindex ) )
            {
                DataColumnWidth = ColumnWidthSetting[_unitindex];
            }

            var UnitColumn = new GridBindings.BindingDataColumn( "[" + _unitindex.ToString() + "]" )
            {
                Header = Localization.VALVARIABasicScreensResource.ColumnHeaderUnit,
                DefaultDataType = GridControls.DataRow.StringType,
                Width = new double?( DataColumnWidth ),
                Tag = "PropUnit",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };

            PropertyDataFields.Add( UnitColumn );
            #endregion

            return PropertyDataFields;
        }

        /// <summary>
        /// Maps a filter item name to two strings. The first is the key used to look the property
        /// up; the second is the unit shown in the last column. The dictionary's enumeration order
        /// sets the row order of the grid.
        /// </summary>
        private Dictionary<string, List<string>> _filterItemsInfo = new Dictionary<string, List<string>>();

        /// <summary>
        /// Build binding data
        /// </summary>
        /// <returns></returns>
        public virtual GridControls.DataTable BuildBindingData()
        {
            var table = new GridBindings.BindingDataTable( CreateBindingFields() );
            // The property list is resolved from the container on every rebuild.
            IValvariaPropertyList _propertylist = this.UnityContainer.Resolve<IValvariaPropertyList>();

            List<VALVARIADataRecord> tmpList = new List<VALVARIADataRecord>();
            foreach ( var item in _filterItemsInfo )
            {
                var name = item.Key;
                // Despite the local names, Value[0] is only used as the lookup key for the row's
                // property, and Value[1] ends up in the unit column.
                var column_min = item.Value[0];
                var column_max = item.Value[1];

                VALVARIADataRecord prirecord = new VALVARIADataRecord();
                VALVARIADataTag tag = new VALVARIADataTag();
                tag.DataType = VALVARIADataColumnType.Property;
                tag.Property = _propertylist.Find( column_min );
                prirecord.DataColumns.Add( name );
                //property tag
                VALVARIADataRecord oldrecord = null;
                // Old values are carried over only when a table already exists, RawData has
                // records and no Clear is running. On the first build, after ClearData or during
                // Clear, every row starts with empty minimum and maximum.
                if(Table!=null&& RawData.DataRecords.Count != 0 && !_isClear)
                {
                    foreach ( var record in RawData.DataRecords )
                    {
                        // Rows are matched by exact, case-sensitive string equality between a
                        // record's name column and the dictionary key. The first match wins.
                        if(string.Equals(record[0].ToString(),item.Key))
                        {
                            oldrecord = record;
                            break;
                                
                        }
                    }
                }



                // A matched old record gives its minimum and maximum (positions 1 and 2). The unit
                // is always taken from the dictionary, so a unit change made through SetUnit
                // replaces the old one.
                if ( oldrecord != null )
                {
                    prirecord.DataColumns.Add( oldrecord[1] );
                    prirecord.DataColumns.Add( oldrecord[2] );
                }
                else
                {
                    prirecord.DataColumns.Add( null );
                    prirecord.DataColumns.Add( null );
                }

                

                
                prirecord.DataColumns.Add( column_max );
                prirecord.Tag = tag;
                tmpList.Add( prirecord );
            }

            // RawData is cleared only after the loop above has read every old record it needs.
            // Clearing it earlier would lose the carried-over values.
            RawData.Clear();
            foreach ( var item in tmpList )
            {
                RawData.DataRecords.Add( item );
            }
            table.ItemsSource = RawData.DataRecords;
            return table;
        }

        #endregion

        #region Phd SP command

        /// <summary>
        /// Dispatches commands by name. Names not listed here, and null or empty names, are
        /// ignored.
        /// </summary>
        public override void RunCommand( String commandname, object args )
        {
            if ( string.IsNullOrEmpty( commandname ) )
                return;

            switch ( commandname )
            {
                case "ExportTableModel":
                    {
                        // The built model is handed back through the result object passed in.
                        // Without such an object nothing is exported.
                        var result = args as VALVARIACommandGeneralResult;
                        if ( result == null )
                            break;
                        var tableModel = new TableModel();
                        ExportTableModel( Table as GridBindings.BindingDataTable, tableModel );
                        result.Result = tableModel;
                        break;
                    }

                case "SetUnit":
                    {
                        var ret = args as VALVARIACommandComplexResult;

                        // The payload's first parameter must be a non-empty name and its second
                        // the new unit.
                        if ( ret == null || ret.Parameters.Count < 2 || string.IsNullOrEmpty( ret.Parameters[0].ToString() ) )
                            break;
                        SetUnit( ret );

                        break;
                    }
                case "AddProperty":
                    {
                        var ret = args as VALVARIACommandGeneralResult;
                        // AddProperty reads four strings: name, lookup key, unit, and an insert
                        // position that may be empty. An empty list is ignored.
                        if ( ret == null || ret.Parameter == null || !( ret.Parameter is List<string> ) )
                            return;

                        var data = ret.Parameter as List<string>;
                        if ( data.Count == 0 )
                            return;
                        AddProperty( data );
                        break;
                    }
                case "RemoveProperty":
                    {
                        var ret = args as VALVARIACommandGeneralResult;
                        if ( ret == null || ret.Parameter == null || !( ret.Parameter is List<string> ) )
                            return;

                        // Only the first string, the name, is used for removal.
                        var data = ret.Parameter as List<string>;
                        if ( data.Count == 0 )
                            return;
                        RemoveProperty( data );
                        break;
                    }
                case "SetFilterItemsInfo":
                    {
                        // A null or empty dictionary leaves the current one in place. A non-empty
                        // one replaces it by reference and triggers a rebuild.
                        var data = args as Dictionary<string, List<string>>;
                        if ( data == null || !data.Any() )
                            break;
                        _filterItemsInfo = data;
                        BuildData();
                        break;
                    }
                case "Clear":
                    {
                        // The flag is set only for the duration of this rebuild. It makes
                        // BuildBindingData drop all old minimum and maximum values while keeping
                        // every filter item.
                        _isClear = true;
                        BuildData();
                        _isClear = false;
                        break;
                    }
            }
        }

        private void SetUnit( VALVARIACommandComplexResult ret )
        {
            var name = ret.Parameters[0].ToString();
            var val = ret.Parameters[1];

            // The dictionary entry is replaced through the indexer while it is being enumerated.
            // The break right after the rebuild keeps the loop from advancing over the changed
            // dictionary.
            foreach ( var item in _filterItemsInfo )
            {
                // The entry is rewritten only when the new unit is non-empty and differs from the
                // stored one. For example, if "A" is stored with unit "u1", SetUnit("A", "u2")
                // rewrites it and rebuilds; SetUnit("A", "u1") does nothing.
                if ( string.Equals( item.Key, name ) && val != null && !string.IsNullOrEmpty( val.ToString() )
                    && !val.ToString().Equals( item.Value[1] ) )
                {
                    _filterItemsInfo[item.Key] = new List<string> { item.Value[0], val.ToString() };
                    BuildData();
                    break;

                }
            }
        }

        private void SetTableFormat( GridControls.DataTable table )
        {

            var minIndex = _minvalueindex;
            var maxIndex = _maxvalueindex;
            var unitIndex = _unitindex;


            for ( var i = 0; i < table.Rows.Count; i++ )
            {
                var row = table.Rows[i];
                // Row i of the table is paired with RawData.DataRecords[i]. This holds because the
                // table's ItemsSource is that same records collection.
                var tagData = RawData.DataRecords[i].Tag as VALVARIADataTag;
                // Rows whose property has no unit set get a read-only unit cell, and only their
                // minimum and maximum cells are styled as editable.
                if ( tagData == null || tagData.Property.Units == null )
                {
                    table.Rows[i][table.Columns[unitIndex]].IsReadOnly = true;
                    UpdateFontStyleDataCell( table.Rows[i][table.Columns[minIndex]] as GridControls.IDataCell );
                    UpdateFontStyleDataCell( table.Rows[i][table.Columns[maxIndex]] as GridControls.IDataCell );
                }
                else
                {
                    // Rows with units get a suggestion combo filled with the property's unit
                    // names, in the order the unit collection enumerates them.
                    table.Rows[i][table.Columns[unitIndex]].UIType = GridControls.CellUIType.ComboSuggestion;
                    UpdateFontStyleDataCell( table.Rows[i][table.Columns[unitIndex]] as GridControls.IDataCell );
                    UpdateFontStyleDataCell( table.Rows[i][table.Columns[minIndex]] as GridControls.IDataCell );
                    UpdateFontStyleDataCell( table.Rows[i][table.Columns[maxIndex]] as GridControls.IDataCell );

                    var units = new List<string>();
                    string propertyName;
                    foreach ( IValvariaUnitValue item in tagData.Property.Units.Values )
                    {
                        units.Add( item.Name );
                    }

                    table.Rows[i][table.Columns[unitIndex]].ItemsSource = units;
                    propertyName = ( table.Rows[i][table.Columns[0]]).ToString();
                    // Four known property names get localized tooltips; any other name is shown as
                    // its own tooltip. The continue statements only end the current row's
                    // iteration.
                    switch ( propertyName )
                    {
                        case "Density":
                            table.Rows[i][table.Columns[0]].Tooltip =
                                Localization.VALVARIABasicScreensResource.TooltipDensity;
                            continue;
                        case "Sulfur":
                            table.Rows[i][table.Columns[0]].Tooltip =
                                Localization.VALVARIABasicScreensResource.TooltipSulfur;
                            continue;
                        case "TAN(mg KOH/g)":
                            table.Rows[i][table.Columns[0]].Tooltip =
                                Localization.VALVARIABasicScreensResource.TooltipTAN;
                            continue;
                        case "Pour Point":
                            table.Rows[i][table.Columns[0]].Tooltip =
                                Localization.VALVARIABasicScreensResource.TooltipPourPoint;
                            continue;
                        default:
                            table.Rows[i][table.Columns[0]].Tooltip = (table.Rows[i][table.Columns[0]]).ToString();
                            continue;
                    }
                }
            }
        }

        private void AddProperty( List<string> info )
        {
            // pos stays -1 when no position is given, so the new item is appended at the end. If a
            // position is given but cannot be parsed, int.TryParse sets pos to 0, so the item goes
            // first.
            var pos = -1;
            if (!string.IsNullOrEmpty(info[3]))
                int.TryParse(info[3],out pos);

            var filterItemsInfo = new Dictionary<string, List<string>>();
            int index = 0;
            // The dictionary is copied into a new one so the new item can be inserted just before
            // the entry at enumeration position pos. Example: {A, B, C} with info ["X", "k", "u",
            // "1"] becomes {A, X, B, C}. A pos at or beyond the count falls through to the append
            // below.
            foreach (var item in _filterItemsInfo)
            {
                if (index == pos && !_filterItemsInfo.ContainsKey(info[0]))
                {
                    filterItemsInfo.Add( info[0], new List<string>() { info[1], info[2] } );
                }

                filterItemsInfo.Add( item.Key, item.Value );
                index++;
            }

            // If the name already exists, the existing entry is kept with its old values.
            if (!filterItemsInfo.ContainsKey(info[0]))
            {
                filterItemsInfo.Add( info[0], new List<string>() { info[1], info[2] } );
            }

            _filterItemsInfo = filterItemsInfo;
            BuildData();
        }

        private void RemoveProperty( List<string> info )
        {
            // The entry is removed inside the loop, and the immediate break keeps the enumerator
            // from moving on. An unknown name removes nothing, but the grid is still rebuilt.
            foreach ( var item in _filterItemsInfo )
            {
                if ( string.Equals( item.Key, info[0] ) )
                {
                    _filterItemsInfo.Remove( item.Key );
                    break;
                }
            }

            BuildData();
        }

        private void ExportTableModel( GridBindings.BindingDataTable table, TableModel model )
        {
            // Columns whose Tag is an empty string are left out of the model. Columns with a null
            // Tag are kept without a Field.
            model.Type = Type;
            foreach ( GridControls.DataColumn column in table.Columns )
            {
                var colm = new Column
                {
                    Header = column.Header,
                    Type = column.DefaultDataType.ToString(),
                    IsKey = false,
                    IsVisible = true
                };
                if ( column.Tag != null )
                {
                    var tagStr = column.Tag.ToString();
                    if ( string.IsNullOrEmpty( tagStr ) )
                        continue;
                    colm.Field = tagStr;
                }

                model.Columns.Add( colm );
            }
            //ID col
            var idCol = new Column
            {
                Header = "ID",
                Type = ( typeof( string ) ).ToString(),
                IsKey = true,
                IsVisible = false,
                Field = "ID"
            };
            model.Columns.Add( idCol );


            // Each row's values are written as strings, with null becoming an empty string,
            // followed by its position as the ID: "0", "1", "2" and so on.
            int id = 0;
            foreach ( var rawData in RawData.DataRecords )
            {
                Row row = new Row();
                foreach ( var col in rawData.DataColumns )
                {
                    if ( col != null )
                        row.RowData.Add( col.ToString() );
                    else
                        row.RowData.Add( string.Empty );
                }
                row.RowData.Add( id.ToString() );
                id++;

                var rowTag = new Tag();
                rowTag.Name = "RowTag";

                var itemTag = rawData.Tag as VALVARIADataTag;

                if ( itemTag != null && itemTag.Property != null )
                {
                    rowTag.TagDatas.Add( new TagData { Name = "PropertyName", DataName = "PropertyName", DataValue = itemTag.Property.Name } );
                    // Unit names are joined with a trailing separator. Units "a" and "b" give
                    // "a;b;". The Units tag is added only when at least one unit exists.
                    if ( itemTag.Property.Units != null && itemTag.Property.Units.Values != null && itemTag.Property.Units.Values.Count() > 0 )
                    {
                        var sb = new System.Text.StringBuilder();
                        foreach ( var item in itemTag.Property.Units.Values )
                        {
                            sb.Append( item.Name ); ;
                            sb.Append( ";" );
                        }

                        var unitvals = sb.ToString();
                        if ( !string.IsNullOrEmpty( unitvals ) )
                            rowTag.TagDatas.Add( new TagData { Name = "Units", DataName = "Units", DataValue = unitvals } );
                    }
                }
                row.RowTag = rowTag;
                model.Rows.Add( row );
            }
        }
        protected void UpdateFontStyleDataCell( GridControls.IDataCell iDataCell )
        {
            VALVARIAUtility.SetUserModifiableFontStyle( iDataCell );
        }

        #endregion
        #region Properties
        public IValvariaCase Case
        {
            // The current case is looked up from the document on every read. Assignments are
            // accepted and ignored.
            get => _container.Resolve<IValvariaDocument>().GetCurrentCase();
            set { }
        }
        #endregion

        /// <summary>
        /// Get property filter conditions
        /// </summary>
        /// <returns></returns>

        public ObservableCollection<VALVARIAItemFilterCondition> GetPropertyFilter()
        {
            var filter = new ObservableCollection<VALVARIAItemFilterCondition>();

            // Each record yields up to two conditions: a filled minimum becomes GreaterThan and a
            // filled maximum becomes LessThan, both tagged with the row's unit. For example, a row
            // ["S", 0.5, 2.0, "u"] gives "> 0.5" and "< 2.0"; a row with both empty gives none.
            foreach ( var item in RawData.DataRecords )
            {
                if(item.DataColumns[_minvalueindex]!=null)
                {
                    var parameter = item.Tag as VALVARIADataTag;
                    // The min and max columns are typed as doubles, and the cell value is read
                    // here as a boxed double.
                    double val = ( item.DataColumns[_minvalueindex] as double? ).Value;
                    var op = DataColumnFilterOperator.GreaterThan;
                    filter.Add( new VALVARIAItemFilterCondition()
                    {
                        FieldName = parameter.Property.Name,
                        SupplementaryFieldName = item[0].ToString(),
                        DataType = typeof( double ),
                        Operand = val,
                        Operator = op,
                        Unit = item.DataColumns.Last() != null ? item.DataColumns.Last().ToString() : string.Empty
                    } );
                }

                if ( item.DataColumns[_maxvalueindex] != null )
                {
                    VALVARIADataTag parameter = item.Tag as VALVARIADataTag;
                    double val = ( item.DataColumns[_maxvalueindex] as double? ).Value;
                    var op = DataColumnFilterOperator.LessThan;
                    filter.Add( new VALVARIAItemFilterCondition()
                    {
                        FieldName = parameter.Property.Name,
                        SupplementaryFieldName = item[0].ToString(),
                        DataType = typeof( double ),
                        Operand = val,
                        Operator = op,
                        Unit = item.DataColumns.Last()!= null ? item.DataColumns.Last().ToString() : string.Empty
                    } );
                }

            }
            return filter;
        }

        public List<string> GetFilterUnits()
        {
            var returnList = new List<string>();
            // Returns one unit per record in row order, using an empty string where the unit
            // column is null.
            foreach(var item in RawData.DataRecords)
            {
                returnList.Add( item.DataColumns.Last() != null ? item.DataColumns.Last().ToString() : string.Empty );
            }

            return returnList;
        }

        #region unit
        /// <summary>
        /// convert SI unit to other unit.
        /// </summary>
        /// <param name="dimensionname">dimension name</param>
        /// <param name="unitname">unit name</param>
        /// <param name="sivalue">SI value</param>
        /// <returns>other value</returns>
        public double ConvertSIToUnit( string dimensionname, string unitname, double sivalue )
        {
            IValvariaUnitDimension dimension = (_container.Resolve <IValvariaUnitTable>()).FindDimension(dimensionname);
            // When the dimension or the unit cannot be found, the SI value is returned unchanged
            // rather than failing.
            if (dimension == null)
                return sivalue;

            IValvariaUnitValue unit = dimension.FindValue(unitname);
            if (unit == null)
                return sivalue;

            //convert from SI to this value
            return unit.ConvertSIToThis(sivalue);
        }

        #endregion

        /// <summary>
        /// Reset data of property filter view
        /// </summary>
        public override void ClearData()
        {
            var prvDataTable = Table as GridBindings.BindingDataTable;
            // The old table's ItemsSource is detached before Table is set to null, so the setter
            // finds no data collection to clear and only resets the table.
            if ( prvDataTable != null )
                prvDataTable.ItemsSource = null;
            Table = null;
            // Filter items are kept, so the next BuildData rebuilds every row with empty minimum
            // and maximum, because Table is now null.
            _rawData.Clear();
        }

        #region property

        /// <summary>
        /// Set only while RunCommand handles "Clear". It tells BuildBindingData to skip carrying
        /// over old minimum and maximum values.
        /// </summary>
        private bool _isClear;

        #endregion
    }
}
