/*
 * Static helpers for the recut screens of the PIMS host wrapper. The largest writes the current
 * case's PIMS property list to an XML file, together with the assays, cuts and cut-property map of
 * each PIMS table. The others answer small lookups against an IValvariaCutCrudes object, such as
 * whether a cut is a loss stream, whether a cut-property pair is checked, or which code belongs to
 * a crude name. They also parse boiling points, size grid columns and set recut flags. The class
 * has no fields, so its methods share no state and can be called in any order.
 */
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class PimsRecutHelper
    {
        /// <summary>
        /// Builds the whole document in memory before touching disk. The layout is Root &gt;
        /// PropList &gt; Prop, then one Branch per PIMS table holding Assays &gt; Assay, Cuts &gt;
        /// Cut and maps &gt; Cut &gt; Prop. The case comes from the IValvariaDocument registered in
        /// the container and is used without a null check, so a current case must exist when this
        /// runs.
        /// </summary>
        public static void OutPutInfoToXml(IUnityContainer UnityContainer,string xmlPath)
        {
            IValvariaCase valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            XmlDocument xmlDocument = new XmlDocument();

            XmlElement rootNode = xmlDocument.CreateElement("Root");
            xmlDocument.AppendChild(rootNode);

            XmlElement propInfoListNode = xmlDocument.CreateElement("PropList");
            rootNode.AppendChild(propInfoListNode);

            // Every property gets a Prop element with its Code. The five descriptive attributes
            // are added only when the property is linked to an assay-manager instance that has a
            // Property, so unlinked properties carry Code alone.
            foreach (IValvariaCutCrudesPropertyInfo propInfo in valvariaCase.PIMSTables.PropInfoList)
            {
                XmlElement node = xmlDocument.CreateElement("Prop");
                propInfoListNode.AppendChild(node);
                XmlAttribute attrib = xmlDocument.CreateAttribute("Code");
                attrib.Value = propInfo.PIMSPropertyCode;
                node.Attributes.Append(attrib);
                if (propInfo.AssayManagerPropInstance != null && propInfo.AssayManagerPropInstance.Property != null)
                {
                    VALVARIAPropertyInstanceInformation instanceInformation = VALVARIAUtility.GetPropertyInstanceInformation(propInfo.AssayManagerPropInstance);
                    attrib = xmlDocument.CreateAttribute("PropName");
                    attrib.Value = instanceInformation.PropertyName;
                    node.Attributes.Append(attrib);
                    attrib = xmlDocument.CreateAttribute("PropUnit");
                    attrib.Value = instanceInformation.PropertyUnit;
                    node.Attributes.Append(attrib);
                    attrib = xmlDocument.CreateAttribute("PropMethod");
                    attrib.Value = instanceInformation.Method;
                    node.Attributes.Append(attrib);
                    attrib = xmlDocument.CreateAttribute("ParaValue");
                    attrib.Value = instanceInformation.ParameterValue;
                    node.Attributes.Append(attrib);
                    attrib = xmlDocument.CreateAttribute("ParaUnit");
                    attrib.Value = instanceInformation.ParameterUnit;
                    node.Attributes.Append(attrib);
                }
            }
            // There is one Branch element per PIMS table assay, named after the table, and its
            // three child sections are all filled from that table's CutCrudes.
            foreach (IValvariaPIMSTableAssays tableInstance in valvariaCase.PIMSTables.PIMSTableAssays)
            {
                XmlElement node = xmlDocument.CreateElement("Branch");
                rootNode.AppendChild(node);
                XmlAttribute attrib = xmlDocument.CreateAttribute("Name");
                attrib.Value = tableInstance.PIMSTableAssayName;
                node.Attributes.Append(attrib);

                XmlElement assaysNode = xmlDocument.CreateElement("Assays");
                node.AppendChild(assaysNode);
                foreach (IValvariaCutCrudesSetUp assayInfo in tableInstance.CutCrudes.SetupList)
                {
                    XmlElement assayNode = xmlDocument.CreateElement("Assay");
                    assaysNode.AppendChild(assayNode);
                    XmlAttribute assayNameAttr = xmlDocument.CreateAttribute("Name");
                    assayNameAttr.Value = assayInfo.PIMSCrudeName;
                    assayNode.Attributes.Append(assayNameAttr);
                    XmlAttribute assayCodeAttr = xmlDocument.CreateAttribute("Code");
                    assayCodeAttr.Value = assayInfo.PIMSCrudeCode;
                    assayNode.Attributes.Append(assayCodeAttr);
                }
                // A newly constructed NumberFormatInfo carries invariant settings, so IBP and FBP
                // are written with '.' as the decimal separator whatever the current culture;
                // 350.5 is written as "350.5" even where the culture uses a comma.
                System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo();
                XmlElement cutsNode = xmlDocument.CreateElement("Cuts");
                node.AppendChild(cutsNode);
                foreach (IValvariaCutCrudesCutInfo cutInfo in tableInstance.CutCrudes.CutInfoList)
                {
                    XmlElement cutNode = xmlDocument.CreateElement("Cut");
                    cutsNode.AppendChild(cutNode);
                    XmlAttribute cutAttrib = xmlDocument.CreateAttribute("Name");
                    cutAttrib.Value = cutInfo.PIMSCutCode;
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("Unit");
                    cutAttrib.Value = cutInfo.TemperatureUnit;
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("IsPure");
                    // The three flags are written with bool.ToString, giving "True" or "False".
                    cutAttrib.Value = cutInfo.IsPureComponent.ToString();
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("IsLoss");
                    cutAttrib.Value = cutInfo.IsLossStream.ToString();
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("IsNonDis");
                    cutAttrib.Value = cutInfo.IsNonDistillationCut.ToString();
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("IBP");
                    cutAttrib.Value = Convert.ToString(cutInfo.NewIBP, numberFormat);
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("FBP");
                    cutAttrib.Value = Convert.ToString(cutInfo.NewFBP, numberFormat);
                    cutNode.Attributes.Append(cutAttrib);
                    cutAttrib = xmlDocument.CreateAttribute("Des");
                    cutAttrib.Value = cutInfo.PIMSCutDescription;
                    cutNode.Attributes.Append(cutAttrib);
                }
                // The maps section is always written but stays empty when the table has no
                // property-cut dictionary. Each outer key becomes a Cut element and each inner key
                // a Prop under it.
                XmlElement mapsNode = xmlDocument.CreateElement("maps");
                node.AppendChild(mapsNode);
                var dic = tableInstance.CutCrudes.PropertyCutTableInfoDic;
                if (dic != null)
                {
                    foreach (var item in dic)
                    {
                        XmlElement cutNode = xmlDocument.CreateElement("Cut");
                        mapsNode.AppendChild(cutNode);
                        XmlAttribute cutAttrib = xmlDocument.CreateAttribute("Name");
                        cutAttrib.Value = item.Key;
                        cutNode.Attributes.Append(cutAttrib);
                        foreach (var prop in item.Value)
                        {
                            XmlElement propNode = xmlDocument.CreateElement("Prop");
                            cutNode.AppendChild(propNode);
                            XmlAttribute paraAttrib = xmlDocument.CreateAttribute("Name");
                            paraAttrib.Value = prop.Key;
                            propNode.Attributes.Append(paraAttrib);
                            // The value is stored as the Prop element's text, so the Name
                            // attribute keeps the key.
                            propNode.InnerText = prop.Value.ToString();
                        }
                    }
                }
            }
            // The file is written only when a path is given and its directory already exists;
            // otherwise the built document is dropped without an error. A root-only path makes
            // GetDirectoryName return null, which Directory.Exists treats as false.
            if (!string.IsNullOrEmpty(xmlPath) && Directory.Exists(System.IO.Path.GetDirectoryName(xmlPath)))
            {
                if (File.Exists(xmlPath))
                    File.Delete(xmlPath);
                xmlDocument.Save(xmlPath);
            }
        }

        /// <summary>
        /// Reports whether any record other than the one at recordIndex holds the given tag in
        /// column nTagColIndex. Null cells count as an empty string, so an empty tag matches them,
        /// and the comparison is ordinal and case-sensitive. Example: with tags A, B, A and
        /// recordIndex 0, tag "A" matches record 2 and returns true, and tag "C" returns false.
        /// </summary>
        public static bool IsTagRepeated(VALVARIADataCollection rawData, string tag, int recordIndex, int nTagColIndex)
        {
            Dictionary<int, string> dicTags = new Dictionary<int, string>();

            foreach (VALVARIADataRecord item in rawData.DataRecords)
            {
                // The record being edited is left out so that it never matches its own tag.
                if (rawData.DataRecords.IndexOf(item) != recordIndex)
                {
                    string strTag = item[nTagColIndex] != null ? item[nTagColIndex].ToString() : string.Empty;

                    dicTags.Add(rawData.DataRecords.IndexOf(item), strTag);
                }
            }

            if (dicTags.Where(x => String.Equals(x.Value, tag)).Count() != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns a grid cell value into a boiling point. The exact string "PC" maps to
        /// VALVARIAPreDefineValue.PC, other strings go through ParseDoubleByGalvara, and a boxed
        /// double is returned unchanged. Anything else, including null or a boxed int, yields
        /// double.NaN, because the double test matches only an actual double.
        /// </summary>
        public static double ParseBoilingPoint(object objectBoilingPoint)
        {
            double dPIMSBoilingPoint = double.NaN;

            if (objectBoilingPoint is string)
            {
                string sTemp = objectBoilingPoint as string;
                if (sTemp == "PC")
                {
                    return VALVARIAPreDefineValue.PC;
                }
                dPIMSBoilingPoint = sTemp.ParseDoubleByGalvara();
            }
            else if (objectBoilingPoint is double)
            {
                dPIMSBoilingPoint = (double)objectBoilingPoint;
            }

            return dPIMSBoilingPoint;
        }

        /// <summary>
        /// Reads the IsChecked flag from the two-level PropertyCutTableInfoDic, keyed first by cut
        /// tag and then by property tag. A null object, a null dictionary or a key missing at
        /// either level gives false.
        /// </summary>
        public static bool GetCutPropertyIsChecked(string cutTag, string propertyTag, IValvariaCutCrudes cutCrudeObject)
        {
            bool isChecked = false;
            if (cutCrudeObject != null && cutCrudeObject.PropertyCutTableInfoDic != null)
            {
                if (cutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutTag))
                {
                    Dictionary<string, IValvariaPropertyCutTableInfo> dicProperties = cutCrudeObject.PropertyCutTableInfoDic[cutTag];
                    if (dicProperties.ContainsKey(propertyTag))
                    {
                        isChecked = dicProperties[propertyTag].IsChecked;
                    }
                }
            }
            return isChecked;
        }

        /// <summary>
        /// Returns the crude code of the first setup entry whose PIMSCrudeName equals sAssayName
        /// exactly. The result is an empty string when the object, its list or a match is missing,
        /// so callers cannot tell a missing entry from one whose code is empty.
        /// </summary>
        public static string FindAssayTagByAssayName(string sAssayName, IValvariaCutCrudes cutCrudeObject)
        {
            string sAssayTag = string.Empty;
            if (cutCrudeObject != null && cutCrudeObject.SetupList != null)
            {
                IValvariaCutCrudesSetUp setInfo = cutCrudeObject.SetupList.Find(x => x.PIMSCrudeName == sAssayName);
                if (setInfo != null)
                {
                    sAssayTag = setInfo.PIMSCrudeCode;
                }
            }
            return sAssayTag;
        }

        public static System.Windows.Media.ImageSource SetImageSource(bool bInputStatus)
        {
            if (!bInputStatus)
                return ImageResources.FormInputInComplete;

            return ImageResources.FormInputComplete;
        }

        /// <summary>
        /// Maps the crude names that the setup list marks as updated or added onto assays of the
        /// case, keeping their order. It returns null rather than an empty list when the object or
        /// its list is null, when there are no such names, or when the case is null, so callers
        /// must test for null.
        /// </summary>
        public static List<IValvariaAssay> GetUpdateAndAddAssays(IValvariaCutCrudes cutCrudeObject, IValvariaCase valvariaCase)
        {
            if (cutCrudeObject == null || cutCrudeObject.SetupList == null)
                return null;

            List<string> updatedAssayNames = cutCrudeObject.SetupList.GetUpdateAndAddCrudeNames();
            if (updatedAssayNames == null || updatedAssayNames.Count == 0)
                return null;

            if (valvariaCase == null)
                return null;

            List<IValvariaAssay> assays = new List<IValvariaAssay>();
            updatedAssayNames.ToList().ForEach(
                assayName =>
                {
                    // The lookup result is added without a check, so the list holds exactly one
                    // entry per name.
                    IValvariaAssay assay = valvariaCase.FindAssay(assayName);
                    assays.Add(assay);
                });

            return assays;
        }

        /// <summary>
        /// Sizes each column from its header text at 8 units per character plus 20, treating an
        /// empty header as 10 characters. Example: "Cut" gives 3 * 8 + 20 = 44 and "" gives 100.
        /// Columns with a null header keep their current width.
        /// </summary>
        public static void SetColumnWidthForMaxwellGrid(List<BindingDataColumn> columns)
        {
            foreach (BindingDataColumn column in columns)
            {
                if (column.Header != null)
                {
                    int nLength;
                    if (column.Header.Length == 0)
                    {
                        nLength = 10;
                    }
                    else
                    {
                        nLength = column.Header.Length;
                    }
                    column.Width = nLength * 8 + 20;
                }
            }
            // The first column is then fixed at 50 whatever its header, so the list must hold at
            // least one column.
            columns[0].Width = 50;
        }
        /// <summary>
        /// Returns IsLossStream of the first cut whose PIMSCutCode equals cutTag. It returns false
        /// when the object, its CutInfoList or a matching cut is missing.
        /// </summary>
        public static bool IsLossCut(string cutTag, IValvariaCutCrudes cutCrudeObject)
        {
            bool bIsLossCut = false;
            if (cutCrudeObject != null && cutCrudeObject.CutInfoList != null)
            {
                var node = cutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
                if (node != null)
                {
                    bIsLossCut = node.IsLossStream;
                }
            }

            return bIsLossCut;
        }

        /// <summary>
        /// Both recut kinds are flagged together, and SetRecutNeededAsFalse clears the same pair.
        /// </summary>
        public static void SetRecutNeededAsTrue(VALVARIAPimsCutCrudesSetupInfo r)
        {
            r.IsSharpseperationRecutNeeded = true;
            r.IsDistillationRecutNeeded = true;
        }

        public static void SetRecutNeededAsFalse(VALVARIAPimsCutCrudesSetupInfo r)
        {
            r.IsSharpseperationRecutNeeded = false;
            r.IsDistillationRecutNeeded = false;
        }
    }
}
