/*
 * Builds a read-only table of the current PIMS branch's distillation cuts for the find-assay view.
 * BuildBindingData looks up the current case and the branch named in the options, makes one record
 * per cut with the cut code, the description and the new initial and final boiling points, and
 * binds these records to four one-way columns. A missing case, PIMS table set or branch leaves the
 * table with its columns but no rows.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The heart cuts of the current PIMS branch, shown while finding an assay for a crude: cut
    /// code, description and the new IVT and FVT in the cut unit.
    /// </summary>
    public class VALVARIAPimsFindAssayViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// The unit is fixed to "F" and is read only for the column headers. Values are not
        /// converted to it here.
        /// </summary>
        private readonly ComponentPropertyValueAndUnit _cutUnit = new ComponentPropertyValueAndUnit { Unit = "F" };

        public VALVARIAPimsFindAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIAPimsFindAssayViewModel";
        }

        public IEventAggregator EventAggregator { get; private set; }

        public ComponentPropertyValueAndUnit CutUnit
        {
            get { return _cutUnit; }
        }

        public DataTable HeartCut { get; private set; }

        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            // The property list is resolved from the container on each call.
            return UnityContainer.Resolve<IValvariaPropertyList>().GroupList.Groups;
        }

        public void BuildBindingData()
        {
            IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            string branchName = UnityContainer.Resolve<IValvariaOptions>().CurrentPimsBranch;
            // The first branch whose name equals the current PIMS branch name is used. Without a
            // case or PIMS tables, branch stays null.
            IValvariaPIMSTableAssays branch = valvariaCase == null || valvariaCase.PIMSTables == null ? null
                : valvariaCase.PIMSTables.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == branchName);

            VALVARIADataCollection records = new VALVARIADataCollection();
            if (branch != null && branch.CutCrudes != null)
            {
                // Cuts marked as non-distillation cuts are skipped.
                foreach (IValvariaCutCrudesCutInfo cutInfo in branch.CutCrudes.CutInfoList.Where(x => !x.IsNonDistillationCut))
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    // The order of these four Add calls must match the header order below, because
                    // column i binds to path "[i]".
                    record.DataColumns.Add(cutInfo.PIMSCutCode);
                    record.DataColumns.Add(cutInfo.PIMSCutDescription);
                    // Both boiling points pass through GetUIBpFromEngine before being shown.
                    record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewIBP));
                    record.DataColumns.Add(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP));
                    records.DataRecords.Add(record);
                }
            }

            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            // With the fixed unit the headers read "Cut", "Description", "IVT (F)" and "FVT (F)".
            string[] headers = { "Cut", "Description", "IVT (" + CutUnit.Unit + ")", "FVT (" + CutUnit.Unit + ")" };
            for (int i = 0; i < headers.Length; i++)
            {
                columns.Add(new BindingDataColumn("[" + i + "]") { Header = headers[i], BindingMode = System.Windows.Data.BindingMode.OneWay });
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = records.DataRecords;
            // Each call replaces HeartCut with a new table built from the current case and branch.
            HeartCut = table;
        }
    }
}
