/*
 * Builds a HYSYS fluid-transfer property table from an assay, and finds components by label.
 * GetFpInfosForHysysFromAssay takes the unit table and component list from the Unity container. It
 * first adds pure components named by MassComposition entries, then adds one hypothetical
 * component for each usable cut of the "Input" cut table. It wraps the result in a
 * HYSYSRequestInput and returns whatever WritePropertyTable produces. Cut properties come from
 * GetPropertyValueForFluidPackageInput, which reads the input table first and falls back to
 * re-cutting a calculated assay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Stateless holder of static helpers; every value comes from parameters or the container.
    /// </summary>
    public class VALVARIAComponentmapUtility
    {
        #region public members
        /// <summary>
        /// Returns the first component, in list order, whose name, display name, HYSYS display name
        /// or any alias matches the label after upper-casing and trimming, or null if none matches.
        /// The label is dereferenced on each check, so a null label throws when the list has any
        /// component.
        /// </summary>
        public static IValvariaComponent FindComponentByLabel(
            IValvariaComponentList compList,
            string label)
        {
            foreach (IValvariaComponent comp in compList.Components)
            {
                // Only the label is normalized here, not comp.Name, so a name matches only if it
                // is already stored upper-case and without surrounding spaces; the later checks
                // normalize both sides.
                if (string.Equals(comp.Name, label.ToUpperInvariant().Trim()))
                    return comp;
                else if (!string.IsNullOrEmpty(comp.DisplayName) &&
                    string.Equals(comp.DisplayName.ToUpperInvariant().Trim(), label.ToUpperInvariant().Trim()))
                    return comp;
                else if (!string.IsNullOrEmpty(comp.HysysDisplayName) &&
                    string.Equals(comp.HysysDisplayName.ToUpperInvariant().Trim(), label.ToUpperInvariant().Trim()))
                    return comp;

                // Any exception while reading aliases, such as a null alias, is swallowed, so that
                // component simply gets no alias match and the loop moves on.
                try
                {
                    if (null != comp.Aliases && comp.Aliases.Count() > 0)
                    {                        
                        foreach (string alias in comp.Aliases)
                        {
                            if (string.Equals(alias.ToUpperInvariant().Trim(), label.ToUpperInvariant().Trim()))
                                return comp;
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
            return null;
        }

        /// <summary>
        /// Output order is fixed: pure components first, then cuts, each with Molecular Weight (ID
        /// 2004), Boiling Temperature (ID 2005) and Standard Liquid Density (ID 2006) as strings.
        /// With no component data and no "Input" cuts, an empty component array is still written.
        /// </summary>
        public static string GetFpInfosForHysysFromAssay(IValvariaAssay assay, IUnityContainer UnityContainer, Microsoft.Practices.Composite.Events.IEventAggregator eventAggregator)
        {
            List<VALVARIAComponentFormat> components = new List<VALVARIAComponentFormat>();
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaComponentList compList = UnityContainer.Resolve<IValvariaComponentList>();

            // add component first
            IValvariaPropertiesForCutsTable newRawAssayData = assay.ComponentData;
            if (null != newRawAssayData)
            {
                // Only MassComposition instances are used, and their parameter string is taken as
                // the component label.
                foreach (IValvariaPropertyInstance propInstance in newRawAssayData.Properties.PropertyInstances)
                {
                    if (propInstance.Property.Name != "MassComposition")
                        continue;
                    string compLabel = propInstance.Parameter.StringValue;
                    // Labels absent from the component list's names are dropped before the lookup.
                    if (!compList.ComponentNames.Contains(compLabel))    // only known component will be exported
                        continue;
                    IValvariaComponent comp = compList.FindComponent(compLabel);
                    // A pure component is exported only when it has a HYSYS display name and is
                    // not one of the lumped names that IsHYSYSSupportedPureComponent rejects.
                    if (null != comp && !string.IsNullOrEmpty(comp.HysysDisplayName) && IsHYSYSSupportedPureComponent(comp.Name))
                    {
                        VALVARIAComponentFormat component = new VALVARIAComponentFormat();
                        component.Lable = comp.HysysDisplayName;
                        component.CASN = comp.CASNumber;
                        List<VALVARIAComponentPropertyFormat> compProperties = new List<VALVARIAComponentPropertyFormat>();
                        VALVARIAComponentPropertyFormat propertyMW = new VALVARIAComponentPropertyFormat();
                        propertyMW.Lable = "Molecular Weight";
                        propertyMW.ID = "2004";
                        // Molecular weight is written in SI, while the next two properties are
                        // converted to C and kg/m3.
                        propertyMW.Value = comp.GetPropertyByName("MolecularWeight").ValueSI.ToString();
                        compProperties.Add(propertyMW);
                        VALVARIAComponentPropertyFormat propertyBT = new VALVARIAComponentPropertyFormat();
                        propertyBT.Lable = "Boiling Temperature";
                        propertyBT.ID = "2005";
                        propertyBT.Value = comp.BoilingPoint.GetValueInUnits(
                            unitTable.FindDimension("Temperature").FindValue("C")).ToString();
                        compProperties.Add(propertyBT);
                        VALVARIAComponentPropertyFormat propertySLD = new VALVARIAComponentPropertyFormat();
                        propertySLD.Lable = "Standard Liquid Density";
                        propertySLD.ID = "2006";
                        propertySLD.Value = comp.GetPropertyByName("StdLiquidDensity").GetValueInUnits(
                            unitTable.FindDimension("Standard Density").FindValue("kg/m3")).ToString();
                        compProperties.Add(propertySLD);
                        component.Properties = compProperties.ToArray();
                        components.Add(component);
                    }
                }
            }


            // output cuts
            IValvariaPropertiesForCutsTable ormalCutTable = assay.namedRawDataCuts["Input"];
            // Without an "Input" table, only the pure components are written.
            if (null != ormalCutTable)
            {
                // One Celsius unit is used for every cut temperature written below.
                IValvariaUnitValue uvTemp = unitTable.FindDimension("Temperature").FindValue("C");
                foreach(IValvariaCutDescription cut in ormalCutTable.Cuts.Cuts)
                {
                    // Cuts missing either bound are skipped, since neither a start nor an end
                    // could be written.
                    if (cut.LowerTemperature.VType == ValvariaValueType.Empty ||
                        cut.UpperTemperature.VType == ValvariaValueType.Empty)
                        continue;
                    // exclude IBP - FBP cut as it it assay cut which should not be used as fluid package input
                    if (Math.Abs(cut.LowerTemperature.ValueSI - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL &&
                        Math.Abs(cut.UpperTemperature.ValueSI - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                        continue;

                    // userFBP is both the cut end and its Boiling Temperature property, so the
                    // boiling temperature written is the upper bound, not a midpoint.
                    double userFBP = 0.0;
                    VALVARIAComponentFormat component = new VALVARIAComponentFormat();
                    component.Lable = cut.Name;
                    // The IBP/FBP tests here compare SI values, as the skip test above does,
                    // against the same constants.
                    if (Math.Abs(cut.LowerTemperature.ValueSI - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL)
                        component.Start = "IBP";
                    else
                        component.Start = cut.LowerTemperature.GetValueInUnits(uvTemp).ToString();
                    // For a cut ending at FBP, the end comes from the assay's entered FBP when it
                    // has a value, otherwise the lower bound plus 200; a cut from 350 C to FBP
                    // with no entered FBP gets End "550".
                    if (Math.Abs(cut.UpperTemperature.ValueSI - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                    {
                        // use user entley FBP if available
                        if (assay.FinalBoilingPoint.VType == ValvariaValueType.Value)
                            userFBP = assay.FinalBoilingPoint.GetValueInUnits(uvTemp);
                        else
                            // if no user entered FBP, make estimation here
                            userFBP = cut.LowerTemperature.GetValueInUnits(uvTemp) + 200;                      
                    }
                    else
                        userFBP = cut.UpperTemperature.GetValueInUnits(uvTemp);
                    component.End = userFBP.ToString();
                    // Marks the cut as a hypothetical component, unlike the pure components above,
                    // which get no Hypo value.
                    component.Hypo = "y";
                    List<VALVARIAComponentPropertyFormat> compProperties = new List<VALVARIAComponentPropertyFormat>();
                    VALVARIAComponentPropertyFormat propertyMW = new VALVARIAComponentPropertyFormat();
                    propertyMW.Lable = "Molecular Weight";
                    propertyMW.ID = "2004";
                    // A null unit makes the helper return the SI string.
                    propertyMW.Value = GetPropertyValueForFluidPackageInput("MolecularWeight",
                        cut, assay, null, UnityContainer);
                    compProperties.Add(propertyMW);
                    VALVARIAComponentPropertyFormat propertyBT = new VALVARIAComponentPropertyFormat();
                    propertyBT.Lable = "Boiling Temperature";
                    propertyBT.ID = "2005";                    
                    propertyBT.Value = userFBP.ToString();
                    compProperties.Add(propertyBT);
                    VALVARIAComponentPropertyFormat propertySLD = new VALVARIAComponentPropertyFormat();
                    propertySLD.Lable = "Standard Liquid Density";
                    propertySLD.ID = "2006";
                    propertySLD.Value = GetPropertyValueForFluidPackageInput("StdLiquidDensity",
                        cut, assay,
                        unitTable.FindDimension("Standard Density").FindValue("kg/m3"), UnityContainer);
                    compProperties.Add(propertySLD);
                    component.Properties = compProperties.ToArray();
                    components.Add(component);

                }
            }

            // Components are wrapped in a new request on a fresh HYSYSPropertyTableData built from
            // the same container and event aggregator.
            HYSYSFluidTransferInput fluidTransferInput = new HYSYSFluidTransferInput();
            fluidTransferInput.Components = components.ToArray();
            HYSYSPropertyTableData propertyTableData = new HYSYSPropertyTableData(UnityContainer, eventAggregator);
            propertyTableData.HYSYSRequest = new HYSYSRequestInput();
            propertyTableData.HYSYSRequest.FluidTransfer = fluidTransferInput;
            return propertyTableData.WritePropertyTable(propertyTableData.HYSYSRequest);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns the cut's property value as a string, in SI when propUV is null or converted to
        /// propUV otherwise. It uses the "Input" table when that holds a real value; otherwise, for
        /// a calculated assay, it re-cuts over the same range. It returns an empty string when the
        /// assay is not calculated or neither source has a value.
        /// </summary>
        private static string GetPropertyValueForFluidPackageInput(
            string propName,
            IValvariaCutDescription cutDesc,
            IValvariaAssay assay,
            IValvariaUnitValue propUV,
            IUnityContainer UnityContainer)
        {
            IValvariaPropertyValue propValue = null;
            // Finds the first property instance with that exact name; if none exists, the lookup
            // falls through to the re-cut path.
            IValvariaPropertyInstance propInstance = assay.namedRawDataCuts["Input"].Properties.PropertyInstances.FirstOrDefault(p => string.Equals(p.Property.Name, propName));
            if (null != propInstance)
            {
                propValue = assay.namedRawDataCuts["Input"][cutDesc, propInstance];
                // Empty or non-value entries are treated as missing, not returned.
                if (null != propValue && propValue.VType == ValvariaValueType.Value)
                {
                    if (null == propUV)
                        return propValue.ValueStringSI;
                    else
                        return propValue.GetValueInUnits(propUV).ToString();
                }
            }

            // re-cal from pure component
            if (assay.Description.Status != ValvariaAssayStatus.Calculated)
                return string.Empty;

            // Only calculated assays reach here; a new "ReCutTable" is made on the assay to hold a
            // single re-cut row.
            IValvariaPropertiesForCutsTable componentData = assay.CreatePropertiesForCutsTable("ReCutTable");

            // The property is created on the re-cut table, so the lookup below uses an instance
            // that exists there.
            propInstance = componentData.Properties.CreatePropertyInstance(propName);
            // The new cut copies the name and both bounds in the source cut's own temperature
            // unit, so the re-cut covers the same range.
            IValvariaCutDescription newCut = componentData.Cuts.CreateCut();
            newCut.Name = cutDesc.Name;
            newCut.LowerTemperature.SetValueInUnits(cutDesc.LowerTemperature.ValueInCurrentUnits, cutDesc.TemperatureUnit);
            newCut.UpperTemperature.SetValueInUnits(cutDesc.UpperTemperature.ValueInCurrentUnits, cutDesc.TemperatureUnit);
            // ReCut must run after the cut and property instance are set up, since it fills the
            // table they define.
            assay.ReCut(componentData);
            // The value is read with newCut as the row key.
            propValue = componentData[newCut, propInstance];
            if (null != propValue && propValue.VType == ValvariaValueType.Value)
            {
                if (null == propUV)
                    return propValue.ValueStringSI;
                else
                    return propValue.GetValueInUnits(propUV).ToString();
            }
            //return empty string if no property value
            return string.Empty;
        }

        /// <summary>
        /// Returns false for the listed lumped C7 to C11 names and true for any other name, so for
        /// example "C7-NAPHTHENES" is excluded from the pure-component output while an unlisted
        /// name passes.
        /// </summary>
        private static bool IsHYSYSSupportedPureComponent(string compName)
        {
            switch (compName)
            {
                case "C7-ISOPARAFFINS":
                case "C7-NPARAFFINS":
                case "C7-NAPHTHENES":
                case "C8-ISOPARAFFINS":
                case "C8-NPARAFFINS":
                case "C8-NAPHTHENES":
                case "8-CARBON-AROMATICS":
                case "9-CARBON-ISOPARAFFINS":
                case "C9-NPARAFFINS":
                case "C9-NAPHTHENES":
                case "9-CARBON-AROMATICS":
                case "10-CARBON-ISOPARAFFINS":
                case "C10-NPARAFFINS":
                case "C10-NAPHTHENES":
                case "10-CARBON-AROMATICS":
                case "11-CARBON-ISOPARAFFINS":
                case "11-CARBON-AROMATICS":
                    return false;

            }
            return true;
        }
        #endregion
    }
}
