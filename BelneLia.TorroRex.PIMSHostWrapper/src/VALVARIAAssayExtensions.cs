/*
 * Reads one property of an assay from its micro-cut properties and returns it as a double in the
 * requested unit, or NaN when no value can be read. It picks an existing property instance by
 * name, using the string parameter to choose when there are several, and creates an instance when
 * none matches. It then asks the assay for that instance's bulk value and converts it with the
 * unit table. The result passes through ReCutUtilities.BlockMinus32766 before it is returned.
 */
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAAssayExtensions
    {
        /// <remarks>
        /// This method does not get the base as well as whole crude property values.
        /// It only gets the value from micro cuts.
        /// This is as per tool requirement. We should consider properties which are returned by this method. Tool needs properties only at micro cts.
        /// </remarks>
        public static double GetWholeCrudeProperty(this IValvariaAssay assay, string propName, string paramName, string unitval, IValvariaUnitTable valvariaUnitTable)
        {
            // A null assay, an empty propName or a null unit table each give NaN before the assay
            // is touched.
            if (assay == null)
                return double.NaN;

            if (string.IsNullOrEmpty(propName))
                return double.NaN;

            if (valvariaUnitTable == null)
                return double.NaN;

            double value = double.NaN;
            IValvariaPropertyInstance olePropInst = null;

            //get single/first prop inst.
            var propInstances = assay.MicroCuts.Properties.PropertyInstancesForProperty(propName);

            if (propInstances != null && propInstances.Count() > 0)
            {
                // With exactly one instance, paramName is ignored. With several, the first whose
                // parameter string equals paramName is used; string.Equals here compares ordinally
                // and case-sensitively.
                if (propInstances.Count() == 1)
                {
                    olePropInst = propInstances.First();
                }
                else
                {
                    olePropInst = propInstances.FirstOrDefault(x =>
                        x.Parameter != null
                        && string.Equals(x.Parameter.StringValue, paramName)
                        );
                }
            }

            if (olePropInst == null)
            {
                // This is the fallback when no instance was found or none matched the parameter.
                // The parameter is set only when paramName is non-empty and the property takes a
                // string parameter.
                olePropInst = assay.MicroCuts.Properties.CreatePropertyInstance(propName);
                if (!string.IsNullOrEmpty(paramName) && olePropInst.Property.ParameterType == ValvariaValueType.String)
                    olePropInst.Parameter.StringValue = paramName;
            }

            IValvariaPropertyValue propValue = assay.BulkProperty(olePropInst);

            // A VType of None counts as no value, so value stays NaN.
            if (propValue != null && propValue.VType != ValvariaValueType.None)
            {
                // Without a unit dimension the SI value is returned and unitval is not used.
                if (olePropInst.UnitDimension == null)
                {
                    value = propValue.ValueSI;
                }
                else
                {
                    var unitValue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(valvariaUnitTable, olePropInst.UnitDimensionName, unitval);
                    value = propValue.GetValueInUnits(unitValue);
                }
            }

            // This also runs when value is still NaN.
            value = ReCutUtilities.BlockMinus32766(value);

            return value;
        }
    }

}
