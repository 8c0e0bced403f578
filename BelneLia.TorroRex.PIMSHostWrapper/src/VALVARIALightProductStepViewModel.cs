/*
 * Fills the light product composition table for the calibration base class. Each property instance
 * is a blank-type row named by its string value, or by its description when that is empty, and
 * BuildData appends one empty row after them. RunStepCommand answers the grid's named commands: it
 * defaults the light bases, validates component names, duplicates and percentages, and looks up
 * the temperature property, an instance by row name or a record tag by instance. OnNameChanged
 * turns a name typed into the empty row into a MassComposition instance and rebuilds.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Light product step of the SCD calibration wizard: the composition of the tower's light
    /// products, one row per component, one column per light product. A component typed into the
    /// last, empty row is added to the products.
    /// </summary>
    public class VALVARIALightProductStepViewModel : VALVARIACalibrationProductStepViewModel
    {
        /// <summary>
        /// Property created for each new component row; OnNameChanged stores the component's name
        /// as its string value.
        /// </summary>
        private const string CompositionProperty = "MassComposition";

        public VALVARIALightProductStepViewModel()
            : base("VALVARIALightProductStepViewModel", VALVARIAPimsWrapperResource.PaneItemEnterLightProductData,
                "GetCurrentTowerLightProductTable", VALVARIADataColumnType.Blank, VALVARIADataColumnType.Analysis)
        {
        }

        protected override VALVARIADataColumnType RowType(IValvariaPropertyInstance instance)
        {
            return VALVARIADataColumnType.Blank;
        }

        protected override string RowName(IValvariaPropertyInstance instance)
        {
            // GetPropertyInstanceOfComponentData matches this same name.
            return instance.Parameter != null && !string.IsNullOrEmpty(instance.Parameter.StringValue) ? instance.Parameter.StringValue : instance.Description;
        }

        public override void BuildData()
        {
            base.BuildData();
            // The last row takes a new component.
            AddBlankRow(VALVARIADataColumnType.Blank);
        }

        protected override void RunStepCommand(string commandname, object args)
        {
            // Each command uses one of these casts; when the argument is not of the type a command
            // expects, the cast is null and the command does nothing.
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            VALVARIACommandComplexResult complex = args as VALVARIACommandComplexResult;
            switch (commandname)
            {
                case "InitializeBasis":
                    // A light product without a basis is on the mass basis.
                    if (ProductTable != null)
                    {
                        // Only cuts whose LightBasis is null or empty change, so a basis already
                        // set is kept.
                        foreach (IValvariaCutDescription cut in ProductTable.Cuts.Cuts.Where(c => string.IsNullOrEmpty(c.LightBasis)))
                        {
                            cut.LightBasis = "mass";
                        }
                    }
                    break;
                case "ValidateComponent":
                    // A component name must be one the component list knows.
                    if (result != null)
                    {
                        VALVARIADataRecord record = result.Parameter as VALVARIADataRecord;
                        string name = record == null ? null : record[0] as string;
                        // An empty name passes; any other name is changed from a display name to a
                        // component name, which the component list must find.
                        result.Result = string.IsNullOrEmpty(name) || GetComponentList().FindComponent(VALVARIAUtility.getCompNameByDisplayName(UnityContainer, name)) != null;
                    }
                    break;
                case "TestifyInvalidInput":
                    // A component may be listed once.
                    if (result != null)
                    {
                        string name = result.Parameter as string;
                        // The name is valid in at most one record's first cell: one row holding it
                        // counts once, and a second row with the same name makes the count 2 and
                        // the result false.
                        result.Result = string.IsNullOrEmpty(name) || RawData.DataRecords.Count(r => string.Equals(r[0] as string, name)) <= 1;
                    }
                    break;
                case "ValidateComponentValue":
                    // A composition is a percentage.
                    if (complex != null && complex.Parameters.Count > 2)
                    {
                        // The third parameter is the value; null, or a value that is not a double,
                        // passes, 100 passes, and -1 or 100.5 fails, getting the 0 % to 100 %
                        // warning as the second result.
                        double? value = complex.Parameters[2] as double?;
                        bool valid = value == null || (value.Value >= 0 && value.Value <= 100);
                        complex.Results.Add(valid);
                        complex.Results.Add(valid ? string.Empty : string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, 0, "%", 100, "%"));
                    }
                    break;
                case "GetTemperatureProperty":
                    if (result != null)
                    {
                        result.Result = UnityContainer.Resolve<IValvariaPropertyList>().Find("Temperature");
                    }
                    break;
                case "GetPropertyInstanceOfComponentData":
                    if (complex != null && complex.Parameters.Count > 1 && ProductTable != null)
                    {
                        string name = complex.Parameters[1] as string;
                        // The first shown instance whose row name equals the second parameter is
                        // added; nothing is added when none matches.
                        IValvariaPropertyInstance instance = ShownInstances(ProductTable).FirstOrDefault(x => string.Equals(RowName(x), name));
                        if (instance != null)
                        {
                            complex.Results.Add(instance);
                        }
                    }
                    break;
                case "GetTagOfComponentData":
                    if (result != null)
                    {
                        // The record whose tag holds the instance passed in is found by reference;
                        // the result is null when no record has it.
                        VALVARIADataRecord record = RawData.DataRecords.FirstOrDefault(r => r.Tag is VALVARIADataTag && ((VALVARIADataTag)r.Tag).PropertyInstance == result.Parameter);
                        result.Result = record == null ? null : record.Tag;
                    }
                    break;
            }
        }

        /// <summary>
        /// A name typed into the empty row makes a composition row for that component.
        /// </summary>
        protected override void OnNameChanged(VALVARIADataRecord record)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            string name = record[0] as string;
            // Only the empty row, whose tag has no instance, with a non-empty name creates a
            // component.
            if (tag == null || tag.PropertyInstance != null || string.IsNullOrEmpty(name) || ProductTable == null)
            {
                return;
            }
            IValvariaPropertyInstance instance = ProductTable.Properties.CreatePropertyInstance(ValvariaCase, CompositionProperty);
            if (instance != null)
            {
                instance.Parameter.StringValue = name;
                Restore(instance);
                // BuildData appends a new empty row after the rows, so another component can be
                // typed.
                BuildData();
            }
        }
    }
}
