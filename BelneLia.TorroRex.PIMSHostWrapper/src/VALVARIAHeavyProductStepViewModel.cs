/*
 * Fills the heavy product table for the calibration base class. RowType and RowName describe each
 * property instance: distillation group instances are percent rows named by their value, and other
 * instances are mass rows named by their description. BuildData appends _blankRows empty percent
 * rows after them. RunStepCommand answers the grid's named commands that seed the table, add or
 * remove rows and validate input, and OnNameChanged turns a typed percent into a new curve point
 * and rebuilds.
 */
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Heavy product step of the SCD calibration wizard: the tower's heavy products, one column
    /// each, with their bulk properties (the mass flow first) and their distillation curve, one
    /// row per percent distilled. A percent typed into an empty row adds that curve point.
    /// </summary>
    public class VALVARIAHeavyProductStepViewModel : VALVARIACalibrationProductStepViewModel
    {
        /// <summary>
        /// Instances whose property is in this group count as curve points; every other instance is
        /// a bulk property.
        /// </summary>
        private const string DistillationGroup = "Distillation";
        private const string DefaultCurve = "TBP";
        /// <summary>
        /// Number of empty percent rows added on each build: it starts at one, grows with
        /// InsertBlankRow, and drops by one, never below one, when a typed percent fills a row.
        /// </summary>
        private int _blankRows = 1;

        public VALVARIAHeavyProductStepViewModel()
            : base("VALVARIAHeavyProductStepViewModel", VALVARIAPimsWrapperResource.PaneItemEnterHeavyProductData,
                "GetCurrentTowerHeavyProductTable", VALVARIADataColumnType.DataTag, VALVARIADataColumnType.DistillationValueColumn)
        {
        }

        protected override VALVARIADataColumnType RowType(IValvariaPropertyInstance instance)
        {
            return IsCurvePoint(instance) ? VALVARIADataColumnType.DistillationPercent : VALVARIADataColumnType.DistillationMassColumn;
        }

        protected override string RowName(IValvariaPropertyInstance instance)
        {
            // RemoveDistillationYield compares its argument against this name.
            return IsCurvePoint(instance) ? instance.Parameter.ValueInCurrentUnitsString : instance.Description;
        }

        public override void BuildData()
        {
            base.BuildData();
            for (int n = 0; n < _blankRows; n++)
            {
                AddBlankRow(VALVARIADataColumnType.DistillationPercent);
            }
        }

        protected override void RunStepCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "InitializeCurveTypeAndBasis":
                    // The mass flow heads the table, and a curve without points gets the default
                    // yields.
                    IValvariaPropertiesForCutsTable table = ProductTable;
                    if (table != null && !table.Properties.PropertyInstancesForProperty("MassFlow").Any())
                    {
                        table.Properties.CreatePropertyInstance(ValvariaCase, "MassFlow");
                    }
                    // Default points are added only when the table has no curve point at all, so a
                    // partly filled curve is kept; a null instance returned on creation is
                    // skipped.
                    if (table != null && !table.Properties.PropertyInstances.Any(IsCurvePoint))
                    {
                        foreach (double percent in VALVARIAUtility.DefaultYieldList)
                        {
                            IValvariaPropertyInstance point = table.Properties.CreatePropertyInstance(ValvariaCase, DefaultCurve);
                            if (point != null)
                            {
                                point.Parameter.ValueSI = percent;
                            }
                        }
                    }
                    break;
                case "InsertBlankRow":
                    // The extra row appears only on the next BuildData, which is not called here.
                    _blankRows++;
                    break;
                case "RemoveDistillationYield":
                    if (ProductTable != null)
                    {
                        // ToList takes the matches before RemoveInstance changes the table; every
                        // point whose name equals the argument is removed, duplicates included.
                        foreach (IValvariaPropertyInstance instance in ShownInstances(ProductTable).Where(x => IsCurvePoint(x) && RowName(x) == args as string).ToList())
                        {
                            RemoveInstance(instance);
                        }
                    }
                    break;
                case "ValidateProperty":
                    VALVARIACommandComplexResult complex = args as VALVARIACommandComplexResult;
                    // With at least two parameters, the second is valid when it is a non-empty
                    // string; with fewer, no result is added.
                    if (complex != null && complex.Parameters.Count > 1)
                    {
                        complex.Results.Add(!string.IsNullOrEmpty(complex.Parameters[1] as string));
                    }
                    break;
            }
        }

        /// <summary>
        /// A percent typed into an empty row makes a curve point of the products' distillation
        /// curve (the one already there, else TBP).
        /// </summary>
        protected override void OnNameChanged(VALVARIADataRecord record)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            double percent;
            // Only an empty row, whose tag has no instance, with a first cell that parses as a
            // number is handled: typing 95 makes a 95 percent point, and text such as abc is
            // ignored.
            if (tag == null || tag.PropertyInstance != null || ProductTable == null || !double.TryParse(record[0] as string, out percent))
            {
                return;
            }
            IValvariaPropertyInstance curve = ShownInstances(ProductTable).FirstOrDefault(IsCurvePoint);
            // The new point takes the property of the curve already shown, so all points stay on
            // one curve; TBP is used only when there is none.
            IValvariaPropertyInstance instance = ProductTable.Properties.CreatePropertyInstance(ValvariaCase, curve == null ? DefaultCurve : curve.Property.Name);
            if (instance != null)
            {
                instance.Parameter.ValueSI = percent;
                Restore(instance);
                // The filled row now holds an instance, so one fewer blank row is needed: 3
                // becomes 2, and 1 stays 1.
                _blankRows = System.Math.Max(1, _blankRows - 1);
                BuildData();
            }
        }

        private static bool IsCurvePoint(IValvariaPropertyInstance instance)
        {
            return instance != null && instance.Property != null && instance.Property.GroupName == DistillationGroup;
        }
    }
}
