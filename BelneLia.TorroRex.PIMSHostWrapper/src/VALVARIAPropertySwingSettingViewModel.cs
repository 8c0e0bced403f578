/*
 * Edits which swing option (Up, Down or Average) applies to each property, in a grid with one
 * read-only property column and one boolean column per option. Setting CutCrudesObject fills
 * PropertyOptions with the properties checked for any swing cut. Each one gets the user's saved
 * option, else the PIMS default, else Average. BuildData turns those options into rows and sets
 * the header check states. Checking a cell updates PropertyOptions and unchecks the row's other
 * options; checking a header sets its whole column true. The save command writes PropertyOptions
 * back as integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    internal class VALVARIAPropertySwingSettingViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Column 0 holds the property code, and option columns follow from index 1. A column's
        /// index is 1 plus the option's position in _options, so Average is column 3.
        /// </summary>
        private readonly int _propertyColumnIndex = 0;
        private readonly int _optionsColumnStartIndex = 1;
        /// <summary>
        /// This order fixes both the option column order and the order of boolean cells in each
        /// record, so the two stay aligned.
        /// </summary>
        private readonly SwingType[] _options = new SwingType[] { SwingType.Up, SwingType.Down, SwingType.Average };
        IValvariaCutCrudes _valvariaCutCrudes;
        /// <summary>
        /// Resolved from the document's current case on every access, so it always reflects
        /// whichever case is current at that moment.
        /// </summary>
        private IValvariaPIMSTables PimsTable
        {
            get
            {
                return base.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        public IValvariaCutCrudes CutCrudesObject
        {
            get
            {
                return _valvariaCutCrudes;
            }
            set
            {
                // A null assignment is ignored and keeps the previous object. A non-null one
                // rebuilds PropertyOptions at once, which reads the PIMS tables.
                if (value != null)
                {
                    _valvariaCutCrudes = value;
                    InitPropertyOptions();
                }
            }
        }

        /// <summary>
        /// Maps each shown property code to its chosen option. The grid edits it and the save
        /// command writes it out. It stays null until a non-null CutCrudesObject is assigned.
        /// </summary>
        protected Dictionary<string, SwingType> PropertyOptions { get; private set; }

        DataTable _table;
        public DataTable Table
        {
            get { return _table; }
            // When the old table's items source is a VALVARIADataCollection, it is cleared before
            // being replaced.
            private set
            {
                if (_table != null)
                {
                    BindingDataTable table = _table as BindingDataTable;
                    if (table != null)
                    {
                        VALVARIADataCollection data = table.ItemsSource as VALVARIADataCollection;
                        if (data != null)
                        {
                            data.Clear();
                        }
                    }
                }
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Created at construction so the constructor can subscribe to its PropertyChanged. The
        /// handler expects record edits to arrive through that subscription.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();
        protected VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Set by the SetControlTemplate command and read only while option columns are built. A
        /// template set after BuildData does not reach columns that already exist.
        /// </summary>
        protected ControlTemplate OptionColumnControlTemplate { get; private set; }


        /// <summary>
        /// Rebuilt on every access by casting each stored integer to SwingType, so changes to the
        /// source are seen but the result is a fresh copy.
        /// </summary>
        protected Dictionary<string, SwingType> UserPropertySwingCutOption
        {
            get
            {
                Dictionary<string, SwingType> propSwingOption = new Dictionary<string, SwingType>();
                foreach (KeyValuePair<string, int> kvp in CutCrudesObject.UserPropertySwingCutOption)
                {
                    propSwingOption.Add(kvp.Key, (SwingType)kvp.Value);
                }

                return propSwingOption;
            }
        }
        /// <summary>
        /// Same conversion for the defaults from the PIMS tables, also rebuilt on every access.
        /// </summary>
        protected Dictionary<string, SwingType> DefaultSwingCutOption
        {
            get
            {
                Dictionary<string, SwingType> propSwingOption = new Dictionary<string, SwingType>();
                foreach (KeyValuePair<string, int> kvp in PimsTable.GetDefaultSwingCutOption())
                {
                    propSwingOption.Add(kvp.Key, (SwingType)kvp.Value);
                }

                return propSwingOption;
            }
        }

        public VALVARIAPropertySwingSettingViewModel()
        {
            // Cell edits from any record of RawData are handled by RawData_PropertyChanged for the
            // whole life of the view model.
            this.RawData.PropertyChanged += RawData_PropertyChanged;
            SaveSettingCommand = new DelegateCommand<object>(ExecuteSaveSettingCommand);
        }

        /// <summary>
        /// Needs PropertyOptions, so CutCrudesObject must be set first. Table is assigned before
        /// the headers are formatted because FormatAllOptionColumn reads Table's columns and rows.
        /// </summary>
        public override void BuildData()
        {
            this.Table = BuildBindingData();
            this.FormatAllOptionColumn();
        }

        private DataTable BuildBindingData()
        {
            // Columns are created before the rows so that column order matches the cell order
            // appended in BuildDataRecord.
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildRawData();
            table.ItemsSource = this.RawData.DataRecords;
            return table;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            columns.Add(BuildPropertyColumn());
            columns.AddRange(BuildOptionsColumns());
            return columns;
        }

        private VALVARIADataColumnWithSetting BuildPropertyColumn()
        {
            double columnWidth = this.GetColumnWidth(_propertyColumnIndex) == null ? 140 : this.GetColumnWidth(_propertyColumnIndex).Value;
            var tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Property,
            };
            // Columns are named by bracketed index: "[0]" here, and "[1]" to "[3]" for the
            // options.
            var dataColumn = new VALVARIADataColumnWithSetting(string.Format("[{0}]", _propertyColumnIndex))
            {
                Header = VALVARIABasicScreensResource.TextPropertyTagColumn,
                DefaultDataType = GridControls.DataRow.StringType,
                Width = columnWidth,
                Tag = tag,
				BindingMode = System.Windows.Data.BindingMode.TwoWay,
				IsReadOnly = true
			};
            return dataColumn;
        }

        private List<VALVARIADataColumnWithSetting> BuildOptionsColumns()
        {
            List<VALVARIADataColumnWithSetting> columns = new List<VALVARIADataColumnWithSetting>();

            int optionIndex = 0;
            foreach (SwingType option in _options)
            {
                // Example: Up gets index 1 and name "[1]", Down 2 and Average 3. A saved width for
                // that index overrides the default of 60.
                int columnIndex = _optionsColumnStartIndex + optionIndex;
                double columnWidth = this.GetColumnWidth(columnIndex) == null ? 60 : this.GetColumnWidth(columnIndex).Value;
                // The OpenTower type is what IsOptionColumn uses to mark an option column.
                // CustomizedObject carries the enum name that GetSwingTypeStringFromColumn later
                // parses back.
                var tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.OpenTower,
                    CustomizedObject = option.ToString(),
                };
                var dataColumn = new VALVARIADataColumnWithSetting(string.Format("[{0}]", columnIndex))
                {
                    Header = GetDisplayTextFromSwingTypeEnum(option),
                    DefaultDataType = GridControls.DataRow.BooleanType,
                    Width = columnWidth,
                    Tag = tag,
					BindingMode = System.Windows.Data.BindingMode.TwoWay,
					NormalTemplate = this.OptionColumnControlTemplate
				};
                // Changes to a column's header check box go to Column_PropertyChanged.
                dataColumn.PropertyChanged += Column_PropertyChanged;
                columns.Add(dataColumn);

                optionIndex++;
            }
            return columns;
        }

      
        private void BuildRawData()
        {
            // Clearing first keeps a rebuild from duplicating rows. One row is added per key of
            // PropertyOptions.
            RawData.Clear();
            foreach (string property in PropertyOptions.Keys)
            {
                VALVARIADataRecord record = this.BuildDataRecord(property);
                if (record != null)
                {
                    RawData.DataRecords.Add(record);
                }
            }
        }

        private VALVARIADataRecord BuildDataRecord(string property)
        {
            // Returns null for an empty or unknown code, and BuildRawData then skips that row.
            if (string.IsNullOrEmpty(property) || !PropertyOptions.ContainsKey(property))
            {
                return null;
            }
            VALVARIADataRecord record = new VALVARIADataRecord();
            // Cell 0 is the code, and each following cell is true only where the option matches.
            // For example, Down gives false, true, false.
            record.DataColumns.Add(property);
            foreach (SwingType columOption in _options)
            {
                record.DataColumns.Add(PropertyOptions[property] == columOption);
            }

            return record;
        }

        private void FormatAllOptionColumn()
        {
            // FormatOptionColumn skips non-option columns, so the property column's header is left
            // unchanged.
            foreach (GridControls.DataColumn dataColumn in this.Table.Columns)
            {
                FormatOptionColumn(dataColumn);
            }
        }
        private void FormatOptionColumn(GridControls.DataColumn dataColumn)
        {
            if (IsOptionColumn(dataColumn))
            {
                VALVARIADataColumnWithSetting column = dataColumn as VALVARIADataColumnWithSetting;
                if (column != null)
                {
                    // The header becomes true only when every row of the column is true. With no
                    // rows it is false.
                    column.IsChecked = IsOptionColumnChecked(dataColumn);
                }
            }
        }

        /// <summary>
        /// Only a header changing to true acts, by setting that column's cell true in every row.
        /// Unchecking or a null state leaves the cells unchanged.
        /// </summary>
        private void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsChecked"))
            {
                VALVARIADataColumnWithSetting dataColumn = sender as VALVARIADataColumnWithSetting;
                if (dataColumn != null)
                {
                    if (dataColumn.IsChecked != null)
                    {
                        if (dataColumn.IsChecked.Value)
                        {
                            foreach (DataRow row in this.Table.Rows)
                            {
                                row[dataColumn].Value = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a cell edit in any record. It ignores events with a sender that is not a record,
        /// args carrying no new value, a name that yields no column index, or a new value that is
        /// not a bool.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null)
                return;

            PropertyChangedWithValueEventArgs eventArgs = e as PropertyChangedWithValueEventArgs;

            if (eventArgs == null)
                return;

            int properytyIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (properytyIndex < 0)
            {
                return;
            }

            bool isChecked;
            if (eventArgs.NewValue is bool)
            {
                isChecked = (bool)eventArgs.NewValue;
            }
            else
            {
                return;
            }

            // A cell set true stores its option and unchecks the row's other option cells.
            // Example: checking Up on an Average row stores Up and sets columns 2 and 3 false. A
            // cell set false leaves PropertyOptions as it was and only refreshes the header.
            if (isChecked)
            {
                UpdatePropertyOptions(GetPropertyFromRecord(record), GetSwingTypeStringFromColumn(properytyIndex));
                UpdateCurrentRecord(record, properytyIndex);
            }
            FormatOptionColumn(this.Table.Columns[properytyIndex]);
        }

        /// <summary>
        /// Sets every option cell of the record false except the one just checked. IsOptionColumn
        /// keeps the property column out.
        /// </summary>
        private void UpdateCurrentRecord(VALVARIADataRecord record, int currentColumnIndex)
        {
            for (int i = 0; i < this.Table.Columns.Count; i++)
            {
                if (IsOptionColumn(i) && i != currentColumnIndex)
                {
                    record[i] = false;
                }
            }
        }

        /// <summary>
        /// Falls back to an empty string when the record is null or cell 0 is not a string.
        /// </summary>
        private string GetPropertyFromRecord(VALVARIADataRecord record)
        {
            if (record != null)
            {
                string stringVal = record[_propertyColumnIndex] as string;
                if (stringVal != null)
                {
                    return stringVal;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads back the enum name stored in the column tag, for example "Down" for column 2.
        /// Returns an empty string if the column has no tag or the tag holds no string.
        /// </summary>
        private string GetSwingTypeStringFromColumn(int columnIndex)
        {
            VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromColumn(this.Table.Columns[columnIndex]);
            if (tag != null)
            {
                string optionString = tag.CustomizedObject as string;
                if (optionString != null)
                {
                    return optionString;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Ignored unless the option parses as a SwingType and the property is already a key, so
        /// this never adds keys.
        /// </summary>
        private void UpdatePropertyOptions(string property, string option)
        {
            SwingType swingTypeEnum;
            if (Enum.TryParse(option, out swingTypeEnum) && this.PropertyOptions.ContainsKey(property))
            {
                PropertyOptions[property] = swingTypeEnum;
            }
        }

        #region IValvariaCommand
        /// <summary>
        /// Unknown command names are ignored. "IsOptionColumn" answers by writing into the passed
        /// VALVARIACommandGeneralResult.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                // Lets the grid tell option columns from the property column. If the argument is
                // not a result or its parameter is not a column, the result is left unchanged.
                case ("IsOptionColumn"):
                    VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                    GridControls.DataColumn dataColumn;
                    if (result != null && (dataColumn = result.Parameter as GridControls.DataColumn) != null)
                    {
                        result.Result = this.IsOptionColumn(dataColumn);
                    }
                    break;
                // Has to arrive before BuildData for the template to be used by the option
                // columns.
                case ("SetControlTemplate"):
                    ControlTemplate template = args as ControlTemplate;
                    if (template != null)
                    {
                        this.OptionColumnControlTemplate = template;
                    }
                    break;
                default: break;
            }
        }
        #endregion IValvariaCommand

        #region GridControl Utility
        /// <summary>
        /// Returns null when ColumnWidthSetting is null or has no entry for the index, and callers
        /// then use their own default width.
        /// </summary>
        private double? GetColumnWidth(int columnIndex)
        {
            double? odlWidth = null;
            if (this.ColumnWidthSetting != null
                && this.ColumnWidthSetting.ContainsKey(columnIndex))
            {
                odlWidth = this.ColumnWidthSetting[columnIndex];
            }
            return odlWidth;
        }

        /// <summary>
        /// Maps the enum name to localized header text. Any other value gives an empty header.
        /// </summary>
        private string GetDisplayTextFromSwingTypeEnum(SwingType option)
        {
            string optionStr = string.Empty;
            switch (option.ToString())
            {
                case ("Up"):
                    {
                        optionStr = VALVARIAPimsWrapperResource.TextSwingTypeUp;
                        break;
                    }
                case ("Down"):
                    {
                        optionStr = VALVARIAPimsWrapperResource.TextSwingTypeDown;
                        break;
                    }
                case ("Average"):
                    {
                        optionStr = VALVARIAPimsWrapperResource.TextSwingTypeAverage;
                        break;
                    }
                default: break;
            }
            return optionStr;
        }
        /// <summary>
        /// An option column is one whose tag has the OpenTower type. A column without a tag is not
        /// an option column.
        /// </summary>
        private bool IsOptionColumn(GridControls.DataColumn column)
        {
            VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromColumn(column);
            if (tag != null)
            {
                if (tag.DataType == VALVARIADataColumnType.OpenTower)
                {
                    return true;
                }
            }
            return false;
        }
        private bool IsOptionColumn(int columnIndex)
        {
            return this.IsOptionColumn(this.Table.Columns[columnIndex]);
        }
        /// <summary>
        /// Only true or false is ever returned: false for no rows or any null or false cell, and
        /// true when every cell is true.
        /// </summary>
        private bool? IsOptionColumnChecked(GridControls.DataColumn column)
        {
            List<bool?> optionColumnValues = this.GetOptionColumnValues(column);
            if (optionColumnValues.Count == 0)
            {
                return false;
            }
            bool isChecked = true;
            foreach (bool? value in optionColumnValues)
            {
                if (value == null || value == false)
                {
                    isChecked = false;
                    break;
                }
            }
            return isChecked;

        }

        /// <summary>
        /// Holds one entry per row, with a missing cell or non-bool value recorded as null. A
        /// non-option column gives an empty list.
        /// </summary>
        private List<bool?> GetOptionColumnValues(GridControls.DataColumn column)
        {
            List<bool?> values = new List<bool?>();
            if (IsOptionColumn(column))
            {
                foreach (GridControls.DataRow row in this.Table.Rows)
                {
                    if (row[column] != null
                        && row[column].Value is bool)
                    {
                        bool isChecked = (bool)row[column].Value;
                        values.Add(isChecked);
                    }
                    else
                    {
                        values.Add(null);
                    }
                }
            }
            return values;
        }

        #endregion GridControl Utility

        /// <summary>
        /// Each property is looked up in order: the user's saved option, then the PIMS default,
        /// then Average. For example, a code found in neither dictionary gets Average.
        /// </summary>
        private void InitPropertyOptions()
        {
            PropertyOptions = new Dictionary<string, SwingType>();

            List<string> propertyCodesMappedToSelectedSwingCutCodes = GetPropertyCodesMappedToSelectedSwingCutCodes();
            foreach (string propertyCode in propertyCodesMappedToSelectedSwingCutCodes)
            {
                if (UserPropertySwingCutOption.ContainsKey(propertyCode))
                {
                    PropertyOptions.Add(propertyCode, UserPropertySwingCutOption[propertyCode]);
                }
                else if (DefaultSwingCutOption.ContainsKey(propertyCode))
                {
                    PropertyOptions.Add(propertyCode, DefaultSwingCutOption[propertyCode]);
                }
                else
                {
                    PropertyOptions.Add(propertyCode, SwingType.Average);
                }
            }            
        }

        /// <summary>
        /// Collects the names of Swing-type cuts across all towers. Distinct drops a name that
        /// repeats in several towers.
        /// </summary>
        private List<string> GetSelectedSwingCutCodes()
        {
            List<string> result = new List<string>();
            foreach (IValvariaCutCrudesTower tower in CutCrudesObject.TowerList.Towers)
            {
                foreach (IValvariaCutCrudesTowerCut cut in tower.CutList.Cuts)
                {
                    if (cut.Type.Equals(VALVARIACutCrudesTowerCutType.Swing))
                    {
                        result.Add(cut.Name);
                    }
                }
            }

            return result.Distinct().ToList();
        }

        /// <summary>
        /// A property counts as mapped only when it has an assay manager property instance, and it
        /// is listed by its PIMS code.
        /// </summary>
        private List<string> GetAllMappedPropertyCodes()
        {
            List<string> properties = new List<string>();
            foreach (IValvariaCutCrudesPropertyInfo info in PimsTable.PropInfoList)
            {
                if (info.AssayManagerPropInstance != null)
                {
                    properties.Add(info.PIMSPropertyCode);
                }
            }

            return properties;
        }

        /// <summary>
        /// Returns false when either the cut or the property is missing from the table info;
        /// otherwise it returns that entry's IsChecked flag.
        /// </summary>
        private bool IsCutPropertyChecked(string cutCode, string propertyCode)
        {
            bool result = false;
            if (CutCrudesObject.PropertyCutTableInfoDic.ContainsKey(cutCode) && CutCrudesObject.PropertyCutTableInfoDic[cutCode].ContainsKey(propertyCode))
            {
                result = CutCrudesObject.PropertyCutTableInfoDic[cutCode][propertyCode].IsChecked;
            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as any of the swing cuts has this property checked.
        /// </summary>
        private bool IsPropertyCodeMappedToSelectedSwingCutCodes(string propertyCode, List<string> swingCutCodes)
        {
            bool result = false;
            foreach(string cutCode in swingCutCodes)
            {
                if(IsCutPropertyChecked(cutCode, propertyCode))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private List<string> GetPropertyCodesMappedToSelectedSwingCutCodes()
        {
            // The swing cut codes are computed once here and reused for every property in the
            // filter.
            List<string> swingCutCodes = GetSelectedSwingCutCodes();

            return GetAllMappedPropertyCodes().Where(propertyCode => IsPropertyCodeMappedToSelectedSwingCutCodes(propertyCode, swingCutCodes)).ToList();
        }


        public ICommand SaveSettingCommand { get; private set; }
        /// <summary>
        /// Replaces the stored user options with the current PropertyOptions, converting each enum
        /// to its integer. Saved options for properties not shown are dropped.
        /// </summary>
        private void ExecuteSaveSettingCommand(object args)
        {
            CutCrudesObject.UserPropertySwingCutOption.Clear();
            foreach (KeyValuePair<string, SwingType> kvp in PropertyOptions)
            {
                CutCrudesObject.UserPropertySwingCutOption.Add(kvp.Key, (int)kvp.Value);
            }
        }

        #region  IEventAggregator
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Unity injects this during BuildUp. Assigning a different instance unregisters from the
        /// old aggregator and registers with the new one; assigning the same instance does nothing.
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
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                    {
                        UnregisterEvents(_eventAggregator);
                    }
                    _eventAggregator = value;
                    if (_eventAggregator != null)
                    {
                        RegisterEvents(_eventAggregator);
                    }
                }
            }
        }

        private void RegisterEvents(IEventAggregator eventAggregator)
        {
        }
        private void UnregisterEvents(IEventAggregator eventAggregator)
        {
        }

        #endregion IEventAggregator

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised for the Table and RawData properties so that bound views pick up the replaced
        /// objects.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new PropertyChangedEventArgs(property));
            }
        }
        #endregion INotifyPropertyChanged Members
    }
}
