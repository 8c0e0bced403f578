using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Base of the children of the calibration result step: they follow the step's current
    /// tower and build their data for it. Values are read from the branch's calibration, so a
    /// tower left needs no saving.
    /// </summary>
    public abstract class VALVARIACalibrationResultChildViewModel : VALVARIACalibrationStepBasicViewModel
    {
        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "SetCurrentTower")
            {
                CurrentTower = args as string;
            }
        }

        /// <summary>
        /// The products of the tower's calibration results.
        /// </summary>
        protected List<string> ResultCuts
        {
            get { return VALVARIACalibrationTowerTable.Ask(this, "GetAllCuts", CurrentTower) as List<string> ?? new List<string>(); }
        }
    }

    /// <summary>
    /// The tuned parameters per product of the tower: effective cut point and split indices the
    /// calibration found, which the transfer writes into the branch's fractionation model.
    /// </summary>
    public class TuningTableResultViewModel : VALVARIACalibrationResultChildViewModel
    {
        public TuningTableResultViewModel()
        {
            Type = "TuningTableResultViewModel";
        }

        public override void BuildData()
        {
            RawData.Clear();
            IValvariaCutCrudesSCDCalibResults results = VALVARIACalibrationTowerTable.Ask(this, "GetSCDCalibResult", CurrentTower) as IValvariaCutCrudesSCDCalibResults;
            foreach (string code in ResultCuts)
            {
                IValvariaCutCrudesFracModelInfo frac;
                if (results != null && results.TuningParameters.TryGetValue(code, out frac))
                {
                    RawData.DataRecords.Add(new VALVARIADataRecord
                    {
                        DataColumns =
                        {
                            code, VALVARIACalibrationTowerTable.Text(frac.EffectiveCutPoint),
                            VALVARIACalibrationTowerTable.Text(frac.SITop), VALVARIACalibrationTowerTable.Text(frac.SIBottom)
                        }
                    });
                }
            }
            Table = VALVARIACalibrationTowerTable.Build(RawData,
                new[] { VALVARIAPimsWrapperResource.TextProduct, "ECP", VALVARIAPimsWrapperResource.TextSITop, VALVARIAPimsWrapperResource.TextSIBottom },
                new[] { true, true, true, true });
        }
    }

    /// <summary>
    /// The product data the calibration matched: each property of the tower's light and heavy
    /// products (rows) for each product (columns).
    /// </summary>
    public class PropertyMatchViewModel : VALVARIACalibrationResultChildViewModel
    {
        public PropertyMatchViewModel()
        {
            Type = "PropertyMatchViewModel";
        }

        public override void BuildData()
        {
            RawData.Clear();
            List<IValvariaPropertiesForCutsTable> tables = new[] { "GetCurrentTowerLightProductTable", "GetCurrentTowerHeavyProductTable" }
                .Select(c => VALVARIACalibrationTowerTable.Ask(this, c, CurrentTower) as IValvariaPropertiesForCutsTable).Where(t => t != null).ToList();
            List<string> products = tables.SelectMany(t => t.Cuts.Cuts.Select(c => c.Name)).Distinct().ToList();
            foreach (IValvariaPropertiesForCutsTable table in tables)
            {
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.DataColumns.Add(instance.Description);
                    foreach (string product in products)
                    {
                        IValvariaCutDescription cut = table.Cuts.Cuts.FirstOrDefault(c => c.Name == product);
                        IValvariaPropertyValue value = cut == null ? null : table[cut, instance];
                        record.DataColumns.Add(value == null || value.VType == ValvariaValueType.Empty ? string.Empty : value.ValueInCurrentUnitsString);
                    }
                    RawData.DataRecords.Add(record);
                }
            }
            Table = VALVARIACalibrationTowerTable.Build(RawData, new[] { string.Empty }.Concat(products), products.Select(p => true).Concat(new[] { true }));
        }
    }

    /// <summary>
    /// The distillation curves of the tower's heavy products: per product its points (percent
    /// distilled, temperature in the current units) in rising order.
    /// </summary>
    public class ResultPlotViewModel : VALVARIACalibrationResultChildViewModel
    {
        public ResultPlotViewModel()
        {
            Type = "ResultPlotViewModel";
            Curves = new Dictionary<string, List<Point>>();
        }

        public Dictionary<string, List<Point>> Curves { get; private set; }

        public override void BuildData()
        {
            Dictionary<string, List<Point>> curves = new Dictionary<string, List<Point>>();
            IValvariaPropertiesForCutsTable table = VALVARIACalibrationTowerTable.Ask(this, "GetCurrentTowerHeavyProductTable", CurrentTower) as IValvariaPropertiesForCutsTable;
            if (table != null)
            {
                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    curves[cut.Name] = table.Properties.PropertyInstances
                        .Where(i => i.Property != null && i.Property.GroupName == "Distillation" && table[cut, i] != null && table[cut, i].VType != ValvariaValueType.Empty)
                        .Select(i => new Point(i.Parameter.ValueSI, table[cut, i].ValueInCurrentUnits))
                        .OrderBy(p => p.X).ToList();
                }
            }
            Curves = curves;
            OnPropertyChanged("Curves");
        }
    }
}
