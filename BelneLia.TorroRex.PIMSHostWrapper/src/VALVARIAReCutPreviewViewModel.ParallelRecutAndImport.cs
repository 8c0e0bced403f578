/*
 * Drives a re-cut preview. Groups of assays are exported to case files, and the parallel re-cut is
 * handed to _service. Per-assay XML results are read back into CutCrudeObject.ResultList, and
 * loss-cut balance rows are filled there too. The results are then turned into a grid. That grid
 * is built in a fixed order: records come from ResultList, yields are scaled by the loss fraction,
 * and then masks, highlights and tooltips are set on the table. RawDataPreview.DataRecords,
 * ResultList and PimsTable are the shared state these steps read and write.
 */
using Microsoft.Practices.Unity;

using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows.Media;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

using PSCAssayContract;
using PSCCase;
using PSCMessageContract;
using Microsoft.Practices.Composite.Events;
using System.ServiceModel;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Recut Path

        /// <summary>
        /// Passes the list straight to _service; nothing is done here.
        /// </summary>
        public void CalculateMutipleAssaysInWorkThread(List<IValvariaAssay> assays)
        {
            _service.CalculateMutipleAssaysInWorkThread(assays);
        }

        /// <summary>
        /// Exports one case file per group. The file is named from the group's first assay uuid and
        /// AssayBranchName; for example, entryFolder "out\\", uuid U and branch B give
        /// "out\\U_B.valvaria". entryFolder is joined by plain concatenation, so it must already
        /// end with a separator.
        /// </summary>
        public void ExportAssayByProcess(Dictionary<int, List<IValvariaAssay>> indexarr, string entryFolder)
        {
           
            foreach (var keyvalue in indexarr)
            {
                var assays = keyvalue.Value;
                // Empty groups are skipped, and a null first assay skips the whole group even if
                // later entries are set.
                if (assays.Count() > 0 )
                {
                    var first = assays.First();
                    if (first != null)
                    {
                        var afamcaseuuid = first.uuid;
                        var entryPath = entryFolder + afamcaseuuid.ToString() + "_" + AssayBranchName + ".valvaria";
                        
                        // The case that is exported is whatever the resolved document reports as
                        // current, not something built from the group's assays.
                        var document = _container.Resolve<IValvariaDocument>();
                        var valvariaCase = document.GetCurrentCase();
                        var options = _container.Resolve<IValvariaOptions>();
                        var caseManager = _container.Resolve<IValvariaCaseManager>();
                        var assayNames = new List<string>();

                        foreach (var assay in assays)
                        {
                            // In path re-cut mode, an assay whose fluid package is invalid is
                            // skipped and left out of the name list passed to ExportCase.
                            if (options.RunMode == VALVARIARunMode.PIMSPathReCutMode && assay.RefsysFluidPkg.IsValid == false)
                                continue;

                            // The assay objects are changed in place, so callers see the new
                            // OverWriteType after this call.
                            assay.OverWriteType = -1;
                            assayNames.Add(assay.Name);
                        }

                        // ExportCase is called once per group, even when every assay was skipped
                        // and the name list is empty.
                        caseManager.ExportCase(valvariaCase, entryPath, assayNames, true, string.Empty);
                    }
                }
            }
        }       

        public void RecutInParallel(List<IValvariaAssay> assays)
        {
            _service.RecutInParallel(assays);
        }
        /// <summary>
        /// For each assay, reads a file in entryFolder named from its uuid plus ".xml". Each
        /// RecutValue entry gives a property tag, a cut tag and a new value; the old value is read
        /// from the current PSC mode, and both values plus the diff are stored into the matching
        /// result value. Assays with no file are skipped.
        /// </summary>
        public void ImportRecutData(IEnumerable<IValvariaAssay> assays,PSCAssayContract.Mode currentPscMode,
                                    string entryFolder)
        {
            // Returning early here leaves any XML files on disk.
            if (CutCrudeObject == null)
                return;

            var resultList = CutCrudeObject.ResultList;
            if (resultList == null)
                return;

            foreach (var assay in assays)
            {
                var entryPath = entryFolder + assay.uuid.ToString() + ".xml";
                if (File.Exists(entryPath))
                {
                    XmlDocument xd = new XmlDocument();
                    // A null XmlResolver stops the document from fetching external resources such
                    // as DTDs or entities referenced by the file.
                    xd.XmlResolver = null;
                    xd.Load(entryPath);

                    // Only a root element named RecutData is read, and the delete sits inside this
                    // branch, so a file with another root stays in place.
                    var root = xd.SelectSingleNode("/RecutData");
                    if(root != null)
                    { 
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            var node = root.ChildNodes[i];
                            // Other child elements are ignored. Missing attributes become empty
                            // strings and then go through the checked-cell test like any other
                            // tag.
                            if (string.Equals(node.Name, "RecutValue"))
                            {
                                var propertytagnode = node.Attributes.GetNamedItem("PropertyTag");
                                var cuttagnode = node.Attributes.GetNamedItem("CutTag");
                                var propertytag = propertytagnode == null ? string.Empty : propertytagnode.Value;
                                var cuttag = cuttagnode == null ? string.Empty : cuttagnode.Value;
                                // Only property/cut pairs selected in the preview are updated.
                                if (GetCutPropertyIsChecked(cuttag, propertytag) == false)
                                    continue;
                                var assaytag = FindAssayTagByAssayName(assay.Name);
                                var oldvalue = RecutPropertyValueGetter.GetCutPropertyValue(
                                    currentPscMode, 
                                    assaytag, 
                                    cuttag, 
                                    propertytag);
                                // An old value equal to PimsEmptyValue within TOL counts as no
                                // value, so the diff is taken against null.
                                if (oldvalue.HasValue && Math.Abs(oldvalue.Value - VALVARIAPreDefineValue.PimsEmptyValue) <= VALVARIAPreDefineValue.TOL)
                                    oldvalue = null;

                                
                                var newvaluenode = node.Attributes.GetNamedItem("Value");
                                var newvaluestr = newvaluenode == null ? string.Empty : newvaluenode.Value;
                                double? newvalue = null;

                                double dnewvalue;
                                // Parsing uses the invariant culture with NumberStyles.Float, so
                                // "1.5e2" reads as 150 whatever the UI culture is. Text that
                                // cannot be parsed, or a value equal to FEMPTY within TOL, leaves
                                // newvalue null.
                                if (System.Double.TryParse(newvaluestr, NumberStyles.Float, CultureInfo.InvariantCulture, out dnewvalue))
                                { 
                                    if(Math.Abs(dnewvalue - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                                        newvalue = dnewvalue;
                                }                           

                                // The diff is GetDiff's result times 100, the same scaling used in
                                // SetLossFraction and NormalizeYieldByLossFraction.
                                var diff = RecutPropertyValueGetter.GetDiff(oldvalue, newvalue) * 100;
                              
                                // The result is found by property then cut, and the value by assay
                                // tag; if either lookup fails, the parsed values are dropped
                                // without notice.
                                var result = resultList.Find(propertytag, cuttag);
                                if(result != null)
                                {
                                    var resultValue = result.ValueList.Find(assaytag);
                                    if (resultValue != null)
                                    {
                                        resultValue.OldValue = oldvalue;
                                        resultValue.NewValue = newvalue;
                                        resultValue.Diff = diff;
                                    }
                                }
                            }
                        }

                        // The file is removed only after all its nodes are processed. If Load
                        // throws, the exception propagates and the file remains.
                        File.Delete(entryPath);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills the VBAL and WBAL result rows of each loss-stream cut. The old value comes from
        /// the crude in the PSC mode for AssayBranchName, and the new value from the cut's
        /// LossFraction. Returns without changes when the parent chain or the branch name is
        /// missing, or when no mode is found.
        /// </summary>
        public void SetLossFractions()
        {
            if (Parent == null || string.IsNullOrEmpty(Parent.Name) ||
                Parent.Parent == null || string.IsNullOrEmpty(AssayBranchName))
                return;

            var currentPSCMode = AFAMPIMSServiceProxy.GetModeByBranchName(AssayBranchName);
            if (currentPSCMode == null)
                return;

            // Only cuts flagged IsLossStream take part; with none, nothing is changed.
            var lossCuts = CutCrudeObject.CutInfoList
                           .Where(x => x.IsLossStream)
                           .ToList();
            if (lossCuts.Count == 0)
                return;

            foreach (var lossCut in lossCuts)
            {
                if (lossCut == null)
                    return;

                double lossFraction = lossCut.LossFraction;

                if (this.CutCrudeObject.ResultList == null)
                    return;

                // The balance rows are looked up by the codes "VBAL" and "WBAL" with the cut's
                // PIMSCutCode, and each one that is missing is skipped on its own.
                var xbalCutResult = this.CutCrudeObject.ResultList.Find("VBAL", lossCut.PIMSCutCode);
                if(xbalCutResult != null)
                    SetLossFraction(xbalCutResult, currentPSCMode, lossCut.PIMSCutCode, lossFraction);

                var wbalCutResult = this.CutCrudeObject.ResultList.Find("WBAL", lossCut.PIMSCutCode);
                if (wbalCutResult != null)
                    SetLossFraction(wbalCutResult, currentPSCMode, lossCut.PIMSCutCode, lossFraction);
            }
        }

        /// <summary>
        /// Goes through each value of one balance row. Each value is matched to a crude of the mode
        /// by CrudeCode, and values with no matching crude are left untouched.
        /// </summary>
        private void SetLossFraction(IValvariaCutCrudesResult balResult, PSCAssayContract.Mode currentPscMode,
                                     string lossCutName, double lossFraction)
        {
            if (balResult == null)
                return;
            if (balResult.ValueList == null)
                return;
            if (balResult.ValueList.Values == null)
                return;
            if (currentPscMode == null || currentPscMode.Crudes == null)
                return;

            foreach (var resultValue in balResult.ValueList.Values)
            {
                var crude = currentPscMode.Crudes.FirstOrDefault(x => x.Name == resultValue.CrudeCode);
                if (crude == null)
                    continue;

                // NaN from GetLossFraction means the crude has no stored fraction, so OldValue
                // keeps whatever it held before.
                var oldLossFraction = crude.GetLossFraction(lossCutName);
                if (!double.IsNaN(oldLossFraction))
                    resultValue.OldValue = oldLossFraction;

                // With a property code, the fraction is converted into that property's unit;
                // without one, the raw fraction is stored.
                if (!string.IsNullOrEmpty(balResult.PropertyCode))
                    resultValue.NewValue = GetValueForLossCut(balResult.PropertyCode, lossFraction);
                else
                    resultValue.NewValue = lossFraction;

                // The diff uses the current OldValue, which may be a value left over from earlier
                // rather than one set just above.
                var diff = RecutPropertyValueGetter.GetDiff(resultValue.OldValue, resultValue.NewValue) * 100;
                resultValue.Diff = diff;
            }
        }

        /// <summary>
        /// Converts a fraction into the unit of propertyTag within the "Percent" dimension. It goes
        /// through SI: first from the "fract." unit, then into the property's unit. If the
        /// property's unit is the same as "fract.", the value comes back unchanged. An empty unit
        /// name is passed to the lookup as it is.
        /// </summary>
        private double GetValueForLossCut(string propertyTag, double oldValue)
        {
            var propertyUnit = GetPropertyUnitFromPropertyTag(propertyTag);
            var propertyUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(ValvariaUnitTable, "Percent", propertyUnit);

            var SIPropertyValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(ValvariaUnitTable, "Percent", "fract.").ConvertToSI(oldValue);
            return propertyUnitValue.ConvertSIToThis(SIPropertyValue);
        }

        /// <summary>
        /// Returns the unit name of the PIMS table row whose code equals propertyTag. It gives an
        /// empty string when the table, list, row, instance or unit is missing.
        /// </summary>
        public string GetPropertyUnitFromPropertyTag(string propertyTag)
        {
            var result = string.Empty;

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return result;

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return string.Empty;
            var tableRow = PimsTable.PropInfoList.Find(x => x.PIMSPropertyCode == propertyTag);
            if (tableRow != null)
            {
                var assayManagerObject = tableRow.AssayManagerPropInstance;
                if (assayManagerObject != null && assayManagerObject.UnitValue != null)
                {
                    result = assayManagerObject.UnitValue.Name;
                }
            }

            return result;
        }

        /// <summary>
        /// Works only for sharp separation. Sets NewValue on every VBAL and WBAL value of the first
        /// loss cut to its LossFraction, converted to the unit of the "VBAL" or "WBAL" property.
        /// Unlike SetLossFractions, OldValue and Diff are not touched.
        /// </summary>
        public void SetBalValuesForLossCuts()
        {
            if (this.CutCrudeObject == null || this.CutCrudeObject.CutInfoList == null)
                return;

            if (this.CutCrudeObject.IsSharpSep == false)
                return;

            var lossCut = this.CutCrudeObject.CutInfoList.FirstOrDefault(x => x.IsLossStream);
            if (lossCut == null)
                return;

            double lossFraction = lossCut.LossFraction;

            if (this.CutCrudeObject.ResultList == null)
                return;

            var xbalLossCutResult = this.CutCrudeObject.ResultList.Find("VBAL", lossCut.PIMSCutCode);
            // A null lookup result is handled inside SetXBalForLossCut.
            SetXBalForLossCut(xbalLossCutResult, lossFraction, "VBAL");

            var wbalLossCutResult = this.CutCrudeObject.ResultList.Find("WBAL", lossCut.PIMSCutCode);
            SetXBalForLossCut(wbalLossCutResult, lossFraction, "WBAL");
        }

        private void SetXBalForLossCut(IValvariaCutCrudesResult xbalLossCutResult, double lossFraction, string propertyCode)
        {
            if (xbalLossCutResult == null || xbalLossCutResult.ValueList == null || xbalLossCutResult.ValueList.Values == null)
                return;

            // Every crude gets the same converted value; the conversion is simply repeated for
            // each element.
            xbalLossCutResult.ValueList.Values.ToList().ForEach(x =>
            {
                x.NewValue = GetValueForLossCut(propertyCode, lossFraction);
            });
        }
        #endregion
        /// <summary>
        /// Rebuilds the preview grid from the current results without running a recut. Records must
        /// be built before NormalizeYieldByLossFraction, which edits them in place. The mask,
        /// colour and tooltip passes run after ItemsSource is set because they walk the table's
        /// Rows.
        /// </summary>
        public void BuildPreviewWithoutCalculating()
        {
            // BuildPreviewDataRecords only appends, so clearing first keeps records from an
            // earlier build out of the grid.
            RawDataPreview.Clear();
            var assays = this.GetUpdateAndAddAssays();
            
            var bindingTablePreview = new BindingDataTable(this.CreateBindingFieldsForPreview(assays));
            BuildPreviewDataRecords(assays);
            NormalizeYieldByLossFraction();
            bindingTablePreview.ItemsSource = this.RawDataPreview.DataRecords;

            SetMaskForCrudeCuttingResults(bindingTablePreview);
            SetYellowBackgroudForBigDifference(bindingTablePreview);
            SetTooltip(bindingTablePreview);
            SetGrayBackgroundForFormulaCells(bindingTablePreview);
            
            //Release old GridControl before host new GridControl.
            this.Table = null;
            this.Table = bindingTablePreview;
        }

    

        /// <summary>
        /// Adds one record for each checked property/cut pair that has a result. The columns are
        /// the property code, the cut code and the description, then old, new and diff for each
        /// assay; two assays give 3 + 6 = 9 columns. NormalizeYieldByLossFraction and
        /// SetYellowBackgroudForBigDifference rely on this layout.
        /// </summary>
        public  void BuildPreviewDataRecords(IEnumerable<IValvariaAssay> assays)
        {
            if (this.CutCrudeObject.ResultList == null)
                return;

            GetUpdateOrAddCutCrudes();
            
            var propertyTags = this.MappedPropertyTags.ToList();
            var cutCodes = this.CutTags.ToList();
            
            foreach (var propertyTag in propertyTags)
            {
                foreach (var cutCode in cutCodes)
                {
                    if (GetCutPropertyIsChecked(cutCode, propertyTag) == false)
                        continue;

                    var cutCrudesResult = CutCrudeObject.ResultList.Find(propertyTag, cutCode);
                    if (cutCrudesResult != null)
                    {
                        var dataRecord = new VALVARIADataRecord();
                        dataRecord.DataColumns.Add(cutCrudesResult.PropertyCode);//Property Name
                        dataRecord.DataColumns.Add(cutCrudesResult.CutCode);//PropertyCut
                        dataRecord.DataColumns.Add(cutCrudesResult.Description);

                        foreach (var assay in assays)
                        { 
                            // Assays are matched to result values by the tag from
                            // FindAssayTagByAssayName, using an ordinal, case-sensitive
                            // comparison.
                            var assaytag = FindAssayTagByAssayName(assay.Name);

                            //insert value
                            bool found = false;
                            foreach (var resultValue in cutCrudesResult.ValueList.Values)
                            {
                                if (string.Equals(assaytag, resultValue.CrudeCode))
                                {
                                    found = true;
                                    // An old value equal to PimsEmptyValue, a new value equal to
                                    // FEMPTY, or a missing value shows as an empty string; Diff is
                                    // added as it is.
                                    if (!resultValue.OldValue.HasValue || Math.Abs(resultValue.OldValue.Value - VALVARIAPreDefineValue.PimsEmptyValue) < VALVARIAPreDefineValue.TOL)
                                        dataRecord.DataColumns.Add(string.Empty);
                                    else
                                        dataRecord.DataColumns.Add(resultValue.OldValue);

                                    if (!resultValue.NewValue.HasValue || Math.Abs(resultValue.NewValue.Value - VALVARIAPreDefineValue.FEMPTY) < VALVARIAPreDefineValue.TOL)
                                        dataRecord.DataColumns.Add(string.Empty);
                                    else
                                        dataRecord.DataColumns.Add(resultValue.NewValue);

                                    dataRecord.DataColumns.Add(resultValue.Diff);

                                    break;
                                }
                            }

                            // An assay with no result value still gets three null columns, so the
                            // assays after it keep their column positions.
                            if (!found)
                            {
                                dataRecord.DataColumns.Add(null);
                                dataRecord.DataColumns.Add(null);
                                dataRecord.DataColumns.Add(null);
                            }
                        }

                        RawDataPreview.DataRecords.Add(dataRecord);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the PIMSCrudeCode of each setup entry whose UI action is "Add" or the Update
        /// action.
        /// </summary>
        private List<string> GetUpdateOrAddCutCrudes()
        {
            var result = new List<string>();
            
            foreach (var whatifCrude in CutCrudeObject.SetupList)
            {

                if ( string.Equals(whatifCrude.GetUiAction(), "Add") ||
                     string.Equals(whatifCrude.GetUiAction(), VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update) )
                        result.Add(whatifCrude.PIMSCrudeCode);
            }

            return result;
        }

        /// <summary>
        /// Scales the new value in each yield row by (1 - total loss fraction) and recomputes the
        /// diff. Yield rows are those whose property starts with WBAL, VBAL or DBAL, minus the loss
        /// cut. For example, a loss fraction of 0.02 turns a new yield of 50 into 49. Old values
        /// are not changed.
        /// </summary>
        public void NormalizeYieldByLossFraction()
        {
            var lossFraction = 0.0;
            
            var getter = new VALVARIALossFractionSummaryGetter(CutCrudeObject);
            // With no loss stream the fraction stays 0, so new yields keep their value; diffs are
            // still recomputed, and empty-string cells become null.
            if (getter.HasLossStream())
                lossFraction = getter.GetLossFractionSummary();

            if (RawDataPreview.DataRecords == null || RawDataPreview.DataRecords.Count == 0)
                return;

            foreach (var record in RawDataPreview.DataRecords)
            {
                // A record with only its three leading columns has no assay values to scale.
                if (record.DataColumns == null || record.DataColumns.Count <= 3)
                    continue;

                string propertyTag = record.DataColumns[0] as string;
                
                if (string.IsNullOrEmpty(propertyTag))
                    continue;
                if (!IsYieldProperty(propertyTag))
                    continue;
                // skip the loss cut
                if (PimsRecutHelper.IsLossCut(record.DataColumns[1] as string, CutCrudeObject))
                    continue;

                // i points at each assay's old column, i + 1 at its new value and i + 2 at its
                // diff, following the triples written by BuildPreviewDataRecords.
                for (int i = 3; i < record.DataColumns.Count; i+=3)
                {
                    double? oldYield = null;
                    double? newYield = null;
                    
                    double doubleValue = 0.0;
                    // convert the oldYield to double
                    if (record.DataColumns[i] != null)
                        if (double.TryParse(record.DataColumns[i].ToString(), out doubleValue))
                            oldYield = doubleValue;
                    // new yield after normalization
                    if (record.DataColumns[i + 1] != null)
                        if (double.TryParse(record.DataColumns[i + 1].ToString(), out doubleValue))
                            newYield = doubleValue * (1 - lossFraction);
                    // save the new new yield to the record
                    record.DataColumns[i + 1] = newYield;
                    // Diff need to be recalculated as well
                    
                    record.DataColumns[i + 2] = RecutPropertyValueGetter.GetDiff(oldYield, newYield) * 100;
                }
            }
        }

        /// <summary>
        /// Case-insensitive prefix test, so "wbal1" counts as a yield property.
        /// </summary>
        private bool IsYieldProperty(string propertyTag)
        {
            if(propertyTag.ToUpperInvariant().StartsWith("WBAL")||
               propertyTag.ToUpperInvariant().StartsWith("VBAL")||
               propertyTag.ToUpperInvariant().StartsWith("DBAL"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Columns whose header contains MinusOld or MinusNew get a mask taken from the row's
        /// property output format. Columns whose header contains Diff get "f1".
        /// </summary>
        public void SetMaskForCrudeCuttingResults(BindingDataTable tablePreview)
        {
            var propertyIndex = VALVARIAPimsCrudesCuttingResultsColumnIndexes.Property;

            foreach (DataRow row in tablePreview.Rows)
            {
                
                var propertyTag = row[propertyIndex].Value as string;
                foreach (DataColumn column in tablePreview.Columns)
                {
                    if(column.Header.Contains(MinusOld) || 
                       column.Header.Contains(MinusNew))
                            row[column].Mask = GetMaskFromPropertyTag(propertyTag);
                    else if(column.Header.Contains(Diff))
                            row[column].Mask = "f1";
                }
            }
        }
        /// <summary>
        /// Falls back to "f2" when no table row, instance or property is found for the tag.
        /// </summary>
        private string GetMaskFromPropertyTag(string propertyTag)
        {
            var defaultFormat = "f2";

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return defaultFormat;

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return defaultFormat;
            var tableRow = PimsTable.PropInfoList.Find(x => x.PIMSPropertyCode == propertyTag);
            if (tableRow != null)
            {
                var assayManagerObject = tableRow.AssayManagerPropInstance;
                if (assayManagerObject != null && assayManagerObject.Property != null)
                {
                    defaultFormat =  VALVARIAUtility.ConvertFormat(assayManagerObject.Property.OutputFormat);
                }
            }

            return defaultFormat;
        }
        /// <summary>
        /// The threshold is DiffDescription.DiffValue, or 2.0 when that is null. Cells at column
        /// index % 3 == 2 holding a double whose absolute value is above it turn yellow; a diff of
        /// -3.5 against 2.0 is highlighted. Index 2 is the description column, but it holds a
        /// string, so the double test skips it.
        /// </summary>
        public void SetYellowBackgroudForBigDifference(BindingDataTable tablePreview)
        {
            var border = 2.0;
            if (DiffDescription != null)
            {
                border = DiffDescription.DiffValue;
            }

            foreach (DataRow row in tablePreview.Rows)
            {
                foreach (DataColumn column in tablePreview.Columns)
                {
                    if (tablePreview.Columns.IndexOf(column) % 3 == 2)
                    {
                        var cell = row[column];
                        if (cell.Value is double && Math.Abs((double)cell.Value) > border)
                        {
                            row[column].Background = Brushes.Yellow;
                        }
                    }
                }
            }
        }

      
        /// <summary>
        /// Property cells get the code and name from the PIMS table, and cut cells get the
        /// boiling-range or pure-component text. Other double-typed cells show their value as text,
        /// or empty when null.
        /// </summary>
        public void SetTooltip(BindingDataTable tablePreview)
        {
            var propertyIndex = VALVARIAPimsCrudesCuttingResultsColumnIndexes.Property;
            var cutIndex = VALVARIAPimsCrudesCuttingResultsColumnIndexes.Cut;

            foreach (DataRow row in tablePreview.Rows)
            {
                foreach (DataColumn column in tablePreview.Columns)
                {
                    if(tablePreview.Columns.IndexOf(column) == propertyIndex)
                    {
                        var propertyTag = row[propertyIndex].Value as string;
                        row[column].Tooltip = FindPropertyTooltip(propertyTag);
                    }
                    else if(tablePreview.Columns.IndexOf(column) == cutIndex)
                    {
                        var cutTag = row[cutIndex].Value as string;
                        row[column].Tooltip = GetTooltip(cutTag);
                    } 
                    else if (row[column].ValueType == DataRow.DoubleType)
                    {
                        if (row[column].Value != null)
                        {
                            row[column].Tooltip = row[column].Value.ToString();
                        }
                        else
                        {
                            row[column].Tooltip = string.Empty;
                        }
                    }
                }
            }

        }
        
        /// <summary>
        /// Builds "[tag]" with the assay-manager property name on the next line; the result is
        /// empty when no table row matches.
        /// </summary>
        private string FindPropertyTooltip(string propertyTag)
        {
            var result = string.Empty;

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return result;

            if (PimsTable == null || PimsTable.PropInfoList == null)
                return result;
            var tableRow = PimsTable.PropInfoList.Find(x => x.PIMSPropertyCode == propertyTag);
            if (tableRow != null)
            {
                result = string.Format("[{0}]\r\n{1}", propertyTag, tableRow.AssayManagerPropName);
            }


            return result;
        }
        /// <summary>
        /// Pure-component cuts show their name and description. Other cuts show old and new IBP and
        /// FBP through the resource format strings. The result is empty when the cut is not found.
        /// </summary>
        private string GetTooltip(string cutTag)
        {
            var result = string.Empty;

            if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
                return result;
            var para = VALVARIAPimsCutCrudesExtensions.FindCutInfo(CutCrudeObject, cutTag);
            if (para != null)
            {
                if (para.IsPureComponent)
                {
                    result = string.Format(VALVARIABasicScreensResource.ToolTipPureComponentName, cutTag, para.PIMSCutDescription);
                }
                else
                {
                    result = string.Format(VALVARIABasicScreensResource.ToolTipOldNewIbpFbp, 
                                            cutTag,
                                            para.OldIBP,
                                            para.OldFBP,
                                            para.NewIBP,
                                            para.NewFBP);
                }
            }

            return result;
        }
    }
}
