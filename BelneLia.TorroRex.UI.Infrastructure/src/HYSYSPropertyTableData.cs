/*
 * Turns an assay's RefSYS property table and fluid package into a serialized HYSYSRequestInput XML
 * string. GetPropertyTableDataFromAssay walks the fluid package's components and passes
 * hypothetical ones to GetHypoComponentData, which reads values from a matching cut of the
 * property table, and the rest to GetPureComponentData, which reads values from the component list
 * entry. Both map each property instance to an ID and label through FindHYSYSPropertyIDAndLabel,
 * or for formula properties through FindUserPropertyID, and cache that pair in one dictionary for
 * the whole call. The result goes into the HYSYSRequest property, which may already hold a request
 * deserialized by WritePropertyTable(FileStream), and is then serialized to text with en-US number
 * formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class HYSYSPropertyTableData
    {
        /// <summary>
        /// Request object kept between calls: WritePropertyTable(FileStream) replaces it with a
        /// deserialized copy, and GetPropertyTableDataFromAssay creates it only while it is still
        /// null and then overwrites its FluidTransfer, so other members loaded from a file stay in
        /// the output.
        /// </summary>
        public HYSYSRequestInput HYSYSRequest { get; set; }

        /// <summary>
        /// Used to resolve the current document, the unit table, the component list and the assay
        /// calculator each time they are needed; nothing resolved from it is kept in a field.
        /// </summary>
        public IUnityContainer container { get; set; }

        /// <summary>
        /// Carries the synchronous property ID request published in FindUserPropertyID.
        /// </summary>
        public IEventAggregator eventAggregator { get; set; }

        public HYSYSPropertyTableData(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
        }
        
        /// <summary>
        /// Loads HYSYSRequest from XML and then serializes it again through the overload below. A
        /// caller-supplied stream is read but not closed here. A null stream makes the method open
        /// a fixed file in Open mode, which requires that file to exist. Any exception from
        /// opening, deserializing or writing is caught and dropped, so on failure HYSYSRequest
        /// keeps its previous value.
        /// </summary>
        public void WritePropertyTable(FileStream myFileStream)
        {
            bool isFileStreamNull = false;
            try
            {
                if( myFileStream == null )
                {
                    myFileStream = new FileStream("C:\\Workfolder\\PerforceFolder\\VALVARIA\\Refsys\\output.xml", FileMode.Open);
                    // Marks the stream as opened here, so that the finally block closes this
                    // stream and no stream it did not create.
                    isFileStreamNull = true;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(HYSYSRequestInput));
                HYSYSRequest = (HYSYSRequestInput)serializer.Deserialize(myFileStream);
                WritePropertyTable(HYSYSRequest);
            }
            catch ( Exception )
            {

            }
            finally
            {
                // If the FileStream constructor itself threw, the flag is still false, so Close is
                // never reached on a null reference.
                if( isFileStreamNull )
                {
                    myFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the given request into a StringBuilder through an XmlWriter and returns the
        /// builder's text. Exceptions are caught, and whatever the builder holds at that point is
        /// returned, which can be an empty string.
        /// </summary>
        public string WritePropertyTable(HYSYSRequestInput input)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                XmlWriter writer = XmlWriter.Create(sb);
                XmlSerializer serializer = new XmlSerializer(typeof(HYSYSRequestInput));
                serializer.Serialize(writer, input);
            }
            catch( Exception )
            {
                
            }
            return sb.ToString();
        }

        public string GetPropertyTableDataFromAssay(IValvariaAssay assay)
        {
            // A current case must exist before anything is built; without one the method returns
            // null without looking at the assay.
            IValvariaCase theCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            if( theCase == null )
            {
                return null;
            }
            // Returns null when the assay has no RefSYS property table, or the table has no cuts
            // or no properties, because every hypo component needs a cut row and every component
            // needs property columns.
            if (assay.RefSYSPropertyTable == null || assay.RefSYSPropertyTable.Cuts == null || assay.RefSYSPropertyTable.Cuts.Length == 0
                    || assay.RefSYSPropertyTable.Properties == null || assay.RefSYSPropertyTable.Properties.Length == 0 )
            {
                return null;
            }
            
            // The fluid package supplies both the transfer name and the component list that
            // decides which components are written.
            IValvariaAssayRefsys refsysFluidPkg = assay.RefsysFluidPkg;
            HYSYSFluidTransferInput hysysFluidTransferInput = new HYSYSFluidTransferInput();
            hysysFluidTransferInput.Name = assay.RefsysFluidPkg.FluidPackageName;
             // Resolved lazily, on the first non-hypo component, so a package with only hypo
             // components never asks the container for a component list.
             IValvariaComponentList cList = null;
             IValvariaUnitTable unitTable = container.Resolve<IValvariaUnitTable>();
             // Shared cache from property instance to its (ID, label) pair, filled by both
             // component builders. Each instance is therefore resolved once per call, even though
             // every component walks the same property instances.
             Dictionary<IValvariaPropertyInstance, Tuple<string, string>> propList = new Dictionary<IValvariaPropertyInstance, Tuple<string, string>>();
            // With a null or empty component list, Components stays unset and the request carries
            // only the fluid package name.
            if (refsysFluidPkg.Complist != null && refsysFluidPkg.Complist.Count > 0)
            {
                List<VALVARIAComponentFormat> comps = new List<VALVARIAComponentFormat>();
                foreach (IRefsysComponent refsysComp in refsysFluidPkg.Complist)
                { 
                    VALVARIAComponentFormat comFormat = null;
                    if (refsysComp.IsHypo)
                    {
                        comFormat = GetHypoComponentData(refsysComp, assay, unitTable, propList);
                    }
                    else
                    {
                        if( cList == null )
                        {
                            cList = container.Resolve<IValvariaComponentList>();
                        }
                        comFormat = GetPureComponentData(refsysComp, assay, cList, unitTable, propList);
                    }
                    // Builders return null for a component without a RefSYS name, or for a pure
                    // component missing from the component list, so such components are left out
                    // and the array can be shorter than Complist.
                    if (comFormat != null)
                    {
                        comps.Add(comFormat);
                    }
                }
                hysysFluidTransferInput.Components = comps.ToArray();
            }

            // Reuses a request that was deserialized earlier, if there is one, so only its
            // FluidTransfer part is replaced.
            if( HYSYSRequest == null )
            {
                HYSYSRequest = new HYSYSRequestInput();
            }
            HYSYSRequest.FluidTransfer = hysysFluidTransferInput;
            return WritePropertyTable(HYSYSRequest);
        }

        /// <summary>
        /// Builds one hypothetical component: label, Hypo flag, start and end boiling points, then
        /// a boiling temperature entry followed by one entry per resolvable property, with values
        /// taken from the property table row of the cut whose upper temperature matches the
        /// component's FBP. Returns null without a RefSYS name, and a component with no Properties
        /// array when no cut, property or matching cut is found.
        /// </summary>
        private VALVARIAComponentFormat GetHypoComponentData(IRefsysComponent refsysComp, IValvariaAssay assay, IValvariaUnitTable unitTable, Dictionary<IValvariaPropertyInstance, Tuple<string, string>> propList)
        {
            if( string.IsNullOrEmpty(refsysComp.RefsysName) )
            {
                return null;
            }
            // A fixed en-US culture makes every number use a period as decimal separator, whatever
            // the machine's regional settings are.
            CultureInfo culture = new CultureInfo("en-US");
            VALVARIAComponentFormat compFormat = new VALVARIAComponentFormat();
            compFormat.Lable = refsysComp.RefsysName;
            compFormat.Hypo = "y";
            // IBP and FBP pass through GetStringValueFromDoubleValue, so sentinel boiling points
            // are written as the words IBP, FBP or C5 instead of numbers.
            compFormat.Start = GetStringValueFromDoubleValue(refsysComp.IBP, culture);
            compFormat.End = GetStringValueFromDoubleValue(refsysComp.FBP, culture);

            IValvariaPropertiesForCutsTable propCuts = assay.RefSYSPropertyTable;
            // This check reads Cuts.Cuts, the collection that the later cut lookups read.
            if (propCuts.Cuts == null || propCuts.Cuts.Cuts.Count() == 0)
            {
                return compFormat;
            }
            if (propCuts.Properties == null || propCuts.Properties.PropertyInstances.Count() == 0)
            {
                return compFormat;
            }

            List<VALVARIAComponentPropertyFormat> propFormats = new List<VALVARIAComponentPropertyFormat>();

            //This property is optional. In order to get the correct item from the refsysSysPropTable, doesn't use standard funcntion of the refsysPropTable
            //add boiling temperature at front of the property list
            VALVARIAComponentPropertyFormat boilingPt = new VALVARIAComponentPropertyFormat();
            boilingPt.Lable = "Boiling Temperature";
            // The boiling temperature entry always gets this fixed label and ID and is added ahead
            // of every property taken from the table.
            boilingPt.ID = "2005";
            // Every temperature below is read in degrees Celsius through this unit, except where a
            // cut's own TemperatureUnit is used.
            IValvariaUnitValue temperatureUnit = unitTable.FindDimension("Temperature").FindValue("C");
            IValvariaCutDescription cut = null;
            // Set when the boiling temperature comes from the raw or heavy-stream cuts, so the
            // later cut-based rules for Value are skipped.
            bool updateValue = false;
            // Only a component that reaches the predefined final boiling point, within TOL, gets
            // its boiling temperature from the raw data cuts. For a back-blended assay the heavy
            // stream table is searched, otherwise the named raw cuts stored under "Input", if any.
            if( Math.Abs(refsysComp.FBP - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL )
            {
                IValvariaPropertiesForCutsTable table = null;
                if ( assay.IsBackBlend )
                {
                    table = assay.BackBlend.HeavyStreamTable;
                }
                else if (assay.namedRawDataCuts.ContainsKey("Input"))
                {
                    table = assay.namedRawDataCuts["Input"];
                }
                if(table != null)
                {
                    foreach(IValvariaCutDescription cutDesp in table.Cuts.Cuts)
                    {
                        // A cut is a candidate when its lower temperature is at least the
                        // component's IBP and its upper temperature is not the FBP sentinel.
                        // Example: IBP 300 with cuts 250-350, 350-450 and 450-FBP rejects the
                        // first (300 > 250) and the last (open-ended), and keeps 350-450.
                        if( refsysComp.IBP > cutDesp.LowerTemperature.GetValueInUnits(temperatureUnit) || Math.Abs(cutDesp.UpperTemperature.GetValueInUnits(temperatureUnit) - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL  )
                        {
                            //skip this one
                        }
                        else
                        {
                            if( cut == null )
                            {
                                cut = cutDesp;
                            }
                            else if (cutDesp.UpperTemperature.GetValueInUnits(temperatureUnit) > cut.UpperTemperature.GetValueInUnits(temperatureUnit))
                            {
                                cut = cutDesp;
                            }
                        }
                    }
                }

                // With no candidate, or no table to search, updateValue stays false and the
                // boiling temperature is decided from the property table cut further down.
                if (cut != null)
                {
                    boilingPt.Value = cut.UpperTemperature.GetValueInUnits(temperatureUnit).ToString(culture);
                    updateValue = true;
                }
            }
            /////////////////////////////////////////////////////////////////////////////////
            cut = propCuts.Cuts.Cuts.FirstOrDefault(p =>
            {
                if (Math.Abs(refsysComp.FBP - p.UpperTemperature.GetValueInUnits(p.TemperatureUnit)) > VALVARIAPreDefineValue.TOL)
                {
                    return false;
                }
                return true;
            });
            if (cut == null)
            {
                //It could be the last hypo
                if (refsysComp == assay.RefsysFluidPkg.LastHypo())
                {
                    IValvariaCutDescription lastCut = propCuts.Cuts.Cuts.Last();
                    if (Math.Abs(refsysComp.IBP - lastCut.LowerTemperature.GetValueInUnits(temperatureUnit)) < 0.001)
                    {
                        cut = lastCut;
                    }
                    else
                    {
                        // Returning here drops the boiling temperature entry and every property,
                        // leaving only label, hypo flag, start and end.
                        return compFormat;
                    }
                }
                else
                {
                    return compFormat;
                }
            }

            // Boiling temperature rules when the raw cuts gave no value: an open-ended last cut,
            // then a last hypo whose cut ends below the assay's final boiling point and gets that
            // final point, and otherwise the cut's own upper temperature.
            if (!updateValue)
            {
                // The matched cut is open-ended, so the boiling point is taken from the assay's
                // final boiling point when that lies above the cut's lower temperature.
                if (Math.Abs(cut.UpperTemperature.ValueSI - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                {
                    //last component, if the expanded cuts are contained 376 cut, need special care
                    double low = cut.LowerTemperature.GetValueInUnits(temperatureUnit);
                    double boilingVal = assay.FinalBoilingPoint.GetValueInUnits(temperatureUnit);
                    if (boilingVal > low)
                    {
                        boilingPt.Value = boilingVal.ToString(culture);
                    }
                    else
                    {
                        //it will not match with up and low temperature
                        //move back
                        //first, try to find centiod temperature property 
                        IValvariaPropertyInstance centiodTemProp = propCuts.Properties.PropertyInstances.FirstOrDefault(p => string.Equals(p.Property.Name, "CentroidBoilTemp"));
                        // The final boiling point does not lie above the cut's lower temperature.
                        // With a centroid temperature in this cut, the boiling temperature is
                        // taken as the centroid reflected about the lower bound: lower 500 and
                        // centroid 600 give 2*600-500 = 700.
                        if (centiodTemProp != null)
                        {
                            IValvariaPropertyValue temValue = propCuts[cut, centiodTemProp];
                            // A missing or non-double centroid value falls back to lower plus 200,
                            // so lower 500 gives 700.
                            if (temValue != null && temValue.VType == ValvariaValueType.ValvariaDouble)
                            {
                                //centroid temp is between final low temperature and final boiling temperature
                                boilingPt.Value = (2 * temValue.GetValueInUnits(temperatureUnit) - low).ToString(culture);
                            }
                            else
                            {
                                boilingPt.Value = (low + 200).ToString(culture);
                            }
                        }
                        else
                        {
                            //hard coded here as the average boiling point
                            boilingPt.Value = (low + 200).ToString(culture);
                        }
                    }
                }
                else if (refsysComp == assay.RefsysFluidPkg.LastHypo() && cut.UpperTemperature.ValueSI < assay.FinalBoilingPoint.ValueSI)
                {
                    //extended to assay boiling point
                    boilingPt.Value = assay.FinalBoilingPoint.GetValueInUnits(temperatureUnit).ToString(culture);
                }
                else
                {
                    // The plain case: the cut's upper temperature in degrees Celsius is written as
                    // the boiling temperature.
                    boilingPt.Value = cut.UpperTemperature.GetValueInUnits(temperatureUnit).ToString(culture);
                }
            }
            // Added before the property loop, so the boiling temperature is the first entry of
            // every hypo component that reaches this point.
            propFormats.Add(boilingPt);
            /////////////////////////////////////////////////////////
            //add the other properties
            foreach (IValvariaPropertyInstance propIns in propCuts.Properties.PropertyInstances)
            {
                // One output entry per property instance, which is added only if an ID and label
                // are found for that instance.
                VALVARIAComponentPropertyFormat propFormat = new VALVARIAComponentPropertyFormat();
                string propID = string.Empty;
                string propLabel = string.Empty;
                // Value at the intersection of the matched cut and this property column; it can be
                // null or empty, and then the entry is written without a Value.
                var theProperty = propCuts[cut, propIns];

                // A first sighting resolves the ID and label through the RefSYS ID and name maps;
                // later components read the cached pair.
                if (!propList.ContainsKey(propIns))
                {
                    FindHYSYSPropertyIDAndLabel(propIns, assay, ref propID, ref propLabel);
                    // If either the ID or the label is missing, the table mapping is discarded:
                    // only formula properties go on, with their own name as label and an ID
                    // obtained from FindUserPropertyID.
                    if (string.IsNullOrEmpty(propID) || string.IsNullOrEmpty(propLabel))
                    {
                        //Find or search user defined property
                        if (!propIns.Property.IsFormula)
                        {
                            // Non-formula properties unknown to the RefSYS maps are not written
                            // and not cached, so every later component looks them up again.
                            continue;
                        }
                        propLabel = propIns.Property.Name;
                        //Ask HYSYSReceivemessage
                        propID = FindUserPropertyID(propIns, assay, propLabel);
                        if (string.IsNullOrEmpty(propID))
                        {
                            continue;
                        }
                        else
                        {
                            Tuple<string, string> idLabel = new Tuple<string, string>(propID, propLabel);
                            propList.Add(propIns, idLabel);
                        }
                    }
                    else
                    {
                        //cache it
                        Tuple<string, string> idLabel = new Tuple<string, string>(propID, propLabel);
                        // Only complete pairs are cached, so a cached entry has a non-empty ID.
                        propList.Add(propIns, idLabel);
                    }
                }
                else
                {
                    //existed in dictionary
                    propID = propList[propIns].Item1;
                    // Cached pair from an earlier component, so the lookup and any published ID
                    // request are not repeated.
                    propLabel = propList[propIns].Item2;
                }
                
                if (string.IsNullOrEmpty(propID) || string.IsNullOrEmpty(propLabel))
                {
                    //Find or search user defined property
                    if (!propIns.Property.IsFormula)
                    {
                        continue;
                    }
                    propLabel = propIns.Property.Name;
                    //Ask HYSYSReceivemessage
                    propID = FindUserPropertyID(propIns, assay, propLabel);
                    if (string.IsNullOrEmpty(propID))
                    {
                        continue;
                    }
                    else
                    {
                        Tuple<string, string> idLabel = new Tuple<string, string>(propID, propLabel);
                        propList.Add(propIns, idLabel);
                    }
                }

                // The entry is added to the list before its fields are set; the list holds the
                // same object, so the assignments below still show in the output.
                propFormats.Add(propFormat);
                propFormat.ID = propID;
                propFormat.Lable = propLabel;

                if (theProperty != null )
                {
                    if (theProperty.VType != ValvariaValueType.ValvariaEmpty )
                    {
                        double value = 0;
                        // With no unit set on the instance the SI value is written. Otherwise the
                        // value is converted to the unit chosen by GetHYSYSInternalUnitValue for
                        // the property's dimension.
                        if (propIns.UnitValue == null)
                        {
                            value = theProperty.ValueSI;
                        }
                        else
                        {
                            IValvariaUnitValue unitValue = unitTable.FindDimension(propIns.Property.UnitDimensionName)
                                                                .FindValue(GetHYSYSInternalUnitValue(propIns.Property.UnitDimensionName, propIns.Property.Name));
                            //the user defined property don't have this property defined in unit table
                            if (string.Equals(propIns.Property.Name, "CutYieldByMol"))
                            {
                                // CutYieldByMol is read as a fraction, overriding the unit chosen
                                // for its dimension.
                                unitValue = unitTable.FindDimension(propIns.Property.UnitDimensionName).FindValue("fract.");
                            }
                            value = theProperty.GetValueInUnits(unitValue);
                        }

                        // A value equal to the FEMPTY sentinel within TOL counts as missing, so
                        // Value stays unset.
                        if (Math.Abs(value - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL)
                        {
                            propFormat.Value = value.ToString(culture);
                        }
                    }
                }
            }

            // Boiling temperature first, then the table properties in the order of the property
            // instances, minus those skipped.
            compFormat.Properties = propFormats.ToArray();
            return compFormat;
        }

        /// <summary>
        /// Asks subscribers of VALVARIAGetHYSYSPropertyIDEvent for the ID of a user-defined formula
        /// property. Returns an empty string, without publishing, unless the property is a formula
        /// and the label is listed among the assay's user properties.
        /// </summary>
        private string FindUserPropertyID(IValvariaPropertyInstance propIns, IValvariaAssay assay, string propLabel)
        {
            if (!propIns.Property.IsFormula)
            {
                return string.Empty;
            }
            var userProps = assay.UserProperties();
            if (userProps == null || userProps.Count == 0)
            {
                return string.Empty;
            }
            if (!userProps.Contains(propLabel))
            {
                return string.Empty;
            }
            
            IValvariaCase theCase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            
            VALVARIAGetHYSYSPropertyIDEventArgs eventArgument = new VALVARIAGetHYSYSPropertyIDEventArgs(propLabel, string.Empty);
            // Without a current case the request carries Guid.Empty as case ID.
            eventArgument.CaseId = theCase == null ? Guid.Empty : theCase.uuid;
            // The lock object is static, so publishes from every instance of this class are
            // serialized one after another.
            lock (Lockobject)
            {
                eventAggregator.GetEvent<VALVARIAGetHYSYSPropertyIDEvent>().Publish(eventArgument);
            }
            // The ID is read back from the same argument object after Publish returns; with no
            // handler setting it, the empty string given to the constructor is returned.
            return eventArgument.HYSYSPropertyID;
        }

        /// <summary>
        /// Builds one pure component: label, boiling temperature from the component list entry,
        /// composition from the assay's mole fractions, then one entry per resolvable property with
        /// values from the component's own property table. Returns null without a RefSYS name or
        /// when the component is not in the list, and no Properties array when the property table
        /// has no properties.
        /// </summary>
        private VALVARIAComponentFormat GetPureComponentData(IRefsysComponent refsysComp, IValvariaAssay assay, IValvariaComponentList compList, IValvariaUnitTable unitTable, Dictionary<IValvariaPropertyInstance, Tuple<string, string>> propList)
        {
            if (string.IsNullOrEmpty(refsysComp.RefsysName))
            {
                return null;
            }
            CultureInfo culture = new CultureInfo("en-US");
            // The component is found by its Valvaria name, while RefsysName is used as the output
            // label and as the key into PureUserValues.
            IValvariaComponent comp = compList.FindComponent(refsysComp.ValvariaName);
            if( comp == null )
            {
                return null;
            }
            VALVARIAComponentFormat compFormat = new VALVARIAComponentFormat();
            compFormat.Lable = refsysComp.RefsysName;

            IValvariaPropertiesForCutsTable propCuts = assay.RefSYSPropertyTable;
            // Pure components need no cut, so only the property columns are checked here.
            if (propCuts.Properties == null || propCuts.Properties.PropertyInstances.Count() == 0)
            {
                return compFormat;
            }

            List<VALVARIAComponentPropertyFormat> propFormats = new List<VALVARIAComponentPropertyFormat>();

            //This property is optional. In order to get the correct item from the refsysSysPropTable, doesn't use standard funcntion of the refsysPropTable
            //add boiling temperature at front of the property list
            VALVARIAComponentPropertyFormat boilingPt = new VALVARIAComponentPropertyFormat();
            boilingPt.Lable = "Boiling Temperature";
            boilingPt.ID = "2005";
            IValvariaUnitValue temperatureUnit = unitTable.FindDimension("Temperature").FindValue("C");
            // The boiling temperature comes straight from the component's own boiling point, in
            // degrees Celsius.
            boilingPt.Value = comp.BoilingPoint.GetValueInUnits(temperatureUnit).ToString(culture);
            propFormats.Add(boilingPt);

            //add mole fraction property refsysSysPropTable
            VALVARIAComponentPropertyFormat moleFraction = new VALVARIAComponentPropertyFormat();
            // Composition has no table-based ID and always gets this fixed ID and label, matching
            // what FindHYSYSPropertyIDAndLabel returns for CutYieldByMol.
            moleFraction.ID = "9999";
            moleFraction.Lable = "Composition";

            double value = GetPureComponentMoleFractionValue(assay, refsysComp.ValvariaName);
            if( !double.IsNaN(value))
            {
                // The stored mole fraction is treated as a percentage and written as a fraction:
                // 2.5 becomes 0.025.
                value = value / 100;
                moleFraction.Value = value.ToString(culture); 
            }
            // Added even when no fraction is stored for this component; the entry then has an ID
            // and label but no Value.
            propFormats.Add(moleFraction);
            ///////////////////////////////////////////////////////////
            foreach (IValvariaPropertyInstance propIns in propCuts.Properties.PropertyInstances)
            {
                // CutYieldByMol is skipped because composition was already written from the mole
                // fraction above.
                if( string.Equals(propIns.Property.Name, "CutYieldByMol") )
                {
                    continue;
                }
                VALVARIAComponentPropertyFormat propFormat = new VALVARIAComponentPropertyFormat();
                string propID = string.Empty;
                string propLabel = string.Empty;

                // Same lookup and caching rules as for hypo components, through the shared cache,
                // so a pair resolved for one kind of component is reused for the other.
                if (!propList.ContainsKey(propIns))
                {
                    FindHYSYSPropertyIDAndLabel(propIns, assay, ref propID, ref propLabel);
                    if (string.IsNullOrEmpty(propID) || string.IsNullOrEmpty(propLabel))
                    {
                        //Find or search user defined property
                        if (!propIns.Property.IsFormula)
                        {
                            continue;
                        }
                        propLabel = propIns.Property.Name;
                        //Ask HYSYSReceivemessage
                        propID = FindUserPropertyID(propIns, assay, propLabel);
                        if (string.IsNullOrEmpty(propID))
                        {
                            continue;
                        }
                        else
                        {
                            Tuple<string, string> idLabel = new Tuple<string, string>(propID, propLabel);
                            propList.Add(propIns, idLabel);
                        }
                    }
                    else
                    {
                        //cache it
                        Tuple<string, string> idLabel = new Tuple<string, string>(propID, propLabel);
                        propList.Add(propIns, idLabel);
                    }
                }
                else
                {
                    //existed in dictionary
                    propID = propList[propIns].Item1;
                    propLabel = propList[propIns].Item2;
                }

                propFormats.Add(propFormat);
                propFormat.ID = propID;
                propFormat.Lable = propLabel;
                value = double.NaN;
                // NaN means no value could be read from the component, and the fallback below is
                // tried.
                value = GetPureComponentPropertyValue(propIns, comp, unitTable);

                if (!double.IsNaN(value))
                {
                    propFormat.Value = value.ToString(culture);
                }
                else
                {
                    // Fallback to user-entered values, keyed first by output label and then by the
                    // component's RefSYS name; if neither holds an entry, Value stays unset.
                    if( assay.PureUserValues.ContainsKey(propLabel) && assay.PureUserValues[propLabel].ContainsKey(refsysComp.RefsysName))
                    {
                        propFormat.Value = assay.PureUserValues[propLabel][refsysComp.RefsysName].ToString(culture);
                    }
                }
            }
            // Boiling temperature and composition come first, then the table properties.
            compFormat.Properties = propFormats.ToArray();
            return compFormat;
        }

        /// <summary>
        /// Writes the predefined IBP, FBP and C5 sentinels, each matched within TOL, as their names
        /// and every other value as a number in the given culture; with en-US, 350.5 becomes
        /// "350.5". The checks run in that order, so the first sentinel that matches wins.
        /// </summary>
        public string GetStringValueFromDoubleValue(double val, CultureInfo culture)
        {
            if( Math.Abs(val - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL )
            {
                return "IBP";
            }
            if (Math.Abs(val - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
            {
                return "FBP";
            }
            if (Math.Abs(val - VALVARIAPreDefineValue.C5) <= VALVARIAPreDefineValue.TOL)
            {
                return "C5";
            }
            return val.ToString(culture);
        }

        /// <param name="propID">the output if matched</param>
        public void FindHYSYSPropertyIDAndLabel(IValvariaPropertyInstance propIns, IValvariaAssay assay, ref string propID, ref string propLabel)
        {
            if( propIns == null )
            {
                return;
            }
            if( propIns.Property.IsFormula )
            {
                return;
            }
            // CutYieldByMol gets the fixed composition ID and label and is not looked up.
            if( string.Equals(propIns.Property.Name, "CutYieldByMol") )
            {
                //composition is a special one and do not have property ID
                propLabel = "Composition";
                propID = "9999";
                return;
            }
            //first, try to find by property id
            foreach (KeyValuePair<int, IValvariaPropertyInstance> pair in assay.RefsysPropIDs)
            {
                // An exact comparison match ends the ID pass at once.
                if (propIns.CompareTo(pair.Value) == 0)
                {
                    //found by property id
                    propID = pair.Key.ToString();
                    break;
                }
                // Otherwise a candidate with the same property name matches only if the parameters
                // agree. Double parameters are compared in each side's own parameter unit within
                // TOL; candidates lacking a unit or a parameter value are skipped. String
                // parameters must be equal, and any other parameter is compared in SI within TOL.
                // An instance with no parameter, or an empty one, passes this check.
                if (string.Equals(propIns.Property.Name, pair.Value.Property.Name))
                {
                    //Check parameter
                    if( propIns.Parameter != null && propIns.Parameter.VType != ValvariaValueType.ValvariaEmpty )
                    {
                        if (propIns.ParameterUnitValue != null)
                        {
                            //double value parameter
                            if( pair.Value.ParameterUnitValue == null || pair.Value.Parameter.VType == ValvariaValueType.ValvariaEmpty )
                            {
                                //hyphen issue
                                continue;
                            }
                            if (Math.Abs(propIns.Parameter.GetValueInUnits(propIns.ParameterUnitValue) - pair.Value.Parameter.GetValueInUnits(pair.Value.ParameterUnitValue)) <= VALVARIAPreDefineValue.TOL)
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else if (propIns.Parameter.VType == ValvariaValueType.ValvariaString)
                        {
                            //String parameter
                            if (string.Equals(propIns.Parameter.StringValue, pair.Value.Parameter.StringValue))
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (Math.Abs(propIns.Parameter.ValueSI - pair.Value.Parameter.ValueSI) <= VALVARIAPreDefineValue.TOL)
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    // The method must also agree, unless the instance has none; the first
                    // candidate passing every check sets the ID and ends the pass.
                    if( string.IsNullOrEmpty(propIns.Method) || string.Equals(propIns.Method, pair.Value.Method))
                    {
                        propID = pair.Key.ToString();
                        break;
                    }
                }
            }
            
            //then, try to find by property name
            foreach (KeyValuePair<string, IValvariaPropertyInstance> pair in assay.RefsysPropNames)
            {
               
                if (propIns.CompareTo(pair.Value) == 0)
                {
                    //found by property name
                    propLabel = pair.Key;
                    break;
                }

                if (string.Equals(propIns.Property.Name, pair.Value.Property.Name))
                {
                    //Check parameter
                    if (propIns.Parameter != null && propIns.Parameter.VType != ValvariaValueType.ValvariaEmpty)
                    {
                        if (propIns.ParameterUnitValue != null)
                        {
                            //double value parameter
                            if (pair.Value.ParameterUnitValue == null || pair.Value.Parameter.VType == ValvariaValueType.ValvariaEmpty)
                            {
                                continue;
                            }
                            if (Math.Abs(propIns.Parameter.GetValueInUnits(propIns.ParameterUnitValue) - pair.Value.Parameter.GetValueInUnits(pair.Value.ParameterUnitValue)) <= VALVARIAPreDefineValue.TOL)
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else if (propIns.Parameter.VType == ValvariaValueType.ValvariaString)
                        {
                            //String parameter
                            if (string.Equals(propIns.Parameter.StringValue, pair.Value.Parameter.StringValue))
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (Math.Abs(propIns.Parameter.ValueSI - pair.Value.Parameter.ValueSI) > VALVARIAPreDefineValue.TOL)
                            {
                                continue;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(propIns.Method) || string.Equals(propIns.Method, pair.Value.Method))
                    {
                        //found by property label
                        propLabel = pair.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Label-only variant of the lookup above, run over RefsysPropNames with the same rules,
        /// except for the last parameter branch.
        /// </summary>
        public void FindHYSYSPropertyIDAndLabelForExportingAssayToPIMSCSVFile(IValvariaPropertyInstance propIns, IValvariaAssay assay, ref string propLabel)
        {
            if (propIns == null)
            {
                return;
            }
            if (propIns.Property.IsFormula)
            {
                return;
            }
            if (string.Equals(propIns.Property.Name, "CutYieldByMol"))
            {
                //composition is a special one and do not have property ID
                propLabel = "Composition";
                return;
            }
            //try to find by property name
            foreach (KeyValuePair<string, IValvariaPropertyInstance> pair in assay.RefsysPropNames)
            {

                if (propIns.CompareTo(pair.Value) == 0)
                {
                    //found by property name
                    propLabel = pair.Key;
                    break;
                }

                if (string.Equals(propIns.Property.Name, pair.Value.Property.Name))
                {
                    //Check parameter
                    if (propIns.Parameter != null && propIns.Parameter.VType != ValvariaValueType.ValvariaEmpty)
                    {
                        if (propIns.ParameterUnitValue != null)
                        {
                            //double value parameter
                            if (pair.Value.ParameterUnitValue == null || pair.Value.Parameter.VType == ValvariaValueType.ValvariaEmpty)
                            {
                                continue;
                            }
                            if (Math.Abs(propIns.Parameter.GetValueInUnits(propIns.ParameterUnitValue) - pair.Value.Parameter.GetValueInUnits(pair.Value.ParameterUnitValue)) <= VALVARIAPreDefineValue.TOL)
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            } 
                        }
                        else if (propIns.Parameter.VType == ValvariaValueType.ValvariaString)
                        {
                            //String parameter
                            if (string.Equals(propIns.Parameter.StringValue, pair.Value.Parameter.StringValue))
                            {
                                //OK
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Unlike the lookup above, a candidate is rejected here only when both
                            // parameters have the same value type and their SI values differ by
                            // more than TOL; parameters of different types are accepted.
                            if( propIns.Parameter.VType == pair.Value.Parameter.VType && Math.Abs(propIns.Parameter.ValueSI - pair.Value.Parameter.ValueSI) > VALVARIAPreDefineValue.TOL )
                            {
                                continue;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(propIns.Method) || string.Equals(propIns.Method, pair.Value.Method))
                    {
                        //found by property label
                        propLabel = pair.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one property value for a pure component, returning NaN when it cannot be read or
        /// equals the FEMPTY sentinel. Any instance with a parameter is handled only as
        /// KinematicViscosity and computed through the resolved calculator; every other
        /// parameterised property yields NaN.
        /// </summary>
        public double GetPureComponentPropertyValue(IValvariaPropertyInstance propIns, IValvariaComponent component, IValvariaUnitTable unitTable, string unitName = null)
        {
            double calcPropValue = double.NaN;
            //first, find if it has parameters, if yes, it is only kinematic viscosity
            if (propIns.Parameter != null)
            {
                if( propIns.Property.Name != "KinematicViscosity" )
                {
                    return calcPropValue;
                }
                IValvariaCalculateAssay cal = container.Resolve<IValvariaCalculateAssay>();
                // The viscosity is obtained in two steps, by getting an index for the component at
                // the parameter's SI value and then converting that index back to a
                // KinematicViscosity value.
                double index = cal.GetCompViscIdx(component, propIns.Parameter.ValueSI);
                return cal.ConvertFromIndex(index, "KinematicViscosity");
            }
            else
            {
                    //retrieve from compound property table directly
                IValvariaPropertyValue theProperty = component.GetPropertyByName(propIns.Property.Name);
                if (theProperty != null && theProperty.VType != ValvariaValueType.ValvariaEmpty)
                {
                    double value = 0; 
                    // Units follow the same rule as for hypo values: SI when the instance has no
                    // unit, otherwise the optional unitName if given, else the unit chosen by
                    // GetHYSYSInternalUnitValue.
                    if (propIns.UnitValue == null)
                    {
                        value = theProperty.ValueSI;
                    }
                    else
                    {
                        IValvariaUnitValue unitValue = null;
                        if (string.IsNullOrEmpty(unitName))
                        {
                            unitValue = unitTable.FindDimension(propIns.Property.UnitDimensionName).FindValue(
                                                                            GetHYSYSInternalUnitValue(propIns.Property.UnitDimensionName, propIns.Property.Name));
                        }
                        else
                        {
                            unitValue = unitTable.FindDimension(propIns.Property.UnitDimensionName).FindValue(
                                                                           unitName);
                        }
                        // If the unit table has no such unit, the SI value is used instead of
                        // failing.
                        if( unitValue == null )
                        {
                            value = theProperty.ValueSI;
                        }
                        else
                        {
                            value = theProperty.GetValueInUnits(unitValue);
                        }
                    }

                    // A value equal to FEMPTY within TOL is reported as NaN, the same as a missing
                    // or empty property.
                    if (Math.Abs(value - VALVARIAPreDefineValue.FEMPTY) > VALVARIAPreDefineValue.TOL )
                    {
                        calcPropValue = value;
                    }
                }
            }
            return calcPropValue;
        }

        // mole fraction
        public double GetPureComponentMoleFractionValue(IValvariaAssay assay, string compName)
        {
            if (assay.PureRefsysCompProps == null)
            {
                return double.NaN;
            }
            if (assay.PureRefsysCompProps.ContainsKey(compName) )
            {
                return assay.PureRefsysCompProps[compName];
            }
            return double.NaN;

        }

        #region Static methods
        /// <summary>
        /// Maps a unit dimension name to the unit name used to convert values, with a per-property
        /// choice for two dimensions. For example ("Percent", "NickelByWt") gives "ppm", any other
        /// Percent property gives "%", and ("Length", "SmokePt") gives "mm". Dimensions not listed
        /// give an empty string.
        /// </summary>
        public static string GetHYSYSInternalUnitValue(string dimension, string propName)
        {
            switch (dimension)
            {
                case "Temperature":
                    return "C";
                case "Percent":
                    if (propName == "BasicNitrogenByWt" || propName == "NickelByWt" ||
                        propName == "NitrogenByWt" || propName == "CopperByWt" ||
                        propName == "VanadiumByWt" || propName == "IronByWt")
                    {
                        return "ppm";
                    }
                    else
                    {
                        return "%";
                    }
                case "Kinematic Visc.":
                    return "cSt";
                case "Standard Density":
                    return "kg/m3";
                case "Length":
                    if (string.Equals(propName, "SmokePt"))
                    {
                        return "mm";
                    }
                    return "m";
                case "Small Length":
                    return "m";
                case "Acidity":
                    return "mg KOH/g";
                case "Pressure":
                    return "kPa"; 
                case "Volume":
                    return "m3";
                default:
                    return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// One instance for the whole class, so the lock in FindUserPropertyID covers all
        /// HYSYSPropertyTableData objects.
        /// </summary>
        private static LockObject Lockobject = new LockObject();
    }

    /// <summary>
    /// Holds no members and serves only as the monitor object for the lock in FindUserPropertyID.
    /// </summary>
    public class LockObject
    { 
    }
}
