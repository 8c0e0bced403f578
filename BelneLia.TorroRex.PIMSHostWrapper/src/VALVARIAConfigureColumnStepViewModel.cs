/*
 * Shows one row for each product of the current tower and writes edits to the cut type and split
 * index cells back to several places. BuildData asks for the tower's column settings and turns
 * each item into a seven-column record tagged with that item. It builds the table and gives every
 * cut type cell the enum names as its choices. RawData_PropertyChanged then copies each edit to
 * the tagged item, to the matching cut of the tower and to the fractionation model info with the
 * same PIMS code. Every other command goes to the shared tower table helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Configure column step of the SCD calibration wizard: the products of the current tower
    /// with their cut type and split indices. The settings keep the list of each tower shown, and
    /// the cut type and split indices go to the tower and the fractionation model of the branch.
    /// </summary>
    public class VALVARIAConfigureColumnStepViewModel : VALVARIACalibrationStepBasicViewModel
    {
        /// <summary>
        /// Positions in each record's DataColumns, as filled in BuildData: 0 code, 1 description, 2
        /// cut type, 3 IVT, 4 FVT, 5 SI top, 6 SI bottom.
        /// </summary>
        private const int CutTypeIndex = 2;
        private const int SITopIndex = 5;
        private const int SIBottomIndex = 6;

        public VALVARIAConfigureColumnStepViewModel()
        {
            Type = "VALVARIAConfigureColumnStepViewModel";
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        public override void RunCommand(string commandname, object args)
        {
            // All commands, including those sent by the control such as GetTowers and
            // UpdateContext, are handled by the shared tower table helper.
            VALVARIACalibrationTowerTable.RunTowerCommand(this, commandname, args);
        }

        public override void BuildData()
        {
            // The handler is detached while records are cleared and refilled, so building rows
            // does not write back into the settings or the tower.
            RawData.PropertyChanged -= RawData_PropertyChanged;
            RawData.Clear();
            foreach (ColumnSettingItem item in ColumnSettings())
            {
                VALVARIADataRecord record = new VALVARIADataRecord
                {
                    DataColumns = { item.PIMSCode, item.PIMSCUtDescription, item.CutType.ToString(), item.IVT, item.FVT, item.SITop, item.SIBottom },
                    Tag = item
                };
                RawData.DataRecords.Add(record);
            }
            RawData.PropertyChanged += RawData_PropertyChanged;
            // The flag array pairs with the headers in order; the cut type and both split index
            // columns are the ones given false.
            Table = VALVARIACalibrationTowerTable.Build(RawData,
                new[] { VALVARIABasicScreensResource.TextCutTagColumn, VALVARIABasicScreensResource.TextCutDescriptionColumn, VALVARIAPimsWrapperResource.TextCutType,
                    VALVARIAPimsWrapperResource.TextIVT, VALVARIAPimsWrapperResource.TextFVT, VALVARIAPimsWrapperResource.TextSITop, VALVARIAPimsWrapperResource.TextSIBottom },
                new[] { true, true, false, true, true, false, false });
            // The cut type column holds item.CutType.ToString(), so its text is always one of
            // these enum names and can be parsed back in the change handler.
            List<string> cutTypes = Enum.GetNames(typeof(VALVARIACutCrudesTowerCutType)).ToList();
            foreach (DataRow row in Table.Rows)
            {
                VALVARIAUtility.SetItemsToDataCell(row[CutTypeIndex], cutTypes);
            }
        }

        /// <summary>
        /// The tower's settings; a list made here is kept by the settings, so edits stay.
        /// </summary>
        private List<ColumnSettingItem> ColumnSettings()
        {
            // A null answer, or one that is not a List<ColumnSettingItem>, gives an empty list.
            List<ColumnSettingItem> items = VALVARIACalibrationTowerTable.Ask(this, "GetColumnSettings", CurrentTower) as List<ColumnSettingItem> ?? new List<ColumnSettingItem>();
            VALVARIACalibrationSettingViewModel settings = VALVARIACalibrationTowerTable.Settings(this);
            // Only the first list for a tower is stored; when the tower already has an entry, the
            // stored list is left as it is and the list just asked for is returned.
            if (settings != null && !string.IsNullOrEmpty(CurrentTower) && !settings.ColumnSettings.ContainsKey(CurrentTower))
            {
                settings.ColumnSettings.Add(CurrentTower, items);
            }
            return items;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            ColumnSettingItem item = record == null ? null : record.Tag as ColumnSettingItem;
            VALVARIACalibrationSettingViewModel settings = VALVARIACalibrationTowerTable.Settings(this);
            IValvariaCutCrudes cutCrudes = settings == null ? null : settings.CutCrudeObject;
            // "Item[]" is the indexer notification and names no single column, so it is ignored.
            if (item == null || cutCrudes == null || e.PropertyName == "Item[]")
            {
                return;
            }
            VALVARIACutCrudesTowerCutType cutType;
            // A cut type that does not parse leaves the item and the tower cut unchanged, but the
            // split indices below are still copied.
            if (Enum.TryParse(record[CutTypeIndex] as string, out cutType))
            {
                item.CutType = cutType;
                IValvariaCutCrudesTower tower = cutCrudes.TowerList == null ? null : cutCrudes.TowerList.Find(CurrentTower);
                IValvariaCutCrudesTowerCut cut = tower == null || tower.CutList == null ? null : tower.CutList.Find(item.PIMSCode);
                if (cut != null)
                {
                    cut.Type = cutType;
                }
            }
            item.SITop = record[SITopIndex] as string;
            item.SIBottom = record[SIBottomIndex] as string;
            // The fractionation model info is found by the product's PIMS code, and its split
            // indices are stored as parsed values rather than as the cell text.
            IValvariaCutCrudesFracModelInfo frac = cutCrudes.FindFracModelInfo(item.PIMSCode);
            if (frac != null)
            {
                frac.SITop = VALVARIACalibrationTowerTable.Parse(item.SITop);
                frac.SIBottom = VALVARIACalibrationTowerTable.Parse(item.SIBottom);
            }
        }
    }
}
