/*
 * Presents a wizard page where the user picks cuts to add. A four-column grid (checkbox, name,
 * initial temperature, final temperature) is filled from InputCutsTable, leaving out cuts whose
 * temperatures already match a cut in CurrentCutsTable, and ends with a blank row for typing a new
 * cut. Row checkboxes and the header checkbox on CheckCol keep each other in step through two
 * change handlers, which also refresh the Add command. Case and both cut tables must be set before
 * BuildData runs. RunCommand("valudatecuts") checks the checked rows six ways and reports every
 * hit in one message.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// View Model for VALVARIAAddCutsView.xaml.
    /// </summary>
    public class VALVARIAAddCutsViewModel : VALVARIAWizardWorkspaceBaseViewModel
    {
        #region Properties

        /// <summary>
        /// Case supplies the fallback temperature unit in GetSummaryTableLUTempUnit and is read on
        /// every call there, so it must be set before BuildData or any validation runs.
        /// </summary>
        public IValvariaCase Case { get; set; }

        /// <summary>
        /// Gets and sets CurrentCutsTable.
        /// </summary>
        public IValvariaPropertiesForCutsTable CurrentCutsTable
        {
            get { return _CurrentCutsTable; }
            set { _CurrentCutsTable = value; }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Existing cuts. BuildTable hides input cuts that match one of them, and ValidationCuts
        /// reports checked rows that match one. The unit of its first cut, when set, is the display
        /// unit for the whole grid.
        /// </summary>
        private IValvariaPropertiesForCutsTable _CurrentCutsTable;

        private IValvariaAssay _assay;

        /// <summary>
        /// Source of the candidate rows. BuildTable reads it without a null check, so it must be
        /// set before BuildData.
        /// </summary>
        private IValvariaPropertiesForCutsTable _inputcutsTable;

        /// <summary>
        /// Grid built by BuildData. RawData_PropertyChanged casts it back to BindingDataTable to
        /// restyle the rows after a blank row is filled in.
        /// </summary>
        private DataTable _table;

        /// <summary>
        /// Backing field for CheckCol. It is assigned only through the property, so the IsChecked
        /// handler follows the current column.
        /// </summary>
        private VALVARIADataColumnWithSetting _checkCol;

        /// <summary>
        /// Positions of the four cells in each record's DataColumns. The same numbers form the
        /// column binding paths "[0]" to "[3]" in CreatBindingFields, and AddNewBlankRow and
        /// AddDataToColumnTable add cells in this order, so all three must change together.
        /// </summary>
        private int _checkBoxIndex = 0;
        private int _cutNameIndex = 1;
        private int _IBPIndex = 2;
        private int _FBPIndex = 3;

        /// <summary>
        /// Records shown in the grid. BuildTable clears and refills this collection and sets its
        /// records as the table's ItemsSource.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        #endregion

        #region Constructors

        public VALVARIAAddCutsViewModel()
        {
            // The handler expects the sender to be a record. It drives both the header checkbox
            // sync and the growth of the blank row.
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The Add command's enabled state comes from CanExecuteAddButtonCommand. It is
            // refreshed only where RaiseCanExecuteChanged is called in the two checkbox handlers.
            AddButtonCommand = new DelegateCommand<object>(ExecuteAddButtonCommand, CanExecuteAddButtonCommand);
        }

        #endregion

        #region Implemention of VALVARIAWizardNavWorkspaceViewModel

        /// <summary>
        /// Gets and sets Assay.
        /// </summary>
        public IValvariaAssay Assay
        {
            get { return this._assay; }
            set { this._assay = value; }
        }

        public override void SetDataObject(Object data)
        {
            // An argument that is not an IValvariaAssay leaves Assay null.
            Assay = data as IValvariaAssay;
        }

        public IValvariaPropertiesForCutsTable InputCutsTable
        {
            get { return _inputcutsTable; }
            set { _inputcutsTable = value; }
        }


        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set { _rawData = value; OnPropertyChanged("RawData"); }
        }

        public DataTable Table
        {
            get { return this._table; }
            set { this._table = value; }
        }

        #endregion

        #region New Inputs

        public ICommand AddButtonCommand { get; set; }

        private void ExecuteAddButtonCommand(object args)
        {
        }

        private bool CanExecuteAddButtonCommand(object args)
        {
            // The command is enabled unless there is no header column or the header reads false. A
            // null header, which the handlers set when checks are mixed or after checking all,
            // still counts as enabled. For example, one row checked and one unchecked gives a null
            // header, so this returns true.
            if (CheckCol == null) { return false; }
            if (CheckCol.IsChecked == false) { return false; }
            return true;
        }

        #endregion

        #region Implemention of VALVARIAWorkspaceWithSummaryBaseViewModel

        /// <summary>
        /// Create data
        /// </summary>
        public override void BuildData()
        {
            // Table is replaced on every call, and RawData is cleared and refilled, so earlier
            // edits in the grid are discarded.
            this.Table = BuildBindingData();
        }
        #endregion

        /// <summary>
        /// Create NEW STYLE data for source data table
        /// </summary>
        /// <returns>BindingDataTable</returns>
        private DataTable BuildBindingData()
        {
            // The order matters. CreatBindingFields creates CheckCol and reads the temperature
            // unit for the headers, BuildTable fills RawData and sets ItemsSource, and FormatTable
            // then styles the rows that source provides.
            BindingDataTable table = new BindingDataTable(CreatBindingFields());
            BuildTable(table);
            FormatTable(table);
            return table;
        }

        private void FormatTable(BindingDataTable table)
        {
            // Name, IBP and FBP cells get blue bold text, and the two temperature cells are
            // right-aligned; the checkbox cell keeps its default look. This runs again after each
            // new blank row so that row is styled too.
            foreach (DataRow tr in table.Rows)
            {
                tr[_cutNameIndex].Foreground = Brushes.Blue;
                tr[_cutNameIndex].FontWeight = FontWeights.Bold;
                tr[_IBPIndex].Foreground = Brushes.Blue;
                tr[_IBPIndex].FontWeight = FontWeights.Bold;
                tr[_IBPIndex].ContentHorizontalAlignment = HorizontalAlignment.Right;
                tr[_FBPIndex].Foreground = Brushes.Blue;
                tr[_FBPIndex].FontWeight = FontWeights.Bold;
                tr[_FBPIndex].ContentHorizontalAlignment = HorizontalAlignment.Right;
            }
        }

        /// <summary>
        /// Create header fields for dynamic source data table
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BindingDataColumn> CreatBindingFields()
        {
            // One unit serves both temperature headers, so each shows the same unit name in
            // parentheses after its resource text.
            IValvariaUnitValue luTMP = GetSummaryTableLUTempUnit();
            var columns = new List<BindingDataColumn>();

            // Assigning CheckCol here moves the IsChecked handler from any column built by an
            // earlier BuildData to this new one. The header starts unchecked, matching the false
            // checkbox of each loaded row.
            CheckCol = new VALVARIADataColumnWithSetting("[" + _checkBoxIndex + "]")
            {
                DefaultDataType = DataRow.BooleanType,
                Width = 60,
                BindingMode = BindingMode.TwoWay,
                IsReadOnly = false,
                IsChecked = false
            };
            columns.Add(CheckCol);


            // The name, IBP and FBP columns are editable two-way string columns. Typed text lands
            // in the record's DataColumns as strings that the validators later parse.
            VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting("[" + _cutNameIndex + "]");
            column.Header = VALVARIABasicScreensResource.Text_ColumnHeaderCutName;
            column.DefaultDataType = DataRow.StringType;
            column.BindingMode = BindingMode.TwoWay;
            column.IsReadOnly = false;
            columns.Add(column);                                  // here to add the columns

            column = new VALVARIADataColumnWithSetting("[" + _IBPIndex + "]");
            column.Header = VALVARIABasicScreensResource.TextIBP + "(" + luTMP.Name + ")";
            column.DefaultDataType = DataRow.StringType;
            column.BindingMode = BindingMode.TwoWay;
            column.IsReadOnly = false;
            columns.Add(column);

            column = new VALVARIADataColumnWithSetting("[" + _FBPIndex + "]");
            column.Header = VALVARIABasicScreensResource.TextFBP + "(" + luTMP.Name + ")";
            column.DefaultDataType = DataRow.StringType;
            column.BindingMode = BindingMode.TwoWay;
            column.IsReadOnly = false;
            columns.Add(column);

            return columns;
        }

        public IValvariaUnitValue GetSummaryTableLUTempUnit()
        {
            // Prefers the unit stored on the first existing cut. It falls back to the case's
            // Temperature unit when there is no cut table, no cut, or the first cut has no unit.
            // The case unit is looked up first on every path, so Case must not be null even when
            // the cut's own unit is returned.
            IValvariaPropertiesForCutsTable toutput = null;
            toutput = CurrentCutsTable;
            IValvariaUnitValue tuTMP = Case.CurrentUnits.GetUnitValueForDimension("Temperature");         // get the unit for the raw data convertion
            if (toutput == null) { return tuTMP; }
            if (toutput.Cuts.Length <= 0) { return tuTMP; }
            if (toutput.Cuts[0].TemperatureUnit == null)
            {
                if (tuTMP == null) { return null; }
                return tuTMP;
            }
            else
            {
                return toutput.Cuts[0].TemperatureUnit;
            }

        }

        public string GetTemperatureValueStringWithFormat(IValvariaCase valvariaCase, IValvariaPropertyList pl, IValvariaPropertyValue v)
        {
            // Returns an empty string when the property list, its "Required" group, its
            // "Temperature" property or the display unit is missing. Otherwise the value is
            // formatted in the unit from GetSummaryTableLUTempUnit, the same unit used in the
            // headers and in ConvertToSI during validation.
            if (pl == null) { return string.Empty; }

            IValvariaPropertyGroupList gl = pl.GroupList;
            if (gl == null) { return string.Empty; }

            IValvariaPropertyGroup g = gl.Find("Required");
            if (g == null) { return string.Empty; }

            IValvariaProperty tp = g.Properties.FirstOrDefault(t => t.Name.Equals("Temperature"));
            if (tp == null) { return string.Empty; }

            IValvariaUnitValue tu = null;
            tu = GetSummaryTableLUTempUnit();
            if (tu == null) { return string.Empty; }

            return VALVARIAGetValueUtility.TemperatureValueString(v, tp, tu);
        }

        private void BuildTable(BindingDataTable table)
        {
            // Clearing first keeps repeated BuildData calls from stacking records.
            RawData.Clear();
            // With no input cuts, the grid holds only the blank row.
            if (InputCutsTable.Cuts.Cuts.Count() == 0)
            {
                this.AddNewBlankRow();
                table.ItemsSource = RawData.DataRecords;
                return;
            }

            foreach (var inputcut in InputCutsTable.Cuts.Cuts)
            {
                // An input cut that lacks either temperature is never shown.
                if (inputcut.LowerTemperature.VType != ValvariaValueType.Empty && inputcut.UpperTemperature.VType != ValvariaValueType.Empty)
                {
                    // same stays true while no existing cut matches. It turns false when both
                    // temperatures agree within VALVARIAPreDefineValue.TenTimesTOL in SI units.
                    // For example, an existing cut and an input cut with identical lower and upper
                    // ValueSI differ by 0 at both ends, so the input cut is left out; a difference
                    // above the tolerance at either end keeps it.
                    bool same = true;

                    if (CurrentCutsTable.Cuts.Cuts.Count() != 0)
                    {
                        foreach (var currentCut in CurrentCutsTable.Cuts.Cuts)
                        {
                            // Existing cuts without both temperatures take no part in the
                            // comparison.
                            if (currentCut.LowerTemperature.VType != ValvariaValueType.Empty && currentCut.UpperTemperature.VType != ValvariaValueType.Empty)
                            {
                                if (Math.Abs(currentCut.LowerTemperature.ValueSI - inputcut.LowerTemperature.ValueSI) <= VALVARIAPreDefineValue.TenTimesTOL
                                    && Math.Abs(currentCut.UpperTemperature.ValueSI - inputcut.UpperTemperature.ValueSI) <= VALVARIAPreDefineValue.TenTimesTOL)
                                {
                                    same = false;
                                    break;
                                }
                            }
                        }
                        // The input cut is added only when no existing cut matched.
                        if (same == true)
                        {
                            AddDataToColumnTable(inputcut);
                        }
                    }
                    else
                    {
                        AddDataToColumnTable(inputcut);
                    }
                }
            }
            // The blank row is added after all data rows, so it ends the list.
            this.AddNewBlankRow();
            table.ItemsSource = RawData.DataRecords;
        }

        private void AddNewBlankRow()
        {
            // The Blank tag keeps this row out of check-all. It also marks the row for
            // RawData_PropertyChanged, which turns it into a data row and appends another blank
            // one once any non-checkbox cell is edited. Its checkbox cell is null rather than
            // false.
            VALVARIADataRecord dr = new VALVARIADataRecord();
            dr.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Blank, };
            dr.DataColumns.Add(null);
            dr.DataColumns.Add(string.Empty);
            dr.DataColumns.Add(string.Empty);
            dr.DataColumns.Add(string.Empty);
            RawData.DataRecords.Add(dr);
        }

        private void AddDataToColumnTable(IValvariaCutDescription inputcut)
        {
            VALVARIADataRecord newrow = new VALVARIADataRecord();
            newrow.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Data };
            // New rows start unchecked, and their cells go in the order given by the index fields.
            newrow.DataColumns.Add(false);
            newrow.DataColumns.Add(inputcut.Name);
            // Both services are resolved from the container for every row added.
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();

            IValvariaPropertyValue lt = inputcut.LowerTemperature;
            string s = string.Empty;
            // A temperature cell is added only for nValue or wValue. For any other type that cell
            // is left out, and the record ends with fewer than four cells.
            if (lt.VType == ValvariaValueType.nValue || lt.VType == ValvariaValueType.wValue)
            {
                s = GetTemperatureValueStringWithFormat(valvariaCase, propertyList, inputcut.LowerTemperature);
                newrow.DataColumns.Add(s);
            }

            IValvariaPropertyValue ut = inputcut.UpperTemperature;
            s = string.Empty;
            if (ut.VType == ValvariaValueType.nValue || ut.VType == ValvariaValueType.wValue)
            {
                s = GetTemperatureValueStringWithFormat(valvariaCase, propertyList, inputcut.UpperTemperature);
                newrow.DataColumns.Add(s);
            }
            RawData.DataRecords.Add(newrow);
        }

        /// <summary>
        /// RawData row property changed to do any validation of the raw data
        /// </summary>
        /// <param name="sender">VALVARIADataRecord</param>
        /// <param name="e">PropertyChanged event</param>
        void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is turned into a cell index. Events from anything other than a
            // record, or names that give a negative index, are ignored.
            VALVARIADataRecord rec = sender as VALVARIADataRecord;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (rec == null || index < 0) { return; }

            // A checkbox edit recomputes the header from all rows, and counting stops once both a
            // true and a false row are seen. A null cell, such as the blank row's, sets the header
            // to null and is skipped, but the final assignment below overrides that. For example,
            // two rows true plus the blank row gives trueCount 2 and falseCount 0, so the header
            // becomes true; one true and one false gives null; no true row gives false.
            if (index == _checkBoxIndex)
            {
                int trueCount = 0;
                int falseCount = 0;
                foreach (VALVARIADataRecord r in RawData.DataRecords)
                {
                    // Records with no cells are skipped.
                    if (r.DataColumns.Count > 0)
                    {
                        bool? check = r.DataColumns[_checkBoxIndex] as bool?;
                        if (check == null)
                        {
                            if (CheckCol != null)
                            {
                                CheckCol.IsChecked = null;
                            }
                            continue;
                        }
                        if (check == true) { ++trueCount; }
                        else if (check == false) { ++falseCount; }
                        if (trueCount > 0 && falseCount > 0) { break; }
                    }
                }
                if (trueCount == 0)
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = false;
                    }
                }
                else if (falseCount == 0)
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = true;
                    }
                }
                else
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = null;
                    }
                }
                (AddButtonCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
                return;
            }

            // Editing any other cell of the blank row promotes it to a data row, so typing into it
            // brings up a fresh blank row after it.
            VALVARIADataTag tag = rec.Tag as VALVARIADataTag;
            if (tag != null && tag.DataType == VALVARIADataColumnType.Blank)
            {
                tag.DataType = VALVARIADataColumnType.Data;
                this.AddNewBlankRow();
                // Restyles all rows, the new blank one included.
                this.FormatTable(this.Table as BindingDataTable);
            }
            return;
        }

        /// <summary>
        /// The setter detaches the handler from the old column and attaches it to the new one. Only
        /// the current header's IsChecked changes reach Checkcol_PropertyChanged.
        /// </summary>
        private VALVARIADataColumnWithSetting CheckCol
        {
            get { return _checkCol; }
            set
            {
                if (_checkCol != null)
                {
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                }
                if (value != null)
                {
                    value.PropertyChanged += Checkcol_PropertyChanged;
                }
                _checkCol = value;
            }
        }

        private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked changes act, and a null value changes no rows.
            if (e.PropertyName.Equals("IsChecked"))
            {
                VALVARIADataColumnWithSetting columnSetting = sender as VALVARIADataColumnWithSetting;
                if (columnSetting != null)
                {
                    if (columnSetting.IsChecked != null)
                    {
                        // Checking the header checks every tagged non-blank row and then sets the
                        // header back to null, a value this handler treats as no change to the
                        // rows.
                        if (columnSetting.IsChecked == true)
                        {
                            foreach (VALVARIADataRecord record in RawData.DataRecords)
                            {
                                VALVARIADataTag t = record.Tag as VALVARIADataTag;
                                if (t != null && t.DataType != VALVARIADataColumnType.Blank && record.DataColumns.Count > 0)
                                {
                                    record.DataColumns[_checkBoxIndex] = true;
                                }
                            }
                            columnSetting.IsChecked = null;
                        }
                        else if (columnSetting.IsChecked == false)
                        {
                            foreach (VALVARIADataRecord record in RawData.DataRecords)
                            {
                                if (record.DataColumns.Count > 0)
                                {
                                    record.DataColumns[_checkBoxIndex] = false;
                                }
                            }
                        }
                    }

                    (AddButtonCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Collect the checked rows whose temperatures match an existing cut
        /// </summary>
        /// <param name="list">List to receive the matching rows</param>
        private void ValidationCuts(List<VALVARIADataRecord> list)
        {
            // Typed IBP and FBP strings are parsed, converted to SI with the display unit, and
            // compared with each existing cut within TenTimesTOL. A checked row is added once per
            // matching existing cut, so it can appear more than once. Rows whose strings do not
            // parse are skipped, and nothing runs when there are no existing cuts.
            IValvariaUnitValue luTMP = GetSummaryTableLUTempUnit();
            if (CurrentCutsTable.Cuts.Cuts.Count() != 0)
            {
                foreach (var currentCut in CurrentCutsTable.Cuts.Cuts)
                {
                    foreach (VALVARIADataRecord record in RawData.DataRecords)
                    {
                        bool? check = record.DataColumns[_checkBoxIndex] as bool?;
                        if (check == true)
                        {
                            Object ibp = record.DataColumns[_IBPIndex];
                            Object fbp = record.DataColumns[_FBPIndex];
                            double IBPvalue = 0;
                            double FBPvalue = 0;
                            if (VALVARIAGetValueUtility.getPropertyValueFromsValue(ibp.ToString(), out IBPvalue) &&
                              VALVARIAGetValueUtility.getPropertyValueFromsValue(fbp.ToString(), out FBPvalue))
                            {
                                double IBPValueSI = luTMP.ConvertToSI(IBPvalue);
                                double FBPValueSI = luTMP.ConvertToSI(FBPvalue);
                                if (Math.Abs(IBPValueSI - currentCut.LowerTemperature.ValueSI) <= VALVARIAPreDefineValue.TenTimesTOL
                                    && Math.Abs(FBPValueSI - currentCut.UpperTemperature.ValueSI) <= VALVARIAPreDefineValue.TenTimesTOL)
                                {
                                    list.Add(record);                                  
                                }
                            }

                        }
                    }
                }

            }

        }

        private void ValidationDialogCut(List<VALVARIADataRecord> list)
        {
            // Finds checked rows whose temperatures match another checked row's within TenTimesTOL
            // in SI. i and k number the checked rows in the outer and inner loops, so i != k keeps
            // a row from being compared with itself. recordTemp holds the last row added, and an
            // outer row equal to it is not compared again. For example, with checked rows A and B
            // at equal temperatures, outer A adds B and sets recordTemp to B; outer B is then
            // skipped, so only B is reported.
            IValvariaUnitValue luTMP = GetSummaryTableLUTempUnit();

            int i = 0;
            VALVARIADataRecord recordTemp = null;
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? checkbox = record.DataColumns[_checkBoxIndex] as bool?;
                if (checkbox == true)
                {
                    i++;
                    string name = record.DataColumns[_cutNameIndex].ToString();
                    Object ibp = record.DataColumns[_IBPIndex];
                    Object fbp = record.DataColumns[_FBPIndex];
                    double IBPvalue = 0;
                    double FBPvalue = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(ibp.ToString(), out IBPvalue) &&
                      VALVARIAGetValueUtility.getPropertyValueFromsValue(fbp.ToString(), out FBPvalue))
                    {
                        double IBPValueSI = luTMP.ConvertToSI(IBPvalue);
                        double FBPValueSI = luTMP.ConvertToSI(FBPvalue);
                        int k = 0;
                        foreach (VALVARIADataRecord record1 in RawData.DataRecords)
                        {
                            checkbox = record1.DataColumns[_checkBoxIndex] as bool?;
                            if (checkbox == true)
                            {
                                k++;
                                string name1 = record1.DataColumns[_cutNameIndex].ToString();
                                if (i != k && record != recordTemp)
                                {
                                    checkbox = record1.DataColumns[_checkBoxIndex] as bool?;
                                    if (checkbox == true)
                                    {
                                        Object ibp1 = record1.DataColumns[_IBPIndex];
                                        Object fbp1 = record1.DataColumns[_FBPIndex];
                                        double IBPvalue1 = 0;
                                        double FBPvalue1 = 0;
                                        if (VALVARIAGetValueUtility.getPropertyValueFromsValue(ibp1.ToString(), out IBPvalue1) &&
                                          VALVARIAGetValueUtility.getPropertyValueFromsValue(fbp1.ToString(), out FBPvalue1))
                                        {
                                            double IBPValueSI1 = luTMP.ConvertToSI(IBPvalue1);
                                            double FBPValueSI1 = luTMP.ConvertToSI(FBPvalue1);
                                            if (Math.Abs(IBPValueSI - IBPValueSI1) <= VALVARIAPreDefineValue.TenTimesTOL
                                                && Math.Abs(FBPValueSI - FBPValueSI1) <= VALVARIAPreDefineValue.TenTimesTOL)
                                            {
                                                list.Add(record1);
                                                recordTemp = record1;
                                            }
                                        }

                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        private void ValidationTemCut(List<VALVARIADataRecord> listTem)
        {
            // Collects checked rows whose parsed initial value is at least the final value,
            // comparing the typed numbers directly with no unit conversion. For example, 300 and
            // 200 is added, 200 and 200 is added too, and 150 and 200 is not. A row whose initial
            // value equals VALVARIAPreDefineValue.FBP while its final value equals
            // VALVARIAPreDefineValue.IBP is exempt.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? checkbox = record.DataColumns[_checkBoxIndex] as bool?;
                if (checkbox == true)
                {
                    object ibp = record.DataColumns[_IBPIndex];
                    object fbp = record.DataColumns[_FBPIndex];
                    double sValueIBP = 0;
                    double sValueFBP = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(ibp.ToString(), out sValueIBP) &&
                      VALVARIAGetValueUtility.getPropertyValueFromsValue(fbp.ToString(), out sValueFBP))
                    {
                        if (sValueIBP != VALVARIAPreDefineValue.FBP || sValueFBP != VALVARIAPreDefineValue.IBP)
                        {
                            if (sValueIBP >= sValueFBP)
                            {
                                listTem.Add(record);
                            }
                        }
                    }
                }
            }
        }

        private void ValidationMin(List<VALVARIADataRecord> listValidMin)
        {
            // Collects checked rows whose parsed initial value equals VALVARIAPreDefineValue.FBP
            // exactly. The typed value is compared before any unit conversion, and text that does
            // not parse is not collected.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? check = record.DataColumns[_checkBoxIndex] as bool?;
                if (check == true)
                {
                    object obIBP = record.DataColumns[_IBPIndex];
                    double ibp2 = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(obIBP.ToString(), out ibp2) &&
                        ibp2 == VALVARIAPreDefineValue.FBP)
                    {
                        listValidMin.Add(record);
                    }
                }
            }
        }

        private void ValidationMax(List<VALVARIADataRecord> listValidMax)
        {
            // Mirrors ValidationMin, collecting checked rows whose parsed final value equals
            // VALVARIAPreDefineValue.IBP exactly.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? check = record.DataColumns[_checkBoxIndex] as bool?;
                if (check == true)
                {
                    object obFBP = record.DataColumns[_FBPIndex];
                    double fbp1 = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(obFBP.ToString(), out fbp1) &&
                        fbp1 == VALVARIAPreDefineValue.IBP)
                    {
                        listValidMax.Add(record);
                    }
                }
            }
        }

        private void ValidationIFBP(List<VALVARIADataRecord> listTem)
        {
            // Collects checked rows with an unparsable initial or final value or an empty name.
            // The tests short-circuit, so once the initial value fails the final one is not
            // parsed, and a row is added at most once.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? checkbox = record.DataColumns[_checkBoxIndex] as bool?;
                if (checkbox == true)
                {
                    object name = record.DataColumns[_cutNameIndex];
                    object ibp = record.DataColumns[_IBPIndex];
                    object fbp = record.DataColumns[_FBPIndex];
                    double sValueIBP = 0;
                    double sValueFBP = 0;
                    if (!VALVARIAGetValueUtility.getPropertyValueFromsValue(ibp.ToString(), out sValueIBP) ||
                      !VALVARIAGetValueUtility.getPropertyValueFromsValue(fbp.ToString(), out sValueFBP) ||
                      name.ToString() == string.Empty
                      )
                    {
                        listTem.Add(record);
                    }
                }
            }
        }

        /// <summary>
        /// The command name must match the caller's string exactly. args is expected to be an
        /// VALVARIACommandGeneralResult.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            // Any other command name does nothing.
            if (string.IsNullOrEmpty(commandname)) { return; }
            if (commandname == "valudatecuts")
            {
                // Each check fills its own list, and every record in a list yields one line
                // formatted with its cut name. The lines are joined in a fixed order: existing-cut
                // matches, in-grid duplicates, initial not below final, invalid input, then the
                // two limit checks.
                var newResult = args as VALVARIACommandGeneralResult;
                List<VALVARIADataRecord> list = new List<VALVARIADataRecord>();
                List<VALVARIADataRecord> listDialogCut = new List<VALVARIADataRecord>();
                List<VALVARIADataRecord> listTem = new List<VALVARIADataRecord>();
                List<VALVARIADataRecord> listValidI = new List<VALVARIADataRecord>();
                List<VALVARIADataRecord> listValidMin = new List<VALVARIADataRecord>();
                List<VALVARIADataRecord> listValidMax = new List<VALVARIADataRecord>();
                ValidationCuts(list);
                ValidationDialogCut(listDialogCut);
                ValidationTemCut(listTem);
                ValidationIFBP(listValidI);
                ValidationMin(listValidMin);
                ValidationMax(listValidMax);
                string lisresultstrname = string.Empty;
                string listresulDialogCut = string.Empty;
                string rtbListTemResult = string.Empty;
                string rtbListValidIResut = string.Empty;
                string rtbListValidMinResut = string.Empty;
                string rtbListValidMaxResut = string.Empty;
                foreach (VALVARIADataRecord record in list)
                {
                    // A row found by both ValidationCuts and ValidationDialogCut gets a line for
                    // each, and ValidationCuts can list the same row several times.
                    lisresultstrname = lisresultstrname + string.Format(VALVARIABasicScreensResource.TextExistedInputCut, record.DataColumns[_cutNameIndex].ToString()) + "\n";
                }
                foreach (VALVARIADataRecord record in listDialogCut)
                {
                    lisresultstrname = lisresultstrname + string.Format(VALVARIABasicScreensResource.TextInputCutExistedInDialog, record.DataColumns[_cutNameIndex].ToString()) + "\n";
                }
                foreach (VALVARIADataRecord record1 in listTem)
                {
                    listresulDialogCut = listresulDialogCut + string.Format(VALVARIABasicScreensResource.TextInputIBPMoreThanFBP, record1.DataColumns[_cutNameIndex].ToString()) + "\n";
                }

                foreach (VALVARIADataRecord record2 in listValidI)
                {
                    rtbListTemResult = rtbListTemResult + string.Format(VALVARIABasicScreensResource.TextInputInvalid, record2.DataColumns[_cutNameIndex].ToString()) + "\n";
                }
                foreach (VALVARIADataRecord record3 in listValidMin)
                {
                    rtbListValidIResut = rtbListValidIResut + string.Format(VALVARIABasicScreensResource.ValidateIBP, record3.DataColumns[_cutNameIndex].ToString()) + "\n";
                }
                foreach (VALVARIADataRecord record4 in listValidMax)
                {
                    rtbListValidMinResut = rtbListValidMinResut + string.Format(VALVARIABasicScreensResource.ValidateFBP, record4.DataColumns[_cutNameIndex].ToString()) + "\n";
                }
                // Only a non-empty report shows the OK message box and sets Result to false. With
                // no findings, Result is left as the caller set it.
                string finalResultStr = lisresultstrname + listresulDialogCut + rtbListTemResult + rtbListValidIResut + rtbListValidMinResut;
                if (finalResultStr.ToString() != string.Empty)
                {
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(finalResultStr, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Information);
                    newResult.Result = false;
                }
            }
        }
    }
}
