/*
 * Shows one tower's product table from the calibration settings as an editable grid: a name
 * column, then one numeric column per cut, and one row per property instance that has not been
 * removed. BuildData reads the table through ProductTable, builds the columns and records, and
 * installs a new BindingDataTable. Cell edits reach RawData_PropertyChanged, which writes each
 * value back into the table in the instance's unit, or empties it. RunCommand answers picker
 * queries, removes instances and rebuilds, and hands everything else first to the shared tower
 * commands and then to RunStepCommand.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Base of the light and heavy product steps of the SCD calibration wizard: the current
    /// tower's product table (its cuts as columns, its property instances as rows) taken from the
    /// calibration settings, which are the wizard's data object. Edited values go straight back to
    /// the table.
    /// </summary>
    public abstract class VALVARIACalibrationProductStepViewModel : VALVARIACalibrationStepBasicViewModel, IItemFilter
    {
        /// <summary>
        /// Instances removed in this step: their values are cleared and their rows not shown.
        /// </summary>
        private readonly List<IValvariaPropertyInstance> _removed = new List<IValvariaPropertyInstance>();

        /// <summary>
        /// The settings command that gives the tower's product table, and the column tag type of
        /// the name column and of the cut columns.
        /// </summary>
        private readonly string _productTableCommand;
        private readonly VALVARIADataColumnType _nameColumnType;
        private readonly VALVARIADataColumnType _cutColumnType;

        protected VALVARIACalibrationProductStepViewModel(string type, string stepTitle, string productTableCommand, VALVARIADataColumnType nameColumnType, VALVARIADataColumnType cutColumnType)
        {
            Type = type;
            TextStepTitle = stepTitle;
            _productTableCommand = productTableCommand;
            _nameColumnType = nameColumnType;
            _cutColumnType = cutColumnType;
            // BuildData removes this handler and adds it again around each refill, so only this
            // one subscription is ever live.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        /// <summary>
        /// The row tag type of a property instance's row.
        /// </summary>
        protected abstract VALVARIADataColumnType RowType(IValvariaPropertyInstance instance);

        /// <summary>
        /// The text of a property instance in the name column.
        /// </summary>
        protected abstract string RowName(IValvariaPropertyInstance instance);

        public IValvariaCase ValvariaCase
        {
            // Resolved on every read, so it follows the document's current case. It may be null,
            // and CreateRecord checks for that.
            get { return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase(); }
        }

        public IValvariaPropertiesForCutsTable ProductTable
        {
            // Null when no settings are found, the tower is empty, or the answer is not a cuts
            // table. Each read runs the command again, so callers keep the result in a local.
            get { return VALVARIACalibrationTowerTable.Ask(this, _productTableCommand, CurrentTower) as IValvariaPropertiesForCutsTable; }
        }

        public override void BuildData()
        {
            // Read once here, so the columns and the cell values both come from the same table.
            IValvariaPropertiesForCutsTable productTable = ProductTable;
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                CreateColumn(0, string.Empty, DataRow.StringType, new VALVARIADataTag { DataType = _nameColumnType, Case = ValvariaCase })
            };
            // The handler is unhooked so that change notifications raised while clearing and
            // refilling are not handled as user edits writing into the table.
            RawData.PropertyChanged -= RawData_PropertyChanged;
            RawData.Clear();
            if (productTable != null)
            {
                // Cut i becomes column i + 1, because column 0 is the name. For example, the third
                // cut (i = 2) binds to "[3]", and RawData_PropertyChanged maps index 3 back to
                // Cuts[2].
                List<IValvariaCutDescription> cuts = productTable.Cuts.Cuts.ToList();
                for (int i = 0; i < cuts.Count; i++)
                {
                    columns.Add(CreateColumn(i + 1, cuts[i].Name, DataRow.DoubleType,
                        new VALVARIADataTag { DataType = _cutColumnType, CutDescription = cuts[i], Case = ValvariaCase }));
                }
                // Subclass rows are added before the property rows, so they appear at the top of
                // the grid.
                AddLeadingRows(productTable, cuts);
                foreach (IValvariaPropertyInstance instance in ShownInstances(productTable))
                {
                    // Each record holds the name and then one cell per cut, in column order. A
                    // missing or empty value becomes a null cell, not 0.
                    VALVARIADataRecord record = CreateRecord(instance, RowType(instance));
                    record.DataColumns.Add(RowName(instance));
                    foreach (IValvariaCutDescription cut in cuts)
                    {
                        IValvariaPropertyValue value = productTable[cut, instance];
                        record.DataColumns.Add(value == null || value.VType == ValvariaValueType.Empty ? (double?)null : ValueOf(instance, value));
                    }
                    RawData.DataRecords.Add(record);
                }
            }
            // Hooked again only after every record is in place, so the next change it sees is a
            // real edit.
            RawData.PropertyChanged += RawData_PropertyChanged;
            // A new table is built on each call, so the column set follows the current cuts.
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = RawData.DataRecords;
            Table = table;
        }

        public override void RunCommand(string commandname, object args)
        {
            // Null when args is not a general result; the query cases then leave nothing to read.
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "GetCase":
                    if (result != null)
                    {
                        result.Result = ValvariaCase;
                    }
                    break;
                case "PropertyParameter":
                    if (result != null)
                    {
                        // Parameters for the property picker: it is limited to PIMS properties in
                        // the planning display context.
                        result.Result = new Dictionary<string, object>
                        {
                            { "ComponentMap", new VALVARIAComponentMap(UnityContainer) },
                            { "CurrentCase", ValvariaCase },
                            { "PropertyFilter", new List<ValvariaPropertyClass> { ValvariaPropertyClass.PIMSProperties } },
                            { "DispContext", new List<ValvariaDisplayContext> { ValvariaDisplayContext.Planning } },
                            { "AvailableProperties", VALVARIAWizardPropertyMapTable.GetAvailableProperties(UnityContainer.Resolve<IValvariaPropertyList>()) },
                            { "ComponentList", GetComponentList() }
                        };
                    }
                    break;
                case "ComponentParameter":
                    if (result != null)
                    {
                        result.Result = new Dictionary<string, object>
                        {
                            { "ComponentMap", new VALVARIAComponentMap(UnityContainer) },
                            { "CurrentCase", ValvariaCase },
                            { "GroupList", GetComponentList().Groups },
                            { "ComponentList", GetComponentList() }
                        };
                    }
                    break;
                case "UnitParameter":
                    if (result != null)
                    {
                        result.Result = new Dictionary<string, object> { { "GroupList", UnityContainer.Resolve<IValvariaPropertyList>().GroupList.Groups } };
                    }
                    break;
                // Args is the instance itself. The grid is rebuilt even when args is null and
                // RemoveInstance did nothing.
                case "RemoveProperty":
                case "RemoveComponent":
                    RemoveInstance(args as IValvariaPropertyInstance);
                    BuildData();
                    break;
                default:
                    // Tower commands are tried first, so RunStepCommand only ever sees commands
                    // that RunTowerCommand declined.
                    if (!VALVARIACalibrationTowerTable.RunTowerCommand(this, commandname, args))
                    {
                        RunStepCommand(commandname, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// The commands only one of the product steps takes.
        /// </summary>
        protected virtual void RunStepCommand(string commandname, object args)
        {
        }

        /// <summary>
        /// Rows shown above the property rows, none by default.
        /// </summary>
        protected virtual void AddLeadingRows(IValvariaPropertiesForCutsTable productTable, List<IValvariaCutDescription> cuts)
        {
        }

        /// <summary>
        /// A row whose name cell changed; nothing by default.
        /// </summary>
        protected virtual void OnNameChanged(VALVARIADataRecord record)
        {
        }

        protected VALVARIADataRecord CreateRecord(IValvariaPropertyInstance instance, VALVARIADataColumnType rowType)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            VALVARIADataTag tag = new VALVARIADataTag
            {
                DataType = rowType,
                PropertyInstance = instance,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(instance, ValvariaCase == null ? null : ValvariaCase.CurrentUnits),
                Case = ValvariaCase
            };
            // Links the parameter back to its row, and the row to its tag, so either can be found
            // from the other.
            tag.PropertyParameter.Record = record;
            record.Tag = tag;
            return record;
        }

        /// <summary>
        /// An empty row of the given type below the property rows.
        /// </summary>
        protected void AddBlankRow(VALVARIADataColumnType rowType)
        {
            // A row with no property instance, an empty name and a null cell for every other
            // column of the current Table.
            VALVARIADataRecord blank = CreateRecord(null, rowType);
            blank.DataColumns.Add(string.Empty);
            for (int i = 1; i < Table.Columns.Count; i++)
            {
                blank.DataColumns.Add(null);
            }
            RawData.DataRecords.Add(blank);
        }

        /// <summary>
        /// Clears the instance's values in every cut and stops showing it.
        /// </summary>
        protected void RemoveInstance(IValvariaPropertyInstance instance)
        {
            IValvariaPropertiesForCutsTable productTable = ProductTable;
            if (instance == null || productTable == null)
            {
                return;
            }
            // Values are not deleted from the table, only marked Empty. Cuts that hold no value
            // for the instance are skipped.
            foreach (IValvariaCutDescription cut in productTable.Cuts.Cuts)
            {
                IValvariaPropertyValue value = productTable[cut, instance];
                if (value != null)
                {
                    value.VType = ValvariaValueType.Empty;
                }
            }
            // Removing the same instance twice adds it twice. Restore removes only one entry, so
            // the instance then stays hidden.
            _removed.Add(instance);
        }

        protected IEnumerable<IValvariaPropertyInstance> ShownInstances(IValvariaPropertiesForCutsTable productTable)
        {
            // Evaluated lazily: the filter runs against _removed while the caller enumerates.
            return productTable.Properties.PropertyInstances.Where(x => !_removed.Contains(x));
        }

        /// <summary>
        /// A new instance is shown even after an earlier one of it was removed.
        /// </summary>
        protected void Restore(IValvariaPropertyInstance instance)
        {
            _removed.Remove(instance);
        }

        private static double ValueOf(IValvariaPropertyInstance instance, IValvariaPropertyValue value)
        {
            // For example, with no unit set the SI value is shown; with a unit set, the value is
            // converted into that unit.
            return instance.UnitValue == null ? value.ValueSI : value.GetValueInUnits(instance.UnitValue);
        }

        private static BindingDataColumn CreateColumn(int index, string header, System.Type dataType, VALVARIADataTag tag)
        {
            // The path "[index]" binds the column to record.DataColumns[index]. The name column is
            // 180 wide and cut columns are 100.
            return new VALVARIADataColumnWithSetting("[" + index + "]")
            {
                Header = header,
                DefaultDataType = dataType,
                Width = index == 0 ? 180 : 100,
                CanSorting = false,
                BindingMode = BindingMode.TwoWay,
                Tag = tag
            };
        }

        /// <summary>
        /// A value cell edited goes to the table in the instance's unit; an emptied cell empties
        /// the value.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            // The changed property name is turned into a column index; a negative index means the
            // change is not a cell.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || e.PropertyName == "Item[]" || index < 0)
            {
                return;
            }
            // Column 0 holds the name, which has no table value behind it, so subclasses handle
            // it.
            if (index == 0)
            {
                OnNameChanged(record);
                return;
            }
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            IValvariaPropertiesForCutsTable productTable = ProductTable;
            // Blank rows, whose tag has no instance, and indices past the last cut are ignored.
            if (tag == null || tag.PropertyInstance == null || productTable == null || index > productTable.Cuts.Length)
            {
                return;
            }
            IValvariaCutDescription cut = productTable.Cuts[index - 1];
            // A value is created when the cut has none yet, so typing into an empty cell adds it
            // to the table.
            IValvariaPropertyValue value = productTable[cut, tag.PropertyInstance] ?? productTable.CreateAt(cut, tag.PropertyInstance);
            // For example, typing 350 into "[2]" for an instance measured in °C sets Cuts[1]'s
            // value to 350 °C; clearing the cell marks it Empty.
            double? newValue = record[index] as double?;
            if (newValue == null)
            {
                value.VType = ValvariaValueType.Empty;
            }
            else if (tag.PropertyInstance.UnitValue == null)
            {
                value.ValueSI = newValue.Value;
            }
            else
            {
                value.SetValueInUnits(newValue.Value, tag.PropertyInstance.UnitValue);
            }
        }

        #region IItemFilter: every component group and component is offered

        /// <summary>
        /// Every group of the component list is offered, unfiltered.
        /// </summary>
        public List<object> GetDisplayGroup()
        {
            return GetComponentList().Groups.Cast<object>().ToList();
        }

        public List<object> GetDisplayItems()
        {
            return GetComponentList().ComponentNames.Cast<object>().ToList();
        }

        /// <summary>
        /// No customized items for any item type.
        /// </summary>
        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            return new List<object>();
        }

        #endregion
    }
}
