/*
 * Static helpers for user-defined formula properties in a property list. Formula checks, creation,
 * and adding or removing methods pass straight to an IValvariaPropertyFormula object, while
 * UpdateFormulaPropertyData copies tag, unit, range, limit, blending and format settings onto a
 * property. CreateCurveFitDataProperty chains these: it creates a '1*CurveFitData' property, files
 * it in a named group, adds requested methods and then applies the settings.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.Linq;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAFormulaPropertySupport
    {
        public static int IsValidFormulaExpression(IValvariaPropertyList propList, IValvariaPropertyFormula formulaProp, string sPropertyName, 
            string sExpression, Dictionary<string, IValvariaPropertyInstance> indepProperties, 
            List<double> startRanges, List<double> endRanges, ref Array data, 
            ref double startRange, ref double endRange)
        {
             // Returns the formula object's integer result unchanged; ref lets the check write
             // back data, startRange and endRange.
             return formulaProp.CheckFormula(propList, sPropertyName, sExpression, indepProperties,startRanges, endRanges, ref data, ref startRange, ref endRange);
        }

        /// <summary>
        /// Create new user defined property.
        /// </summary>
        /// <param name="formulaProp">instance of VALVARIA Property manager.</param>
        /// <param name="propList">Instance of VALVARIA Property List.</param>
        /// <param name="sPropertyName">Name of property to be created.</param>
        /// <param name="sPropertyGroup">group property that the newly created property will be contained in.</param>
        /// <param name="sExpression">expression to calculate property based on other properties.</param>
        /// <param name="startRange">small span of temperature the property is calculated on.</param>
        /// <param name="endRange">large span of temperature the property is calculated on.</param>
        /// <param name="independentProperties">pairs of property names and property base property to use in calculation.</param>
        /// <returns>Return new property if success, or return null.</returns>
        public static IValvariaProperty CreateFormulaProperty(IValvariaPropertyFormula formulaProp, IValvariaPropertyList propList, 
            string sPropertyName, string sPropertyGroup, string sExpression, 
            double startRange, double endRange, 
            Dictionary<string, IValvariaPropertyInstance> independentProperties, ValvariaValueType ParameterType,
            string ParameterName, object parameterValue)
        {
            // No check runs here; IsValidFormulaExpression is a separate call.
            return formulaProp.CreateFormulaProperty(propList, sPropertyName, sPropertyGroup, sExpression,
                startRange, endRange, independentProperties,ParameterType, ParameterName, parameterValue);
        }

        /// <summary>
        /// Update formula property data.
        /// </summary>
        public static void UpdateFormulaPropertyData(IValvariaProperty formulaProperty, string PIMSTag, string dimension,
            IValvariaUnitValue DefaultUnit, ValvariaPropertyRange RangeType, double? RangeMin, double? RangeMax,
            double MinValue, double MaxValue, string BlendingMethod, string OutputFormat)
        {
            // Tag, dimension, range type, limits, blending method and output format are always
            // overwritten, while DefaultUnit, RangeMin and RangeMax change only when supplied, so
            // null keeps the current value.
            formulaProperty.PIMSTag = PIMSTag;
            formulaProperty.UnitDimensionName = dimension;
            if (DefaultUnit != null)
                formulaProperty.DefaultUnit = DefaultUnit;
            formulaProperty.RangeType = RangeType;
            if (RangeMin.HasValue)
                formulaProperty.RangeMin = RangeMin.Value;
            if (RangeMax.HasValue)
                formulaProperty.RangeMax = RangeMax.Value;
            // MinValue and MaxValue go to LowerLimit and UpperLimit, apart from the RangeMin and
            // RangeMax bounds.
            formulaProperty.LowerLimit = MinValue;
            formulaProperty.UpperLimit = MaxValue;

            // Makes mass and volume blending available: membership is tested with the localized
            // resource text, while AddBlendingMethod receives the fixed internal name.
            if (!formulaProperty.BlendingMethods.Contains(VALVARIABasicScreensResource.TextMassBlend))
                formulaProperty.AddBlendingMethod("MassBlend");
            if (!formulaProperty.BlendingMethods.Contains(VALVARIABasicScreensResource.TextVolumeBlend))
                formulaProperty.AddBlendingMethod("VolumeBlend");

            // Maps localized display text to the internal name, e.g. the volume-blend resource
            // text becomes 'VolumeBlend'; any other value, null included, is stored as given.
            if (string.Equals(BlendingMethod, VALVARIABasicScreensResource.TextMassBlend))
                formulaProperty.BlendingMethod = "MassBlend";
            else if (string.Equals(BlendingMethod, VALVARIABasicScreensResource.TextVolumeBlend))
                formulaProperty.BlendingMethod = "VolumeBlend";
            else
                formulaProperty.BlendingMethod = BlendingMethod;

            formulaProperty.OutputFormat = OutputFormat;
        }

        public static bool AddPropertyMethod(IValvariaPropertyFormula formulaProp, IValvariaPropertyList propList,
            string sPropertyName, string sMethodName, string sExpression, double startRange, double endRange,
            Dictionary<string, IValvariaPropertyInstance> independentProperties, ValvariaValueType ParameterType,
            string ParameterName, object parameterValue)
        {
            // This and RemovePropertyMethod return the formula object's bool result unchanged.
            return formulaProp.AddPropertyMethod(propList, sPropertyName, sMethodName, sExpression,
                startRange, endRange, independentProperties, ParameterType, ParameterName, parameterValue);
        }

        public static bool RemovePropertyMethod(IValvariaPropertyFormula formulaProp, IValvariaPropertyList propList,
            string sPropertyName, string sMethodName)
        {
            return formulaProp.RemovePropertyMethod(propList, sPropertyName, sMethodName);
        }

        public static IValvariaProperty CreateCurveFitDataProperty(string groupname, string propname, double maxvalue, double minvalue,
            Dictionary<string, IValvariaPropertyInstance> independentpropertydic, string blendingspec, string pimstag, string unittype,
            string sFormat, double? minapplytemperature, double? maxapplytemperature, IValvariaPropertyFormula formulaProp, 
            IValvariaPropertyList pl, IValvariaPropertyInstance propIns, List<string> methods)
        {
            // Counts formula properties whose formula is exactly '1*CurveFitData'; the count,
            // turned into a double through its string form, becomes the new property's parameter
            // value, e.g. two existing ones give 2.0.
            int curvefocount = 0;
            foreach (IValvariaProperty prop in pl.Properties)
            {
                if (prop.IsFormula && string.Equals(prop.FormulaString, "1*CurveFitData"))
                {
                    curvefocount++;
                }
            }
            Dictionary<string, IValvariaPropertyInstance> newIndPropList = new Dictionary<string, IValvariaPropertyInstance>();
            // The formula's only independent variable, CurveFitData, is bound to propIns.
            newIndPropList.Add("CurveFitData", propIns);
            // minvalue and maxvalue serve as start and end range here and later as lower and upper
            // limits; the parameter is a Vector with an empty name.
            IValvariaProperty newProp = VALVARIAFormulaPropertySupport.CreateFormulaProperty(formulaProp, pl,
                propname, groupname, "1*CurveFitData", minvalue, maxvalue, newIndPropList,
                    ValvariaValueType.Vector, string.Empty, double.Parse(curvefocount.ToString()));
            // On failure nothing is added to a group, and no methods or settings are applied.
            if (newProp == null)
            {
                return null;
            }
            IValvariaPropertyGroupList grpList = pl.GroupList;
            // A group with this name is reused, otherwise created.
            IValvariaPropertyGroup grp = grpList.Find(groupname);
            if (grp == null)
            {
                grp = grpList.CreateGroup(groupname);
            }
            grp.AddProperty(newProp);
            // Methods already in BlendingMethods are skipped; methods must be non-null.
            foreach (var mtd in methods)
            {
                if (!newProp.BlendingMethods.Contains(mtd))
                    newProp.AddMethod(mtd);
            }
            // A null DefaultUnit keeps the property's unit, the range is Fixed with the optional
            // temperature bounds, and blendingspec passes through the display-name mapping.
            UpdateFormulaPropertyData(newProp, pimstag, unittype, null,
                 ValvariaPropertyRange.Fixed, minapplytemperature, maxapplytemperature, minvalue, maxvalue, blendingspec, sFormat);
            return newProp;
        }
    }
}
