/*
 * Shows a grid of cuts against mapped properties and lets the user check which property-cut cells
 * are recut. Rows come from the branch's distillation cut codes and columns from the case's PIMS
 * properties that have an assay manager instance. Cells are read from
 * CutCrudes.PropertyCutTableInfoDic, keyed first by cut and then by property. A checked or cleared
 * cell writes IsChecked back, asking CutCrudes to create the entry when none exists, and then
 * calls OnBranchChanged. Adjustment cells are styled only if "SetControlTemplate" has supplied a
 * template before the table is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The property-cut map step of a branch's recut: one row per cut, one check column per
    /// mapped property; a checked cell is recut and written back to PIMS.
    /// </summary>
    public class VALVARIARecutPropertyCutMapViewModel : VALVARIAReCutStepViewModel
    {
        public VALVARIARecutPropertyCutMapViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator, "VALVARIARecutPropertyCutMapViewModel")
        {
        }

        /// <summary>
        /// The cell template of cells that carry an adjustment (value or formula).
        /// </summary>
        public ControlTemplate AdjustmentCellTemplate { get; private set; }

        private List<string> CutTags
        {
            // Non-distillation cuts are left out, and Distinct gives a single row to a cut code
            // that appears in several cut infos.
            get { return CutCrudes == null || CutCrudes.CutInfoList == null ? new List<string>() : CutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut).Select(x => x.PIMSCutCode).Distinct().ToList(); }
        }

        private List<string> PropertyTags
        {
            get
            {
                // The order of this list fixes the column order: the property at position i sits
                // in column i+1, because column 0 holds the cut tag. CreateColumns, BuildRecords,
                // SetCellStyles and OnCellEdited each rebuild the list and rely on that same
                // order.
                IValvariaPIMSTables pimsTables = ValvariaCase == null ? null : ValvariaCase.PIMSTables;
                return pimsTables == null || pimsTables.PropInfoList == null ? new List<string>()
                    : pimsTables.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.PIMSPropertyCode).ToList();
            }
        }

        protected override List<BindingDataColumn> CreateColumns()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                CreateColumn(VALVARIAPimsRecutPropertyCutMapColumnIndexes.CutTag, VALVARIABasicScreensResource.TextCutTagColumn, 100, true),
            };
            List<string> propertyTags = PropertyTags;
            for (int i = 0; i < propertyTags.Count; i++)
            {
                // For example, properties [P1, P2] give check columns 1 and 2 after the cut tag
                // column.
                columns.Add(CreateColumn(i + 1, propertyTags[i], 70, false));
            }
            return columns;
        }

        protected override void BuildRecords()
        {
            List<string> propertyTags = PropertyTags;
            foreach (string cutTag in CutTags)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(cutTag);
                foreach (string propertyTag in propertyTags)
                {
                    IValvariaPropertyCutTableInfo info = FindInfo(cutTag, propertyTag);
                    // A cell with no stored entry shows as unchecked.
                    record.DataColumns.Add(info != null && info.IsChecked);
                }
                record.Tag = cutTag;
                RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// Returns null when the dictionary is absent or when either the cut key or the property
        /// key is missing.
        /// </summary>
        private IValvariaPropertyCutTableInfo FindInfo(string cutTag, string propertyTag)
        {
            Dictionary<string, IValvariaPropertyCutTableInfo> cells;
            IValvariaPropertyCutTableInfo info;
            if (CutCrudes.PropertyCutTableInfoDic != null && CutCrudes.PropertyCutTableInfoDic.TryGetValue(cutTag, out cells) && cells.TryGetValue(propertyTag, out info))
            {
                return info;
            }
            return null;
        }

        protected override void SetCellStyles(BindingDataTable table)
        {
            // When no template has been set, no cell is marked.
            if (AdjustmentCellTemplate == null)
            {
                return;
            }
            List<string> propertyTags = PropertyTags;
            foreach (DataRow row in table.Rows)
            {
                string cutTag = row[VALVARIAPimsRecutPropertyCutMapColumnIndexes.CutTag].Value as string;
                for (int i = 0; i < propertyTags.Count; i++)
                {
                    IValvariaPropertyCutTableInfo info = FindInfo(cutTag, propertyTags[i]);
                    // A cell counts as adjusted when it has a value or a non-empty formula,
                    // whether or not it is checked.
                    if (info != null && (info.AdjustmentValue.HasValue || !string.IsNullOrEmpty(info.AdjustmentFormula)))
                    {
                        row[i + 1].NormalTemplate = AdjustmentCellTemplate;
                    }
                }
            }
        }

        protected override void OnCellEdited(VALVARIADataRecord record, int columnIndex, object value)
        {
            string cutTag = record.Tag as string;
            List<string> propertyTags = PropertyTags;
            // Column 0 and any index beyond the property count are rejected. For example, with two
            // properties, column 2 maps to propertyTags[1].
            if (cutTag == null || !(value is bool) || columnIndex < 1 || columnIndex > propertyTags.Count)
            {
                return;
            }
            string propertyTag = propertyTags[columnIndex - 1];
            IValvariaPropertyCutTableInfo info = FindInfo(cutTag, propertyTag) ?? CutCrudes.CreatePropertyCutTableInfo(cutTag, propertyTag);
            info.IsChecked = (bool)value;
            // Publishes a ChangeNeeded recut-list event for the branch and has the parent validate
            // again.
            OnBranchChanged();
        }

        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "GetAdjustedCutTags":
                    VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                    if (result != null)
                    {
                        // Returns the full list of distillation cut codes, the same list that
                        // forms the grid's rows.
                        result.Result = CutTags;
                    }
                    break;
                case "SetControlTemplate":
                    AdjustmentCellTemplate = args as ControlTemplate;
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
