/*
 * Fills the heart-cut grid from the branch's distillation cut infos and writes each accepted edit
 * straight back to those cut infos. Rows come from CutInfos, which first asks the recut view model
 * to turn its UI cuts into cut infos and then drops non-distillation cuts. Each record keeps its
 * cut info as Tag, so edits, neighbour moves and removal reach the engine object without a lookup.
 * An accepted edit adds the cut code to the recut view model's changed-tag list and reports the
 * branch change. Other screens drive the step through RunCommand: setting the
 * change-all-temperatures mode, asking for heart-cut validity or pure-component status, refreshing
 * PC tooltips and removing a cut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// The cut information (heart cut) step of a branch's sharp-separation recut: one row per
    /// distillation cut and pure component with its old and new IVT and FVT (the model's cuts
    /// when the branch has none yet). A loss cut shows its loss fraction in the new FVT cell.
    /// </summary>
    public class VALVARIAReCutCutInfoViewModel : VALVARIAReCutStepViewModel
    {
        /// <summary>
        /// When true, editing a new IVT or FVT also moves the touching point of the adjoining cut
        /// (see MoveNeighbour); it starts false and is set and read only through RunCommand.
        /// </summary>
        private bool _allowCutInfoChangeAllTemps;

        public VALVARIAReCutCutInfoViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator, "VALVARIAReCutCutInfoViewModel")
        {
        }

        /// <summary>
        /// Tells the grid whether the cut of a row is a loss cut.
        /// </summary>
        public DelegateCommand<VALVARIAIsLossCutCommandParameter> IsLossCutCommand { get; set; }

        private List<IValvariaCutCrudesCutInfo> CutInfos
        {
            get
            {
                // An empty list rather than null, so callers can count and enumerate without
                // checks.
                if (CutCrudes == null || CutCrudes.CutInfoList == null)
                {
                    return new List<IValvariaCutCrudesCutInfo>();
                }
                // Runs on every read of CutInfos, before filtering, so each caller sees cut infos
                // rebuilt from the current UI cuts.
                ReCutViewModel.CreateCutInfosFromUICuts();
                return CutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut).ToList();
            }
        }

        protected override List<BindingDataColumn> CreateColumns()
        {
            // Suffix for the temperature headers, e.g. a cut unit 'K' gives 'New IVT (K)'; it is
            // empty when there is no recut view model.
            string unit = ReCutViewModel == null ? string.Empty : " (" + ReCutViewModel.CutUnit.Unit + ")";
            // One tag shared by both new temperature columns gives their cells a unit selector
            // tied to the recut's cut unit.
            VALVARIADataTag temperatureTag = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.PropertyAndUnitSelector,
                UnitTable = UnityContainer.Resolve<IValvariaUnitTable>(),
                TemperatureUnitForPIMS = ReCutViewModel == null ? null : ReCutViewModel.CutUnit,
            };
            // Column order must match the order values are added in BuildRecords, since the
            // columns are addressed by the same index constants below and in OnCellEdited.
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.PimsCutCode, VALVARIABasicScreensResource.TextCutTagColumn, 100, true),
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.PimsCutDescription, VALVARIABasicScreensResource.TextCutDescriptionColumn, 180, false),
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.OldIBP, "Old IVT" + unit, 100, true),
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.OldFBP, VALVARIABasicScreensResource.TextOldFBP + unit, 100, true),
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP, "New IVT" + unit, 100, false),
                CreateColumn(VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP, VALVARIABasicScreensResource.TextNewFBP + unit, 100, false),
            };
            // Only the description and the two new temperature columns get tags; the old values
            // stay read-only.
            columns[VALVARIAPimsRecutCutInformationColumnIndexes.PimsCutDescription].Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Editable_Component };
            columns[VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP].Tag = temperatureTag;
            columns[VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP].Tag = temperatureTag;
            return columns;
        }

        protected override void BuildRecords()
        {
            foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(cutInfo.PIMSCutCode);
                record.DataColumns.Add(cutInfo.PIMSCutDescription);
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.OldIBP));
                // For a loss cut the FVT columns hold the loss fraction instead of a temperature,
                // which is why OnCellEdited checks IsLossStream before treating a NewFBP edit as a
                // temperature.
                record.DataColumns.Add(cutInfo.IsLossStream ? FractionText(cutInfo.OldLossFraction) : VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.OldFBP));
                record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewIBP));
                record.DataColumns.Add(cutInfo.IsLossStream ? FractionText(cutInfo.LossFraction) : VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP));
                // The tag is the engine cut info itself, not a copy of its values.
                record.Tag = cutInfo;
                RawData.DataRecords.Add(record);
            }
        }

        private static string FractionText(double fraction)
        {
            // NaN shows as an empty cell; any other value uses double.ToString, e.g. 0.05 shows as
            // '0.05', and the edit path parses it back with double.TryParse.
            return double.IsNaN(fraction) ? string.Empty : fraction.ToString();
        }

        /// <summary>
        /// A pure component (PC) start point shows the boiling point of the heaviest pure
        /// component it starts at.
        /// </summary>
        protected override void SetCellStyles(BindingDataTable table)
        {
            if (CutCrudes == null)
            {
                return;
            }
            // Computed once; every 'PC' cell gets the same tooltip whatever row it is in.
            double maxBoilingPoint = CutCrudes.GetMaxBoilingPoint(UnityContainer);
            foreach (DataRow row in table.Rows)
            {
                // Only the two IVT columns are checked for 'PC'; FVT cells never get this tooltip.
                foreach (int index in new[] { VALVARIAPimsRecutCutInformationColumnIndexes.OldIBP, VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP })
                {
                    // The static Equals handles a null cell value without a separate check.
                    if (Equals(row[index].Value, "PC"))
                    {
                        row[index].Tooltip = maxBoilingPoint.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// A new start or end point (or loss fraction) is stored in the cut. When all
        /// temperatures change together, the neighbour cut keeps touching: a new FVT is the next
        /// cut's IVT, a new IVT the previous cut's FVT.
        /// </summary>
        protected override void OnCellEdited(VALVARIADataRecord record, int columnIndex, object value)
        {
            IValvariaCutCrudesCutInfo cutInfo = record.Tag as IValvariaCutCrudesCutInfo;
            if (cutInfo == null)
            {
                return;
            }
            if (columnIndex == VALVARIAPimsRecutCutInformationColumnIndexes.PimsCutDescription)
            {
                // A null description is stored as an empty string.
                cutInfo.PIMSCutDescription = value == null ? string.Empty : value.ToString();
            }
            else if (columnIndex == VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP && cutInfo.IsLossStream)
            {
                double fraction;
                // Text that does not parse leaves the stored fraction unchanged, yet the code
                // still goes on to mark the cut as changed and report the branch change.
                if (value != null && double.TryParse(value.ToString(), out fraction))
                {
                    cutInfo.LossFraction = fraction;
                }
            }
            else if (columnIndex == VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP || columnIndex == VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP)
            {
                // The conversion yields NaN for input it cannot read; then nothing is stored, no
                // neighbour moves and no change is reported.
                double bp = VALVARIAPimsRecutHeartCutSupport.GetEngineBpFromUI(value);
                if (double.IsNaN(bp))
                {
                    return;
                }
                bool isStart = columnIndex == VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP;
                if (isStart)
                {
                    cutInfo.NewIBP = bp;
                }
                else
                {
                    cutInfo.NewFBP = bp;
                }
                // The neighbour is given the raw UI value, so both cells show the same text.
                if (_allowCutInfoChangeAllTemps)
                {
                    MoveNeighbour(record, isStart, value);
                }
            }
            else
            {
                return;
            }
            // Each cut code is added at most once; the list gathers every cut whose values were
            // edited.
            if (ReCutViewModel != null && !ReCutViewModel.PropertyChangedCutTags.Contains(cutInfo.PIMSCutCode))
            {
                ReCutViewModel.PropertyChangedCutTags.Add(cutInfo.PIMSCutCode);
            }
            // Reported for every accepted edit, including a description-only edit.
            OnBranchChanged();
        }

        private void MoveNeighbour(VALVARIADataRecord record, bool isStart, object value)
        {
            // Neighbours are counted only among ordinary distillation cuts in grid row order: pure
            // components and loss cuts are skipped, so a loss cut lying between two cuts does not
            // break the chain.
            List<VALVARIADataRecord> records = RawData.DataRecords.Where(x => x.Tag is IValvariaCutCrudesCutInfo
                && !((IValvariaCutCrudesCutInfo)x.Tag).IsPureComponent && !((IValvariaCutCrudesCutInfo)x.Tag).IsLossStream).ToList();
            // Example: editing the IVT of the third ordinary row (position 2) moves the FVT of
            // position 1; editing its FVT moves the IVT of position 3.
            int index = records.IndexOf(record) + (isStart ? -1 : 1);
            // The first row's IVT and the last row's FVT have no neighbour, and an edited
            // pure-component or loss row is not in the list at all, so nothing moves for them.
            if (records.IndexOf(record) < 0 || index < 0 || index >= records.Count)
            {
                return;
            }
            VALVARIADataRecord neighbour = records[index];
            IValvariaCutCrudesCutInfo neighbourInfo = (IValvariaCutCrudesCutInfo)neighbour.Tag;
            // Converted again from the same UI value that the caller already found not to be NaN.
            double bp = VALVARIAPimsRecutHeartCutSupport.GetEngineBpFromUI(value);
            if (isStart)
            {
                neighbourInfo.NewFBP = bp;
                // The record cell is written as well, so the grid shows the neighbour's new value.
                neighbour.DataColumns[VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP] = value;
            }
            else
            {
                neighbourInfo.NewIBP = bp;
                neighbour.DataColumns[VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP] = value;
            }
        }

        /// <summary>
        /// Valid when every distillation cut has a new IVT below its new FVT, and every loss cut
        /// a valid loss fraction.
        /// </summary>
        private bool IsValidHeartCut()
        {
            // Read once, because each CutInfos access rebuilds the cut infos from the UI cuts.
            List<IValvariaCutCrudesCutInfo> cutInfos = CutInfos;
            if (cutInfos.Count == 0)
            {
                // A branch with no distillation cuts counts as invalid.
                return false;
            }
            // Pure components are not checked; an ordinary cut fails on a missing (NaN)
            // temperature or an IVT above its FVT, so equal values such as 350 and 350 pass.
            foreach (IValvariaCutCrudesCutInfo cutInfo in cutInfos)
            {
                if (cutInfo.IsLossStream)
                {
                    if (!new VALVARIALossFractionValidation(cutInfo.LossFraction).Validate().IsValid)
                    {
                        return false;
                    }
                }
                else if (!cutInfo.IsPureComponent
                    && (double.IsNaN(cutInfo.NewIBP) || double.IsNaN(cutInfo.NewFBP) || cutInfo.NewIBP > cutInfo.NewFBP))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the cut of a row from the cut map and from the property-cut map.
        /// </summary>
        private void RemoveCut(VALVARIADataRecord record)
        {
            IValvariaCutCrudesCutInfo cutInfo = record == null ? null : record.Tag as IValvariaCutCrudesCutInfo;
            if (cutInfo == null)
            {
                return;
            }
            // Removed by cut code from the cut map and, when it exists, from the property-cut map.
            CutCrudes.RemoveCutInfo(cutInfo.PIMSCutCode);
            if (CutCrudes.PropertyCutTableInfoDic != null)
            {
                CutCrudes.PropertyCutTableInfoDic.Remove(cutInfo.PIMSCutCode);
            }
            // Rebuilt first so the grid drops the row before the branch change is reported.
            BuildData();
            OnBranchChanged();
        }

        public override void RunCommand(string commandname, object args)
        {
            // Null when args is not a result object; the query commands below then do nothing.
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "InitializeHeartCutCommands":
                    // Created on request rather than in the constructor; the property change
                    // raised next lets the grid pick up the new command.
                    IsLossCutCommand = new DelegateCommand<VALVARIAIsLossCutCommandParameter>(parameter =>
                    {
                        // Answered from the current cut infos, so an unknown code answers false.
                        parameter.IsLossCut = CutInfos.Any(x => x.PIMSCutCode == parameter.CutCode && x.IsLossStream);
                    });
                    OnPropertyChanged("IsLossCutCommand");
                    break;
                case "SetAllowCutInfoChangeAllTemps":
                    // Arguments that are not a bool leave the mode unchanged.
                    if (args is bool)
                    {
                        _allowCutInfoChangeAllTemps = (bool)args;
                    }
                    break;
                case "GetAllowCutInfoChangeAllTemps":
                    if (result != null)
                    {
                        result.Result = _allowCutInfoChangeAllTemps;
                    }
                    break;
                case "GetIsValidHeartCut":
                    if (result != null)
                    {
                        result.Result = IsValidHeartCut();
                    }
                    break;
                case "IsPureComponent":
                    if (result != null)
                    {
                        string cutCode = result.Parameter as string;
                        // True only when a cut with this code exists and is a pure component.
                        result.Result = CutInfos.Any(x => x.PIMSCutCode == cutCode && x.IsPureComponent);
                    }
                    break;
                case "SetPcToolTip":
                    if (Table is BindingDataTable)
                    {
                        // Runs the same tooltip pass as a rebuild, on the table already shown.
                        SetCellStyles((BindingDataTable)Table);
                    }
                    break;
                case "RemoveCut":
                    RemoveCut(args as VALVARIADataRecord);
                    break;
                default:
                    // Any other command name is handled by the base step.
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
