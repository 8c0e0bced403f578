/*
 * Describes assay grid columns and builds the assay list from them. A column keeps the chosen
 * property and unit and can back them up and restore them. The basic view model reads every assay
 * of its libraries into RawData, one value per column in Columns order. It then filters those
 * records through Conditions into a new bound Table. The manager subclass picks its libraries from
 * the library configuration and edits Columns through named commands of RunCommand, each edit
 * followed by BuildData. Its saved columns and widths live in static fields that every later
 * instance starts from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The property instance a cut-property column shows.
    /// </summary>
    public class VALVARIACutProperty
    {
        public IValvariaPropertyInstance Property { get; set; }
    }

    /// <summary>
    /// A property column of an assay grid: the property chosen (PropSelectItem, engine name
    /// PropRealName) and its unit. CutPropertyVM adds nothing to it.
    /// </summary>
    public class VALVARIACutPropertyVM
    {
        /// <summary>
        /// Holds select item, real name and unit in that order; null means no backup was taken, so
        /// RestoreInitialData then leaves the values alone.
        /// </summary>
        private string[] _backup;

        public VALVARIACutPropertyVM()
        {
            PropUnitList = new List<string>();
        }

        public VALVARIACutProperty CutProperty { get; set; }
        public string PropSelectItem { get; set; }
        public string PropRealName { get; set; }
        public string PropUnitSelectItem { get; set; }
        public List<string> PropUnitList { get; set; }
        public string ButtonContent { get; set; }
        /// <summary>
        /// In the manager, CreateNewCutPropertyVM sets this to Columns.Count, and AddNewCutProperty
        /// uses it as the insert position, clamped to between 1 and the column count.
        /// </summary>
        public int BindColumnIndex { get; set; }
        public bool SaveThisProp { get; set; }
        public bool Changed { get; set; }

        /// <summary>
        /// Keeps the chosen property and unit so RestoreInitialData can put them back.
        /// </summary>
        public void BackupInitialData()
        {
            // The strings are snapshotted, so later changes to the three properties do not reach
            // the backup.
            _backup = new[] { PropSelectItem, PropRealName, PropUnitSelectItem };
        }

        public void RestoreInitialData()
        {
            // Also covers a restore after ClearTemporaryData, which drops the backup.
            if (_backup == null) return;
            PropSelectItem = _backup[0];
            PropRealName = _backup[1];
            PropUnitSelectItem = _backup[2];
        }

        /// <summary>
        /// Drops the backup, so RestoreInitialData does nothing until the next BackupInitialData.
        /// </summary>
        public void ClearTemporaryData()
        {
            _backup = null;
            Changed = false;
            SaveThisProp = false;
        }
    }

    /// <summary>
    /// A column of the library manager grid: a property, or an assay description item when
    /// IsAssayDescriptionProp. Default columns (assay and library name) cannot be edited.
    /// </summary>
    public class VALVARIALimitedCutPropertyVM : VALVARIACutPropertyVM
    {
        public bool IsAssayDescriptionProp { get; set; }
        /// <summary>
        /// The manager will not remove a default column, and it skips default columns when it looks
        /// for a description column by type.
        /// </summary>
        public bool DefaultProperty { get; set; }
        /// <summary>
        /// Read by GetValue only when IsAssayDescriptionProp is set; it picks which description
        /// field the column shows.
        /// </summary>
        public ValvariaDescriptionItemType DescriptionType { get; set; }
    }

    /// <summary>
    /// The assays of a set of libraries with filter conditions. RawData holds one record per
    /// assay (column 0 assay name, column 1 library, then the columns' values); Table shows the
    /// records that match every condition.
    /// </summary>
    public class VALVARIAAssayLibraryBasicViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private DataTable _table;

        public VALVARIAAssayLibraryBasicViewModel()
        {
            Conditions = new ObservableCollection<VALVARIAItemFilterCondition>();
            RawData = new VALVARIADataCollection();
            // RegionList and CountryList read record positions 2 and 3 by index, which are Region
            // and Country in this starting order.
            Columns = new List<VALVARIALimitedCutPropertyVM>
            {
                new VALVARIALimitedCutPropertyVM { PropSelectItem = VALVARIABasicScreensResource.TextAssay, PropRealName = "AssayName", DefaultProperty = true, IsAssayDescriptionProp = true },
                new VALVARIALimitedCutPropertyVM { PropSelectItem = VALVARIABasicScreensResource.TextLibraryName, PropRealName = "Library", DefaultProperty = true, IsAssayDescriptionProp = true },
                new VALVARIALimitedCutPropertyVM { PropSelectItem = VALVARIABasicScreensResource.Text_AssayDescDlg_Region, PropRealName = "Region", IsAssayDescriptionProp = true, DescriptionType = ValvariaDescriptionItemType.Region },
                new VALVARIALimitedCutPropertyVM { PropSelectItem = VALVARIABasicScreensResource.Text_AssayDescDlg_Country, PropRealName = "Country", IsAssayDescriptionProp = true, DescriptionType = ValvariaDescriptionItemType.Country }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<VALVARIAItemFilterCondition> Conditions { get; private set; }
        public string RegionFilterItem { get; set; }
        public string CountryFilterItem { get; set; }
        public string PIMSCodeFilterItem { get; set; }
        public List<string> DisplayUnits { get; set; }
        /// <summary>
        /// The collection object stays the same; BuildData clears and refills its records.
        /// </summary>
        public VALVARIADataCollection RawData { get; private set; }

        /// <summary>
        /// The columns shown, in order.
        /// </summary>
        protected List<VALVARIALimitedCutPropertyVM> Columns { get; private set; }

        public DataTable Table
        {
            get { return _table; }
            // Each ApplyFilter builds a new table and sets it here, and the change notification
            // makes bound grids take it up.
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        public IEnumerable<string> RegionList
        {
            get { return DistinctColumn(2); }
        }

        public IEnumerable<string> CountryList
        {
            get { return DistinctColumn(3); }
        }

        /// <summary>
        /// Reads the assays of the libraries again (only those with the PIMS code when
        /// PIMSCodeFilterItem is set) and applies the filter.
        /// </summary>
        public override void BuildData()
        {
            // Cleared first so a rebuild replaces the records instead of adding duplicates.
            RawData.DataRecords.Clear();
            foreach (KeyValuePair<string, IValvariaAssayLibrary> library in GetLibraries())
            {
                // Rows show the library's UI text, which the screens that take a row map back to its name.
                string libraryText = VALVARIALibraryConfiguration.GetUITextByLibraryName(library.Key);
                foreach (string assayName in library.Value.AssayNames)
                {
                    IValvariaAssayDescription description = library.Value.AssayDescription(assayName);
                    // With a PIMS code set, an assay with no description or a different tag is
                    // skipped; string.Equals compares ordinally, so case must match.
                    if (!string.IsNullOrEmpty(PIMSCodeFilterItem) && (description == null || !string.Equals(description.PIMSTag, PIMSCodeFilterItem)))
                    {
                        continue;
                    }
                    // The tag keeps the description so IsMatch can read a value again in a
                    // condition's unit without looking the assay up.
                    VALVARIADataRecord record = new VALVARIADataRecord
                    {
                        Tag = new VALVARIADataTag { CustomizedObject = new VALVARIALibraryAssay { AssayDescription = description, Library = libraryText } }
                    };
                    foreach (VALVARIALimitedCutPropertyVM column in Columns)
                    {
                        // Values go in Columns order, so record position i belongs to column i,
                        // each in its column's unit.
                        record.DataColumns.Add(GetValue(column, assayName, libraryText, description, column.PropUnitSelectItem));
                    }
                    RawData.DataRecords.Add(record);
                }
            }
            // Both lists derive from RawData, so they are announced before the filtered table is
            // rebuilt.
            OnPropertyChanged("RegionList");
            OnPropertyChanged("CountryList");
            ApplyFilter();
        }

        /// <summary>
        /// Shows the records that match every condition; a condition on a name that is no column
        /// is ignored.
        /// </summary>
        public void ApplyFilter()
        {
            List<BindingDataColumn> fields = new List<BindingDataColumn>();
            for (int i = 0; i < Columns.Count; i++)
            {
                // A column "Sulfur" with unit "wt%" gets the header "Sulfur (wt%)"; with no unit
                // the header is the name alone.
                string unit = string.IsNullOrEmpty(Columns[i].PropUnitSelectItem) ? string.Empty : " (" + Columns[i].PropUnitSelectItem + ")";
                // The binding path "[i]" indexes the record's values; with the four starting
                // columns the paths are [0] to [3] and the blank column gets [4].
                fields.Add(new BindingDataColumn("[" + i + "]")
                {
                    Header = Columns[i].PropSelectItem + unit,
                    IsReadOnly = true,
                    Tag = new VALVARIADataTag { DataType = Columns[i].IsAssayDescriptionProp ? VALVARIADataColumnType.PropDes : VALVARIADataColumnType.Property, CustomizedObject = Columns[i] }
                });
            }
            // A last, empty column whose header offers to add a column.
            fields.Add(new BindingDataColumn("[" + Columns.Count + "]") { Header = string.Empty, IsReadOnly = true, Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Blank } });
            BindingDataTable table = new BindingDataTable(fields);
            // The matches are taken once into a list, so a change to Conditions shows only after
            // ApplyFilter runs again.
            table.ItemsSource = RawData.DataRecords.Where(IsMatch).ToList();
            Table = table;
        }

        /// <summary>
        /// The libraries to list, by name. None by default.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, IValvariaAssayLibrary>> GetLibraries()
        {
            // With no libraries, BuildData leaves RawData empty and the table shows only headers.
            return Enumerable.Empty<KeyValuePair<string, IValvariaAssayLibrary>>();
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private bool IsMatch(VALVARIADataRecord record)
        {
            // A record must pass every condition, so with no conditions every record is shown.
            foreach (VALVARIAItemFilterCondition condition in Conditions)
            {
                // Conditions find their column by engine name (PropRealName), not by display text;
                // the first matching column is used.
                int index = Columns.FindIndex(c => string.Equals(c.PropRealName, condition.FieldName));
                if (index < 0)
                {
                    continue;
                }
                // A property condition compares the assay's value in the condition's unit, which need not be the column's.
                object value = string.IsNullOrEmpty(condition.Unit) || Columns[index].IsAssayDescriptionProp ? record[index]
                    : GetValue(Columns[index], null, null, ((VALVARIALibraryAssay)((VALVARIADataTag)record.Tag).CustomizedObject).AssayDescription, condition.Unit);
                // The first failing condition rejects the record, and the conditions after it are
                // not checked.
                if (!condition.IsMatchCondition(value))
                {
                    return false;
                }
            }
            return true;
        }

        private IEnumerable<string> DistinctColumn(int index)
        {
            // Non-string and empty values are skipped and the rest is made distinct, sorted and
            // copied into a list.
            return RawData.DataRecords.Select(r => r[index] as string).Where(s => !string.IsNullOrEmpty(s)).Distinct().OrderBy(s => s).ToList();
        }

        private static object GetValue(VALVARIALimitedCutPropertyVM column, string assayName, string library, IValvariaAssayDescription description, string unitName)
        {
            switch (column.PropRealName)
            {
                // The name columns are answered before the description check, so they are filled
                // even for an assay without a description.
                case "AssayName": return assayName;
                case "Library": return library;
            }
            // Without a description, every other column of the assay is null.
            if (description == null) return null;
            if (column.IsAssayDescriptionProp)
            {
                // Description types not listed here give null; the two dates are formatted with
                // ToShortDateString in the current culture.
                switch (column.DescriptionType)
                {
                    case ValvariaDescriptionItemType.Region: return description.Region;
                    case ValvariaDescriptionItemType.Country: return description.Country;
                    case ValvariaDescriptionItemType.PISMTag: return description.PIMSTag;
                    case ValvariaDescriptionItemType.ID: return description.Description;
                    case ValvariaDescriptionItemType.SampleID: return description.SampleId;
                    case ValvariaDescriptionItemType.SourceAssay: return description.SourceReference;
                    case ValvariaDescriptionItemType.AssayDate: return description.AssayDate.ToShortDateString();
                    case ValvariaDescriptionItemType.SampleDate: return description.SampleDate.ToShortDateString();
                    default: return null;
                }
            }
            // Uses the description's instance of the property if one exists, or else creates one
            // by name; without DetailProperties there is no instance and the value is null.
            IValvariaPropertyInstance instance = description.DetailProperties == null ? null
                : description.DetailProperties.PropertyInstances.FirstOrDefault(p => p.Property != null && p.Property.Name == column.PropRealName)
                    ?? description.DetailProperties.CreatePropertyInstance(column.PropRealName);
            IValvariaPropertyValue value = instance == null ? null : description.DetailBulkValue(instance);
            if (value == null) return null;
            // With no unit name or no unit dimension, the value is given in its current units.
            IValvariaUnitValue unit = instance.UnitDimension == null || string.IsNullOrEmpty(unitName) ? null : instance.UnitDimension.FindValue(unitName);
            return unit == null ? value.ValueInCurrentUnits : value.GetValueInUnits(unit);
        }
    }

    /// <summary>
    /// The library manager's assay list: the loaded libraries of the library configuration,
    /// built-in and user, by their configured name, or only SelectedLibrary. Property and
    /// description columns can be added, changed and removed through RunCommand; a new list
    /// starts with the columns and widths the last one saved (SaveCutPropertyOptions).
    /// </summary>
    public class VALVARIAAssayLibraryManagerViewModel : VALVARIAAssayLibraryBasicViewModel
    {
        /// <summary>
        /// Static, so one saved list serves every manager in the process; ToList copies only the
        /// list, and the column objects stay shared with the list they were saved from.
        /// </summary>
        private static List<VALVARIALimitedCutPropertyVM> _savedColumns;
        private static Dictionary<int, double> _savedWidths;

        public VALVARIAAssayLibraryManagerViewModel()
        {
            Type = "VALVARIAAssayLibraryManagerViewModel";
            SelectedAssays = new List<string>();
            // Nothing has been saved yet when the field is null, and the four starting columns of
            // the base constructor are kept.
            if (_savedColumns != null)
            {
                Columns.Clear();
                Columns.AddRange(_savedColumns);
                // Takes the saved width dictionary itself, not a copy.
                ColumnWidthSetting = _savedWidths;
            }
        }

        /// <summary>
        /// The UI text of the library shown, or the all-libraries text.
        /// </summary>
        public string SelectedLibrary { get; set; }

        public List<string> SelectedAssays { get; set; }

        protected override IEnumerable<KeyValuePair<string, IValvariaAssayLibrary>> GetLibraries()
        {
            // The library manager is resolved from the container on each rebuild.
            IValvariaAssayLibraryManager manager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            Dictionary<string, IValvariaAssayLibrary> libraries = new Dictionary<string, IValvariaAssayLibrary>();
            foreach (string name in VALVARIALibraryConfiguration.GetAllLibraryNames())
            {
                IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, name);
                // Names the configuration lists but the engine cannot resolve are left out.
                if (library != null) libraries[name] = library;
            }
            // An empty selection or the all-libraries text lists every library.
            if (string.IsNullOrEmpty(SelectedLibrary) || SelectedLibrary == VALVARIABasicScreensResource.TextAllLibrarySource)
            {
                return libraries;
            }
            // SelectedLibrary is UI text, so it is mapped back to the configured name before the
            // keys are compared.
            string selected = VALVARIALibraryConfiguration.GetLibraryNameByUIText(SelectedLibrary);
            return libraries.Where(l => l.Key == selected);
        }

        public override void RunCommand(string commandname, object args)
        {
            // Each command expects one argument shape; the other cast gives null, so a command
            // sent the wrong shape fails on that null.
            VALVARIACommandGeneralResult general = args as VALVARIACommandGeneralResult;
            VALVARIACommandComplexResult complex = args as VALVARIACommandComplexResult;
            switch (commandname)
            {
                case "GetCutPropertys":
                    // A copy, so the caller cannot change Columns through it.
                    general.Result = Columns.ToList();
                    break;
                case "GetCutPropVM":
                    general.Result = ColumnAt((int)general.Parameter);
                    break;
                case "GetColumnHeaderDisplayName":
                    VALVARIALimitedCutPropertyVM shown = (VALVARIALimitedCutPropertyVM)general.Parameter;
                    general.Result = shown.PropSelectItem + (string.IsNullOrEmpty(shown.PropUnitSelectItem) ? string.Empty : " (" + shown.PropUnitSelectItem + ")");
                    break;
                case "GetFilterItemsInfo":
                    // Only property columns go to the filter, keyed by display text with the
                    // engine name and the unit (or empty); ToDictionary needs those display texts
                    // to be distinct.
                    general.Result = Columns.Where(c => !c.IsAssayDescriptionProp)
                        .ToDictionary(c => c.PropSelectItem, c => new List<string> { c.PropRealName, c.PropUnitSelectItem ?? string.Empty });
                    break;
                case "CreateNewCutPropertyVM":
                    // The index equals the count, so a new column is appended unless the caller
                    // moves it.
                    general.Result = new VALVARIALimitedCutPropertyVM { BindColumnIndex = Columns.Count };
                    break;
                case "IsPropertyRepeated":
                    VALVARIALimitedCutPropertyVM asked = (VALVARIALimitedCutPropertyVM)general.Parameter;
                    // The asked column itself is skipped by reference, so editing a column does
                    // not count as repeating it.
                    general.Result = Columns.Any(c => c != asked && string.Equals(c.PropRealName, asked.PropRealName));
                    break;
                case "AddNewCutProperty":
                    VALVARIALimitedCutPropertyVM added = (VALVARIALimitedCutPropertyVM)general.Parameter;
                    // Position 0 stays the assay name: with five columns, an index of 0 gives 1
                    // and an index of 9 gives 5, an append.
                    int at = Math.Max(1, Math.Min(added.BindColumnIndex, Columns.Count));
                    Columns.Insert(at, added);
                    BuildData();
                    // The caller gets the display text and the column's row in the filter.
                    general.Result = new List<string> { added.PropSelectItem, FilterPosition(at) };
                    break;
                case "InitializeDescriptionItem":
                    // This command takes the description view model itself as args; an item is
                    // checked when a non-default description column of its type is shown.
                    foreach (VALVARIAAssayDescriptionViewModel item in ((VALVARIAAssayDescriptionVM)args).AssayDescriptions)
                    {
                        item.IsChecked = Columns.Any(c => c.IsAssayDescriptionProp && !c.DefaultProperty && c.DescriptionType == item.DescriptionType);
                    }
                    break;
                case "InsertAssayDescription":
                    InsertAssayDescription((VALVARIAAssayDescriptionVM)complex.Parameters[0], (int)complex.Parameters[1]);
                    break;
                case "GetVALVARIACutPropertyVM":
                    int editIndex = (int)complex.Parameters[0];
                    // An index out of range leaves the results empty.
                    if (ColumnAt(editIndex) == null) break;
                    complex.Results.Add(ColumnAt(editIndex));
                    complex.Results.Add(ColumnAt(editIndex).PropSelectItem);
                    break;
                case "UpdateCutProperty":
                    int updateIndex = (int)complex.Parameters[0];
                    if (ColumnAt(updateIndex) == null) break;
                    // The given column object replaces the old one whole, then the data is read
                    // again in its unit.
                    Columns[updateIndex] = (VALVARIALimitedCutPropertyVM)complex.Parameters[1];
                    BuildData();
                    complex.Results.Add(Columns[updateIndex].PropSelectItem);
                    complex.Results.Add(FilterPosition(updateIndex));
                    break;
                case "RemoveColumnInAssayLibrary":
                    int removeIndex = (int)complex.Parameters[0];
                    VALVARIALimitedCutPropertyVM removed = ColumnAt(removeIndex);
                    // Out-of-range indexes and default columns are left in place, and the results
                    // stay empty.
                    if (removed == null || removed.DefaultProperty) break;
                    Columns.RemoveAt(removeIndex);
                    BuildData();
                    complex.Results.Add(removed.PropSelectItem);
                    complex.Results.Add(removed);
                    break;
                case "SetUnitOfCutUnit":
                    // The column is found by display text, and only the first match gets the unit.
                    VALVARIALimitedCutPropertyVM unitColumn = Columns.FirstOrDefault(c => c.PropSelectItem == (string)complex.Parameters[0]);
                    if (unitColumn == null) break;
                    unitColumn.PropUnitSelectItem = (string)complex.Parameters[1];
                    BuildData();
                    break;
                case "SaveCutPropertyOptions":
                    // Later managers start from these columns and widths, through the constructor.
                    _savedColumns = Columns.ToList();
                    _savedWidths = ColumnWidthSetting;
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }

        /// <summary>
        /// The position of the column at index among the property columns (the filter's rows).
        /// </summary>
        private string FilterPosition(int index)
        {
            // With columns AssayName, Library, Region, Country and Sulfur, index 4 has no property
            // columns before it and gives "0", and a property after Sulfur gives "1".
            return Columns.Take(index).Count(c => !c.IsAssayDescriptionProp).ToString();
        }

        private VALVARIALimitedCutPropertyVM ColumnAt(int index)
        {
            // Out-of-range indexes give null instead of throwing.
            return index >= 0 && index < Columns.Count ? Columns[index] : null;
        }

        /// <summary>
        /// Shows the checked description items as columns at index and removes the unchecked
        /// ones.
        /// </summary>
        private void InsertAssayDescription(VALVARIAAssayDescriptionVM descriptions, int index)
        {
            // Clamped like AddNewCutProperty, so description columns never go before the assay
            // name.
            int at = Math.Max(1, Math.Min(index, Columns.Count));
            foreach (VALVARIAAssayDescriptionViewModel item in descriptions.AssayDescriptions)
            {
                // A description type is shown at most once, so a checked item that already has a
                // column is left where it is.
                VALVARIALimitedCutPropertyVM existing = Columns.FirstOrDefault(c => c.IsAssayDescriptionProp && !c.DefaultProperty && c.DescriptionType == item.DescriptionType);
                if (item.IsChecked && existing == null)
                {
                    // The position advances after each insert, so checked items keep their order;
                    // Min is needed because removals can shrink the list below the position.
                    Columns.Insert(Math.Min(at++, Columns.Count), new VALVARIALimitedCutPropertyVM
                    {
                        PropSelectItem = item.DescriptionName,
                        PropRealName = item.DescriptionType.ToString(),
                        IsAssayDescriptionProp = true,
                        DescriptionType = item.DescriptionType
                    });
                }
                else if (!item.IsChecked && existing != null)
                {
                    Columns.Remove(existing);
                }
            }
            // One rebuild after all inserts and removals.
            BuildData();
        }
    }
}
