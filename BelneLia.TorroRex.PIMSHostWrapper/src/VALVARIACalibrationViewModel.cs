/*
 * Runs the calibrate step: one grid row per product of the current tower's calibration
 * configuration, and only the weight column is editable. Each typed weight goes straight into the
 * configuration. The initial-parameters child shows each product's fractionation-model values and
 * the bounds typed for them; edits write the values back into the model and keep the bounds per
 * product code. "Initialize" adds that child and sets its Parent, which it needs to find the
 * settings through the parent chain. "UpdateContext" rebuilds this step for the new tower, then
 * hands the tower to each child and rebuilds it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Calibrate step of the SCD calibration wizard: the products of the current tower with the
    /// weight each has in the calibration, and its child, the initial parameters. It has the
    /// settings generate initial values and run the calibration.
    /// </summary>
    public class VALVARIACalibrationViewModel : VALVARIACalibrationStepBasicViewModel
    {
        public VALVARIACalibrationViewModel()
        {
            Type = "VALVARIACalibrationViewModel";
            TextStepTitle = VALVARIAPimsWrapperResource.PaneItemCalibrate;
            RawData.PropertyChanged += (s, e) =>
            {
                VALVARIADataRecord record = s as VALVARIADataRecord;
                // A typed weight goes into the tower's calibration configuration, which the calibration
                // reads; a product not set weighs 1.
                IValvariaCutCrudesSCDCalibConfg config = VALVARIACalibrationTowerTable.Ask(this, "GetSCDCalibConfg", CurrentTower) as IValvariaCutCrudesSCDCalibConfg;
                double weight;
                // Column 2 is the weight and column 0 the product code. Text that does not parse
                // as a number is ignored, and the previous weight stays. For example, typing "2.5"
                // in the row for code LN sets Weights["LN"] to 2.5.
                if (record != null && e.PropertyName != "Item[]" && config != null && double.TryParse(record[2] as string, out weight))
                {
                    config.Weights[record[0] as string] = weight;
                }
            };
        }

        public override void RunCommand(string commandname, object args)
        {
            VALVARIACalibrationSettingViewModel settings = VALVARIACalibrationTowerTable.Settings(this);
            switch (commandname)
            {
                case "Initialize":
                    // Each "Initialize" adds another child. BuildUp injects the container's
                    // dependencies into it before it is used.
                    VALVARIAInitialParametersViewModel initial = new VALVARIAInitialParametersViewModel();
                    UnityContainer.BuildUp(initial);
                    Children.Add(initial);
                    // Parent is set so that the child's Settings lookup can climb to the wizard's
                    // data object.
                    initial.Parent = this;
                    break;
                case "GetTowers":
                case "GenerateInitialValues":
                    if (settings != null)
                    {
                        settings.RunCommand(commandname, args);
                    }
                    break;
                case "RunSCDCalibration":
                    if (settings != null)
                    {
                        // The calibration is given a fresh result object; the caller's args are
                        // not passed on.
                        settings.RunCommand(commandname, new VALVARIACommandGeneralResult());
                    }
                    break;
                case "UpdateContext":
                    // This sets CurrentTower and rebuilds this step's table. It must run first,
                    // because the loop below passes CurrentTower on to the children.
                    VALVARIACalibrationTowerTable.RunTowerCommand(this, commandname, args);
                    foreach (IValvariaViewModel child in Children)
                    {
                        child.RunCommand("SetCurrentTower", CurrentTower);
                        child.BuildData();
                    }
                    break;
                default:
                    // Commands that are not tower commands end here without effect.
                    VALVARIACalibrationTowerTable.RunTowerCommand(this, commandname, args);
                    break;
            }
        }

        /// <summary>
        /// One row per product of the tower's calibration configuration: code, description and
        /// weight.
        /// </summary>
        public override void BuildData()
        {
            IValvariaCutCrudesSCDCalibConfg config = VALVARIACalibrationTowerTable.Ask(this, "GetSCDCalibConfg", CurrentTower) as IValvariaCutCrudesSCDCalibConfg;
            RawData.Clear();
            if (config != null)
            {
                foreach (string code in config.PIMSCutCodes)
                {
                    string description;
                    double weight;
                    config.PIMSCutdes.TryGetValue(code, out description);
                    // A product with no weight entry shows "1". A missing description leaves the
                    // cell null.
                    RawData.DataRecords.Add(new VALVARIADataRecord { DataColumns = { code, description, config.Weights.TryGetValue(code, out weight) ? weight.ToString() : "1" } });
                }
            }
            // Only the weight column can be edited.
            Table = VALVARIACalibrationTowerTable.Build(RawData,
                new[] { VALVARIABasicScreensResource.TextCutTagColumn, VALVARIABasicScreensResource.TextCutDescriptionColumn, VALVARIAPimsWrapperResource.TextWeight },
                new[] { true, true, false });
        }
    }

    /// <summary>
    /// The initial parameters of the calibration for the current tower: per product its
    /// effective cut point, top and bottom split indices and cut point offset, each with lower and
    /// upper bounds (columns of VALVARIAInitialParameterColIndexes). The values are those of the
    /// branch's fractionation model, which generating initial values fills; edits go back there.
    /// </summary>
    public class VALVARIAInitialParametersViewModel : VALVARIACalibrationStepBasicViewModel
    {
        /// <summary>
        /// Eight bound strings per product code, in this order: ECP min and max, SITop min and max,
        /// SIBOT min and max, ECP offset min and max. They are kept across rebuilds and keyed by
        /// code alone, so the same code in two towers shares one list.
        /// </summary>
        private readonly Dictionary<string, List<string>> _bounds = new Dictionary<string, List<string>>();

        public VALVARIAInitialParametersViewModel()
        {
            Type = "VALVARIAInitialParametersViewModel";
            // Unhooked and hooked again around each refill in BuildData, so that filling the rows
            // does not write into the model.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        public override void RunCommand(string commandname, object args)
        {
            // Only the tower is taken here; the calibrate step calls BuildData right after.
            if (commandname == "SetCurrentTower")
            {
                CurrentTower = args as string;
            }
        }

        public override void BuildData()
        {
            IValvariaCutCrudesSCDCalibConfg config = VALVARIACalibrationTowerTable.Ask(this, "GetSCDCalibConfg", CurrentTower) as IValvariaCutCrudesSCDCalibConfg;
            VALVARIACalibrationSettingViewModel settings = VALVARIACalibrationTowerTable.Settings(this);
            RawData.PropertyChanged -= RawData_PropertyChanged;
            RawData.Clear();
            // Rows appear only when the configuration, the settings and the cut crude object are
            // all present. Products without a fractionation model are skipped.
            if (config != null && settings != null && settings.CutCrudeObject != null)
            {
                foreach (string code in config.PIMSCutCodes)
                {
                    IValvariaCutCrudesFracModelInfo frac = settings.CutCrudeObject.FindFracModelInfo(code);
                    if (frac == null)
                    {
                        continue;
                    }
                    List<string> bounds = Bounds(code);
                    // The model is kept in the tag so that edits to the row reach it.
                    VALVARIADataRecord record = new VALVARIADataRecord { Tag = frac };
                    // Thirteen cells: product, ECP, SITop and SIBOT each followed by their bounds,
                    // then the offset shown as "0" with its bounds.
                    record.DataColumns.Add(code);
                    record.DataColumns.Add(VALVARIACalibrationTowerTable.Text(frac.EffectiveCutPoint));
                    record.DataColumns.Add(bounds[0]);
                    record.DataColumns.Add(bounds[1]);
                    record.DataColumns.Add(VALVARIACalibrationTowerTable.Text(frac.SITop));
                    record.DataColumns.Add(bounds[2]);
                    record.DataColumns.Add(bounds[3]);
                    record.DataColumns.Add(VALVARIACalibrationTowerTable.Text(frac.SIBottom));
                    record.DataColumns.Add(bounds[4]);
                    record.DataColumns.Add(bounds[5]);
                    record.DataColumns.Add("0");
                    record.DataColumns.Add(bounds[6]);
                    record.DataColumns.Add(bounds[7]);
                    RawData.DataRecords.Add(record);
                }
            }
            RawData.PropertyChanged += RawData_PropertyChanged;
            // Only the product column is read-only.
            Table = VALVARIACalibrationTowerTable.Build(RawData,
                new[] { VALVARIAPimsWrapperResource.TextProduct }.Concat(VALVARIAUtility.CalibrationParameter),
                new[] { true, false, false, false, false, false, false, false, false, false, false, false, false });
        }

        /// <summary>
        /// The bounds kept for a product; a product's split indices lie between 0 and 1 until
        /// set otherwise.
        /// </summary>
        private List<string> Bounds(string code)
        {
            if (!_bounds.ContainsKey(code))
            {
                // By default, ECP and offset bounds are empty, and both split indices run from 0
                // to 1.
                _bounds.Add(code, new List<string> { string.Empty, string.Empty, "0", "1", "0", "1", string.Empty, string.Empty });
            }
            return _bounds[code];
        }

        private void RawData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            IValvariaCutCrudesFracModelInfo frac = record == null ? null : record.Tag as IValvariaCutCrudesFracModelInfo;
            if (frac == null || e.PropertyName == "Item[]")
            {
                return;
            }
            // Any cell change rewrites all three values from the row. Empty or unparsable text
            // becomes NaN, which Text shows as an empty cell on the next build.
            frac.EffectiveCutPoint = VALVARIACalibrationTowerTable.Parse(record[VALVARIAInitialParameterColIndexes.ECP]);
            frac.SITop = VALVARIACalibrationTowerTable.Parse(record[VALVARIAInitialParameterColIndexes.SITop]);
            frac.SIBottom = VALVARIACalibrationTowerTable.Parse(record[VALVARIAInitialParameterColIndexes.SIBOT]);
            int[] boundColumns =
            {
                VALVARIAInitialParameterColIndexes.MinECP, VALVARIAInitialParameterColIndexes.MaxECP, VALVARIAInitialParameterColIndexes.MinSITop,
                VALVARIAInitialParameterColIndexes.MaxSITop, VALVARIAInitialParameterColIndexes.MinSIBOT, VALVARIAInitialParameterColIndexes.MaxSIBOT,
                VALVARIAInitialParameterColIndexes.MinECPOffset, VALVARIAInitialParameterColIndexes.MaxECPOffset
            };
            // The product's bound list is replaced with the row's current bound cells, so the
            // bounds survive the next BuildData.
            _bounds[record[VALVARIAInitialParameterColIndexes.Product] as string] = boundColumns.Select(i => record[i] as string).ToList();
        }
    }
}
