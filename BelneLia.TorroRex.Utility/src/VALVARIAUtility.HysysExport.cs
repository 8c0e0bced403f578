/*
 * Turns one assay into a crude-oil XML element and also holds shared static helpers for the assay
 * screens. The export starts at AddAssayToRoot. It writes header attributes, then bulk-property
 * elements, then a Cut section. A Guid-to-tag map (P1, P2, …) is built once from the cut list and
 * passed to every cut writer, so the IBP, EBP, Yield and property children all use the same tag
 * for the same cut. The remaining public methods are independent of the export and of each other.
 * They check PIMS codes, build messages, convert viscosity and values, look up components and
 * properties through a Unity container, show the delete warning and map basis display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.Visualisation.CommonShell;
using System.Text;
using System.Xml.Linq;
using System.Data;
namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAUtility
    {        
        #region VALVARIA to HYSYS
        #region private
        /// <summary>
        /// Builds the whole Crude element before adding it to root, so root gets it only once the
        /// header, bulk and cut children are in place. Children come in a fixed order: header
        /// attributes, mapped bulk properties, the Ltend placeholder, then the Cut section.
        /// </summary>
        private static void AddAssayToRoot(IValvariaAssay assay, string assayNameInLibOrCase, XElement root)
        {
            var xeCrude = new XElement("Crude");
            AddHeaderToHysysAssay(assay, assayNameInLibOrCase, xeCrude);

            AddBulkPropertyToHysysAssay(assay, xeCrude);

            // The map has to exist before the cut section is written, because its tags become the
            // child element names in every cut writer.
            var valvariaHysysCutMap = GetValvariaHysysCutMap(assay);
            AddCutPropertyToHysysAssay(assay, xeCrude, valvariaHysysCutMap);

            root.Add(xeCrude);
        }

        /// <summary>
        /// Header values come straight from the assay description. The XAttribute constructor
        /// throws ArgumentNullException on a null value, so Description, Country and Region must be
        /// non-null.
        /// </summary>
        private static void AddHeaderToHysysAssay(IValvariaAssay assay, string assayNameInLibOrCase, XElement xeCrude)
        {
            var name = new XAttribute("Name", assayNameInLibOrCase);
            xeCrude.Add(name);

            var assayID = new XAttribute("AssayID", assay.Description.Description);
            xeCrude.Add(assayID);
            var country = new XAttribute("Country", assay.Description.Country);
            xeCrude.Add(country);
            var region = new XAttribute("Region", assay.Description.Region);
            xeCrude.Add(region);
        }

        #region bulk property
        /// <summary>
        /// Property instances are listed from the MicroCuts table, but their values come from
        /// assay.BulkProperty. An element is written only when the name is a PropertyMap key and
        /// the bulk value exists and is not Empty. The element takes the mapped name and carries
        /// Unit, Value, ParameterUnit and ParameterValue attributes.
        /// </summary>
        private static void AddBulkPropertyToHysysAssay(IValvariaAssay assay, XElement xeCrude)
        {
            foreach (var ins in assay.MicroCuts.Properties.PropertyInstances)
            {
                string valvariaName = ins.Property.Name;
                if (Valvaria2Hysys.PropertyMap.ContainsKey(valvariaName))
                {
                    string hysysName = Valvaria2Hysys.PropertyMap[valvariaName];
                    // The as-cast gives null when BulkProperty returns something that is not an
                    // IValvariaPropertyValue, so such values are skipped just like missing ones.
                    var bpv = assay.BulkProperty(ins) as IValvariaPropertyValue;
                    if (bpv != null && bpv.VType != ValvariaValueType.Empty)
                    {
                        var xep = new XElement(hysysName);
                        var unit = new XAttribute("Unit", Valvaria2Hysys.GetHysysPropertyUnit(ins));
                        var value = new XAttribute("Value", Valvaria2Hysys.GetHysysPropertyValue(bpv, ins));
                        var paraunit = new XAttribute("ParameterUnit", Valvaria2Hysys.GetHysysParameterUnit(ins));
                        var paravalue = new XAttribute("ParameterValue", Valvaria2Hysys.GetHysysParamterValue(ins));
                        xep.Add(unit);
                        xep.Add(value);
                        xep.Add(paraunit);
                        xep.Add(paravalue);
                        xeCrude.Add(xep);
                    }
                }
            }

            // Ltend is always added after the mapped properties, with all four attributes as empty
            // strings, even when no bulk property was written.
            var xeLabend = new XElement("Ltend");
            var lunit = new XAttribute("Unit", "");
            var lvalue = new XAttribute("Value", "");
            var lparaunit = new XAttribute("ParameterUnit", "");
            var lparavalue = new XAttribute("ParameterValue", "");
            xeLabend.Add(lunit);
            xeLabend.Add(lvalue);
            xeLabend.Add(lparaunit);
            xeLabend.Add(lparavalue);
            xeCrude.Add(xeLabend);
        }
        #endregion bulk property

        #region cut property
        /// <summary>
        /// Cuts are numbered in table order, and only kept cuts advance the index, so tags stay
        /// contiguous. Example: cuts [IBP–FBP, IBP–65, (empty)–150, 65–150] give IBP–65 → P1 and
        /// 65–150 → P2. A repeated uuid would make Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<Guid, string> GetValvariaHysysCutMap(IValvariaAssay assay)
        {
            var map = new Dictionary<Guid, string>();
            int index = 0;
            foreach (var cut in assay.Characterization.Cuts.Cuts)
            {
                //Need to check whether cut is no-blank cut
                //If LowTemp != "Empty" && Highttemp != "Empty", export it to Hysys assay, else do not export it to Hysys assay.
                if (cut.LowerTemperature == null || cut.LowerTemperature.VType == ValvariaValueType.Empty ||
                    cut.UpperTemperature == null || cut.UpperTemperature.VType == ValvariaValueType.Empty)
                {
                    continue;
                }
                // The whole-crude cut is found by exact equality with the IBP and FBP sentinels in
                // ValueSI.
                if (cut.LowerTemperature.ValueSI == VALVARIAPreDefineValue.IBP &&
                    cut.UpperTemperature.ValueSI == VALVARIAPreDefineValue.FBP)
                {
                    continue;
                }

                var id = cut.uuid;
                index++;
                var hysysCutTag = string.Format("{0}{1}", "P", index);
                map.Add(id, hysysCutTag);
            }
            return map;
        }

        /// <summary>
        /// The Cut element gets one attribute per mapped cut, named by the tag and holding the cut
        /// name, for example P1="Naphtha". After that come the IBP, EBP, Yield and property
        /// children in that fixed order.
        /// </summary>
        private static void AddCutPropertyToHysysAssay(IValvariaAssay assay, XElement xeCrude, Dictionary<Guid, string> valvariaHysysCutMap)
        {
            //Add cuts map
            var xeCut = new XElement("Cut");
            foreach (var kvp in valvariaHysysCutMap)
            {
                var cutTag = kvp.Value;
                // The name is looked up again by uuid in the same cut list, and a key with no
                // matching cut adds no attribute.
                var cutDesc = assay.Characterization.Cuts.Cuts.FirstOrDefault(x => x.uuid == kvp.Key);
                if (cutDesc != null)
                {
                    var cutName = cutDesc.Name;
                    var cutAttribute = new XAttribute(cutTag, cutName);
                    xeCut.Add(cutAttribute);
                }
            }

            //Iterate the Cutpoint
            AddIBPToHysysCut(assay, xeCut, valvariaHysysCutMap);
            AddEBPToHysysCut(assay, xeCut, valvariaHysysCutMap);

            //Iterate the Yield
            AddYieldToHysysCut(assay, xeCut, valvariaHysysCutMap);

            //Iterate the rest properties
            AddCutPropertyToHysysCut(assay, xeCut, valvariaHysysCutMap);

            xeCrude.Add(xeCut);
        }
        /// <summary>
        /// IBP carries Unit "C" and empty parameter attributes. It gets one child per mapped cut
        /// with a set lower temperature, named by the cut tag and holding that temperature's
        /// ValueSI.
        /// </summary>
        private static void AddIBPToHysysCut(IValvariaAssay assay, XElement xeCut, Dictionary<Guid, string> valvariaHysysCutMap)
        {
            var ibp = new XElement("IBP");
            var unitattr = new XAttribute("Unit", "C");
            var pusnitattr = new XAttribute("ParameterUnit", "");
            var pvalueattr = new XAttribute("ParameterValue", "");
            ibp.Add(unitattr);
            ibp.Add(pusnitattr);
            ibp.Add(pvalueattr);
            foreach (var c in assay.Characterization.Cuts.Cuts)
            {
                if (c.LowerTemperature == null || c.LowerTemperature.VType == ValvariaValueType.Empty)
                {
                    continue;
                }

                double lt = c.LowerTemperature.ValueSI;
                //LowerTemperature stands for initial boiling point
                if (lt == VALVARIAPreDefineValue.IBP)
                {
                    // Example: a cut from IBP to 65 writes the assay's InitialBoilingPoint.ValueSI
                    // under P1 instead of the sentinel value.
                    lt = assay.InitialBoilingPoint.ValueSI;
                }

                // A cut with a lower temperature still has to be in the map to be written. Cuts
                // skipped by GetValvariaHysysCutMap, such as a full IBP–FBP cut, get no IBP entry.
                if (valvariaHysysCutMap.ContainsKey(c.uuid))
                {
                    // A double passed as XElement content is formatted by LINQ to XML with
                    // XmlConvert, so the text does not depend on the current culture.
                    var xepropvalue = new XElement(valvariaHysysCutMap[c.uuid], lt);
                    ibp.Add(xepropvalue);
                }

            }
            xeCut.Add(ibp);
        }
        /// <summary>
        /// Mirrors AddIBPToHysysCut for upper temperatures. The FBP sentinel is replaced by the
        /// assay's FinalBoilingPoint.ValueSI, and only mapped cuts are written, so the whole-crude
        /// cut gets no EBP entry.
        /// </summary>
        private static void AddEBPToHysysCut(IValvariaAssay assay, XElement xeCut, Dictionary<Guid, string> valvariaHysysCutMap)
        {
            var ebp = new XElement("EBP");
            var unitattr = new XAttribute("Unit", "C");
            var pusnitattr = new XAttribute("ParameterUnit", "");
            var pvalueattr = new XAttribute("ParameterValue", "");
            ebp.Add(unitattr);
            ebp.Add(pusnitattr);
            ebp.Add(pvalueattr);
            foreach (var c in assay.Characterization.Cuts.Cuts)
            {
                if (c.UpperTemperature == null || c.UpperTemperature.VType == ValvariaValueType.Empty)
                {
                    continue;
                }
                double ut = c.UpperTemperature.ValueSI;
                //UpperTemperature stands for final boiling point
                if (ut == VALVARIAPreDefineValue.FBP)
                {
                    ut = assay.FinalBoilingPoint.ValueSI;
                }
                if (valvariaHysysCutMap.ContainsKey(c.uuid))
                {
                    var xepropvalue = new XElement(valvariaHysysCutMap[c.uuid], ut);
                    ebp.Add(xepropvalue);
                }
            }
            xeCut.Add(ebp);
        }

        /// <summary>
        /// Volume yield wins when a CutYieldByVol instance exists. CutYieldByWt is tried only when
        /// that instance is absent. If the Vol instance exists but has no cut values, the method
        /// returns without writing a Yield element and does not fall back to Wt.
        /// </summary>
        private static void AddYieldToHysysCut(IValvariaAssay assay, XElement xeCut, Dictionary<Guid, string> valvariaHysysCutMap)
        {
            var table = assay.Characterization;
            var yieldIns = table.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name.Equals("CutYieldByVol"));
            if (yieldIns == null)
            {
                yieldIns = table.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name.Equals("CutYieldByWt"));
            }

            if (yieldIns == null || !HasCutPropertyValue(yieldIns, table))
            {
                return;
            }

            var xepropvalue = new XElement("Yield");
            var unit = new XAttribute("Unit", Valvaria2Hysys.GetHysysPropertyUnit(yieldIns));
            var pusnit = new XAttribute("ParameterUnit", Valvaria2Hysys.GetHysysParameterUnit(yieldIns));
            var pvalue = new XAttribute("ParameterValue", Valvaria2Hysys.GetHysysParamterValue(yieldIns));
            xepropvalue.Add(unit);
            xepropvalue.Add(pusnit);
            xepropvalue.Add(pvalue);
            double dblyield = 0.0;
            // This loops over every cut, even those left out of the map, so unmapped cuts still
            // add to the total. That keeps later mapped cuts cumulative over the whole table. The
            // whole-crude cut (IBP to FBP) is the exception: it holds the whole crude, so it is
            // skipped.
            foreach (var cut in table.Cuts.Cuts)
            {
                // Both bounds must be non-null and equal to the sentinels to count as whole-crude.
                // A cut with a null bound is not skipped here, so its yield still adds to the
                // total.
                if (cut.LowerTemperature != null && cut.LowerTemperature.ValueSI == VALVARIAPreDefineValue.IBP &&
                    cut.UpperTemperature != null && cut.UpperTemperature.ValueSI == VALVARIAPreDefineValue.FBP)
                {
                    continue;
                }
                var yieldpropvalue = table[cut, yieldIns];
                double dbltemp = Valvaria2Hysys.GetHysysYieldPropertyValue(yieldpropvalue, yieldIns);
                // Only yields that convert to a number (GetHysysYieldPropertyValue gives NaN for
                // any other) add to the sum. An empty or non-number cut still gets a tag, but it
                // carries the running total unchanged.
                if (!double.IsNaN(dbltemp))
                {
                    dblyield += dbltemp;
                }
                // Invariant culture keeps '.' as the decimal separator. Example: yields 10 (P1), 5
                // (unmapped) and 20 (P2) give P1 = 10 and P2 = 35.
                string strvalue = dblyield.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (valvariaHysysCutMap.ContainsKey(cut.uuid))
                {
                    var xepropvaue = new XElement(valvariaHysysCutMap[cut.uuid], strvalue);
                    xepropvalue.Add(xepropvaue);
                }
            }

            xeCut.Add(xepropvalue);
        }

        /// <summary>
        /// Writes one element per property instance that has a mapped name and at least one
        /// non-empty cut value. Children are keyed by cut tag and hold the converted value.
        /// HasCutPropertyValue looks at every cut, mapped or not, so an element can be written with
        /// attributes only when all its values sit in unmapped cuts.
        /// </summary>
        private static void AddCutPropertyToHysysCut(IValvariaAssay assay, XElement xeCut, Dictionary<Guid, string> valvariaHysysCutMap)
        {
            var table = assay.Characterization;
            foreach (var ins in table.Properties.PropertyInstances)
            {
                if (!HasCutPropertyValue(ins, table))
                {
                    continue;
                }

                if (!Valvaria2Hysys.PropertyMap.ContainsKey(ins.Property.Name))
                {
                    continue;
                }
                
                var xeprop = new XElement(Valvaria2Hysys.PropertyMap[ins.Property.Name]);
                var unit = new XAttribute("Unit", Valvaria2Hysys.GetHysysPropertyUnit(ins));
                var pusnit = new XAttribute("ParameterUnit", Valvaria2Hysys.GetHysysParameterUnit(ins));
                var pvalue = new XAttribute("ParameterValue", Valvaria2Hysys.GetHysysParamterValue(ins));
                xeprop.Add(unit);
                xeprop.Add(pusnit);
                xeprop.Add(pvalue);
                foreach (var cut in table.Cuts.Cuts)
                {
                    if (!valvariaHysysCutMap.ContainsKey(cut.uuid))
                    {
                        continue;
                    }
                    var cutTag = valvariaHysysCutMap[cut.uuid];
                    var propvalue = Valvaria2Hysys.GetHysysPropertyValue(table[cut, ins], ins);
                    // A null or empty converted value writes no child for that cut, which leaves a
                    // gap rather than an empty tag.
                    if (string.IsNullOrEmpty(propvalue))
                    {
                        continue;
                    }
                    var xepropvalue = new XElement(cutTag, propvalue);
                    xeprop.Add(xepropvalue);
                }

                xeCut.Add(xeprop);
            }
        }
        #endregion cut property
        #region util
        /// <summary>
        /// Returns true at the first cut with a non-null, non-Empty value for the instance, and
        /// false for an empty cut list. The table indexer is evaluated up to twice per cut.
        /// </summary>
        static bool HasCutPropertyValue(IValvariaPropertyInstance ins, IValvariaPropertiesForCutsTable table)
        {
            var flag = false;
            var firstCut = table.Cuts.Cuts.FirstOrDefault(x => table[x, ins] != null && table[x, ins].VType != ValvariaValueType.Empty);
            if (firstCut != null)
            {
                flag = true;
            }
            return flag;
        }
        #endregion util
        #endregion private
        #endregion VALVARIA to HYSYS

        #region Finally
        /// <summary>
        /// Counts the assays in the case whose PIMS tag matches case-insensitively, using upper
        /// invariant, and reports whether that count exceeds compareNumber. Example: compareNumber
        /// 1 for an assay already in the case means two matches are a duplicate; compareNumber 0
        /// for a new code means one match is. A null or empty code gives false.
        /// </summary>
        public static bool IsDuplicateAssayPIMSCodeInCase(IValvariaCase curCase, string pimsCode, int compareNumber)
        {
            if (string.IsNullOrEmpty(pimsCode))
            {
                return false;
            }

            if (curCase.Assays.Count() == 0)
            {
                return false;
            }

            int duplicNum = 0;
            foreach (var assay in curCase.Assays)
            {
                if (!string.IsNullOrEmpty(assay.Description.PIMSTag) && assay.Description.PIMSTag.ToUpperInvariant().Equals(pimsCode.ToUpperInvariant()))
                {
                    duplicNum++;
                }
            }
            return (duplicNum > compareNumber);
        }

        /// <summary>
        /// Returns null, not an empty list, for a null library, a library with no assays or an
        /// empty code. Otherwise it returns a list that may be empty, so callers must handle both
        /// results.
        /// </summary>
        public static List<IValvariaAssayDescription> GetLibraryAssaysByPimsCode(IValvariaAssayLibrary assayLib, string pimsCode)
        {
            if (assayLib == null || assayLib.AssayCount == 0 || string.IsNullOrEmpty(pimsCode))
            {
                return null;
            }

            var assaylist = new List<IValvariaAssayDescription>();
            foreach (var assayName in assayLib.AssayNames)
            {
                var assayDes = assayLib.AssayDescription(assayName);

                if (assayDes != null && !string.IsNullOrEmpty(assayDes.PIMSTag) && assayDes.PIMSTag.ToUpperInvariant().Equals(pimsCode.ToUpperInvariant()))
                {
                    assaylist.Add(assayDes);
                    
                }
            }

            return assaylist;
        }

        /// <summary>
        /// Each PIMS code gets the formatted resource line, then its assay names indented by seven
        /// spaces, each on its own line, then a blank line. An empty dictionary gives string.Empty.
        /// </summary>
        public static string GetFilterAssaysMessage(Dictionary<string, List<string>> filterAssays)
        {
            if (filterAssays.Count > 0)
            {
                var messageStr = string.Empty;
                foreach (var refPIMSCode in filterAssays.Keys)
                {
                    messageStr += string.Format(VALVARIABasicScreensResource.Msg_FilterAssaysWithDuplicatePIMSCode, refPIMSCode) + "\n";
                    foreach (var assayName in filterAssays[refPIMSCode])
                    {
                        messageStr += "       " + assayName + "\n";
                    }
                    messageStr += "\n";
                }
                return messageStr;
            }

            return string.Empty;
        }
        /// <summary>
        /// Convert viscosity to viscosity index.
        /// </summary>
        public static double GetVisIndexFromVis(double vis)
        {
            var visIndex = double.NaN;
            if (!double.IsNaN(vis))
            {
                // Applies ln(ln(vis + 0.8)). Example: vis 10 → ln(10.8) = 2.3795 → ln = 0.8669.
                // The result is finite only for vis > 0.2. At 0.2 it is negative infinity, and
                // below 0.2 it is NaN.
                visIndex = Math.Log(Math.Log(vis + 0.8));
            }

            return visIndex;
        }

        /// <summary>
        /// Convert viscosity index to viscosity.
        /// </summary>
        public static double GetVisFromVisIndex(double visIndex)
        {
            var vis = double.NaN;
            if (!double.IsNaN(visIndex))
            {
                // Inverse of GetVisIndexFromVis. Example: exp(exp(0.8669)) − 0.8 = exp(2.3795) −
                // 0.8 ≈ 10.8 − 0.8 = 10, so the round trip returns the input.
                vis = Math.Exp(Math.Exp(visIndex)) - 0.8;
            }

            return vis;
        }

        #region Temporary Method
        /// <summary>
        /// Builds a grid for inspection. Column 0 holds property descriptions and each cut gets its
        /// own column. The first row holds cut names, and each later row shows "State(value)" per
        /// cut, or "null." when there is no value. Column numbers come from IndexOf on a fresh list
        /// for every cell, so the cost grows with the square of the cut count.
        /// </summary>
        public static DataTable ViewPropertyValueState(IValvariaPropertiesForCutsTable table)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add();
            foreach (IValvariaCutDescription c in table.Cuts.Cuts)
            {
                dt.Columns.Add();
            }
            DataRow dr = dt.NewRow();
            foreach (var c in table.Cuts.Cuts)
            {
                var colNo = table.Cuts.Cuts.ToList().IndexOf(c) + 1;
                dr[colNo] = c.Name;
            }
            dt.Rows.Add(dr);
            foreach (var ins in table.Properties.PropertyInstances)
            {
                var dr1 = dt.NewRow();
                dr1[0] = ins.Description;
                foreach (var c in table.Cuts.Cuts)
                {
                    var colNo = table.Cuts.Cuts.ToList().IndexOf(c) + 1;
                    var cpv = table[c, ins];
                    var value = string.Empty;
                    if (cpv == null)
                        value = "null.";
                    else
                        value = cpv.State.ToString() + "(" + cpv.ValueInCurrentUnits.ToString("F1") + ")";

                    dr1[colNo] = value;
                    colNo++;
                }
                dt.Rows.Add(dr1);
            }
            return dt;
        }
        #endregion Temporary Method

        /// <summary>
        /// When lt parses as a number, with the current culture because no provider is given, the
        /// result is whether it is within VALVARIAPreDefineValue.TOL of dlt. Otherwise lt must
        /// exactly equal elt, which is ordinal and case-sensitive, so "IBP" matches only an
        /// identical elt. lt must be non-null, or the Equals call throws.
        /// </summary>
        public static bool EqualsCutTemp(string lt, double dlt, string elt)
        {
            var flag = false;
            double doublevalue;
            if (double.TryParse(lt, out doublevalue))
            {
                if (Math.Abs(dlt - doublevalue) < VALVARIAPreDefineValue.TOL)
                {
                    flag = true;
                }
            }
            else
            {
                if (lt.Equals(elt))
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Convert the empty/NaN property value to zero.
        /// </summary>
        public static double ConvertEmptyOrNAN(double dv)
        {
            // Both the FEMPTY sentinel, matched by exact equality, and NaN become 0, so after
            // conversion an empty value cannot be told apart from a real zero.
            if (dv == VALVARIAPreDefineValue.FEMPTY || double.IsNaN(dv))
            {
                dv = 0;
            }
            return dv;
        }

        /// <summary>
        /// Get property value.
        /// </summary>
        public static double GetPropertyValue(IValvariaPropertyValue v, IValvariaPropertyInstance ins)
        {
            // Gives NaN for a null value or any VType other than Value. A dimensionless instance
            // gives the SI value, and any other gives the value converted to the instance's
            // current unit.
            var value = double.NaN;
            if (v != null)
            {
                switch (v.VType)
                {
                    case ValvariaValueType.Value:
                        if (ins.UnitDimension == null)
                        {
                            value = v.ValueSI;
                        }
                        else
                        {
                            value = v.GetValueInUnits(ins.UnitValue);
                        }
                        break;
                    default:
                        break;
                }
            }

            return value;
        }
        #region Temporary Method

        #region Private Helper Methods

        public static string getCompNameByDisplayName(IUnityContainer container, string compDisplayName)
        {
            // A new VALVARIAComponentMap is built from the container on every call.
            var map = new VALVARIAComponentMap(container);
            return map.GetValvariaComponentNameByDisplayName(compDisplayName);
        }

        public static IValvariaComponent GetValvariaComponent(IUnityContainer container, string compNameOrDispName)
        {
            if (container == null)
            {
                return null;
            }

            // An exact component name is tried first and a display name second. The result is null
            // for a null container or when neither lookup gives a name.
            var componentList = container.Resolve<IValvariaComponentList>();
            //if compNameOrDispName is actually a name, then just use it.
            var name = string.Empty;
            if (componentList.ComponentNames.Contains(compNameOrDispName))
            {
                name = compNameOrDispName;
            }
            else//else compare all names with DisplayName
            {
                name = getCompNameByDisplayName(container, compNameOrDispName);
            }

            return string.IsNullOrEmpty(name)
                    ? null
                    : componentList.FindComponent(name);
        }

        public static IValvariaProperty GetValvariaProperty(IUnityContainer container, string propertyName)
        {
            if (container == null)
                return null;
            var propertyList = container.Resolve<IValvariaPropertyList>();
            // Returns null for a null container or a null resolved list, and otherwise whatever
            // Find returns for the name.
            return propertyList == null ? null : propertyList.Find(propertyName);
        }

        /// <summary>
        /// Shows the warning only in StandAlone run mode. Any other mode returns
        /// MessageBoxResult.None without prompting, so callers must treat None as "not asked".
        /// </summary>
        public static MessageBoxResult WarnUserOnAssayDeleted(IUnityContainer container, List<IValvariaAssay> selectedAssays)
        {
            var configurationOption = container.Resolve<IValvariaOptions>();
            if (configurationOption.RunMode != VALVARIARunMode.StandAlone)
            {
                return MessageBoxResult.None;
            }

            // Names are joined with line breaks and no trailing break, then formatted into the
            // warning resource text, which is shown with OK and Cancel.
            var deletedAssayNames = selectedAssays.Select(x => x.Name).ToList();
            StringBuilder sbuilder = new StringBuilder();
            deletedAssayNames.ToList().ForEach(x =>
            {
                sbuilder.Append(x);
                //Ignore \n at the end of string
                if (x != deletedAssayNames.Last())
                {
                    sbuilder.AppendLine();
                }
            });

            return VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                string.Format(VALVARIABasicScreensResource.TextDeleteAssaysWarning, sbuilder.ToString()),
                VALVARIAMessageBoxWindowButton.OKCancel, 
                VALVARIAMessageBoxWindowImage.Warning);
        }

        public static Window GetMainWindow(IUnityContainer container)
        {
            var app = container.Resolve<IShellApplication>();
            // Gives null when the shell's active window is not a WPF Window.
            return app.ActiveWindow as Window;
        }

        public static string GetBasisFromDisplayText(string displaytext)
        {
            // Compares exactly against the localized resource texts and returns "mass", "volume"
            // or "mole", or null for any other text. It is the inverse of
            // GetBasisDisplayTextByBasis.
            if (string.Equals(displaytext, VALVARIABasicScreensResource.TextMassBasis))
            {
                return "mass";
            }
            else if (string.Equals(displaytext, VALVARIABasicScreensResource.TextVolumeBasis))
            {
                return "volume";
            }
            else if (string.Equals(displaytext, VALVARIABasicScreensResource.TextMoleBasis))
            {
                return "mole";
            }
            else
            {
                return null;
            }
        }

        public static string GetBasisDisplayTextByBasis(string basis)
        {
            // Only the lowercase keys "mass", "volume" and "mole" map to display text, and
            // anything else, including other casings, gives null.
            if (string.Equals(basis, "mass"))
            {
                return VALVARIABasicScreensResource.TextMassBasis;
            }
            else if (string.Equals(basis, "volume"))
            {
                return VALVARIABasicScreensResource.TextVolumeBasis;
            }
            else if (string.Equals(basis, "mole"))
            {
                return VALVARIABasicScreensResource.TextMoleBasis;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #endregion
        #endregion Finally
    }
}
