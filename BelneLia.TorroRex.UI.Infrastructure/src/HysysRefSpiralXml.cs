/*
 * Imports refinery assays from XML, given either as a path to a ".xml" file or as the XML text
 * itself, into the current case. CreateAssaysFromSpiralXml hands each RefineryAssay node to
 * CreateAssayWithXml. That method creates a uniquely named assay, fills its "Input" table and its
 * component data from the PlantDataGroup nodes, and adds the bulk properties. It then writes the
 * deferred special and water values, characterizes the assay and adds it to the case tree. Two
 * instance collections are cleared for each assay, filled while groups and bulk properties are
 * parsed and read afterwards, so these steps must run in that order on one instance at a time.
 * Every step returns newline-prefixed error text, which is concatenated for the caller; the ids of
 * the new assays are published in one event at the end.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Converts assay XML through services resolved from the Unity container and reports results
    /// through the event aggregator. An instance keeps per-import state in its list and dictionary
    /// fields, so one instance should run one import at a time.
    /// </summary>
    public class HysysRefSpiralXml
    {
        /// <summary>
        /// Only stores the two services. Nothing is checked here, so a null container fails at the
        /// first Resolve call made by an import.
        /// </summary>
        public HysysRefSpiralXml(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
        }
        /// <summary>
        /// Every import resolves the document, options, unit table, property filter and view models
        /// from this container at the moment of use, so replacing it affects later calls.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Ids of the assays created since the last CreateAssaysFromSpiralXml started. That method
        /// clears the list on entry and publishes it once, when it is not empty; CreateAssayWithXml
        /// appends each assay it finishes.
        /// </summary>
        private List<Guid> lstNewAssays = new List<Guid>();
        /// <summary>
        /// BulkProperty nodes whose names are in RefSpiralMapValvariaHelper.BulkPropExecptions.
        /// CreateBulkPropertyInstances collects them and CreateBulkExceptionProperties writes them
        /// into the component data; the list is cleared at the start of each assay.
        /// </summary>
        private List<System.Xml.XmlNode> lstBulkPureComNodes = new List<XmlNode>();
        /// <summary>
        /// Pure-component property nodes whose mapped name IsSpecialProperty accepts, keyed by that
        /// mapped name. CreatePureComponentTable fills the dictionary and AddSpecialPropertyValues
        /// writes it into the Input table's whole-crude cut after the bulk properties; it is
        /// cleared at the start of each assay.
        /// </summary>
        private Dictionary<string, XmlNode> specialNaphthaPropertyNodes = new Dictionary<string, XmlNode>();
        /// <summary>
        /// Returns the concatenated error text of all assays, or an empty string when nothing was
        /// reported. Exceptions thrown for a single assay are only logged, while a document that
        /// cannot be loaded throws out of this method before any assay is touched.
        /// </summary>
        public string CreateAssaysFromSpiralXml(string xmlData)
        {
            VALVARIADownloadLog logger = new VALVARIADownloadLog();
            // The log goes to "dataimport.log" in HYSYSUtility.LogFileFolder; each import opens it
            // through a new logger.
            logger.OpenFile(HYSYSUtility.LogFileFolder + "\\dataimport.log");
            // Cleared so that the event at the end names only the assays created by this call.
            lstNewAssays.Clear();

            string strError = string.Empty;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // The choice is made by suffix after lower-casing, so "Data.XML" is loaded as a file
            // path and any other text is parsed as XML markup. A load or parse failure throws
            // here, outside the per-assay try block.
            if (xmlData.ToLowerInvariant().EndsWith(".xml"))
            {
                doc.Load(xmlData);
            }
            else
            {
                doc.LoadXml(xmlData);
            }
            // The path is relative to the document node, so the root element must be
            // RefineryAssays for any assay to be found.
            var nodesAssay = doc.SelectNodes("RefineryAssays/RefineryAssay");

            if (nodesAssay != null)
            {
                logger.AddLine("Begin to import from spiral xml.");
                // The current override cursor is saved and a wait cursor is shown. Each assay's
                // exceptions are caught inside the loop, so the saved cursor is put back after the
                // last assay.
                var toBefore = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                foreach (XmlNode xmlAssay in nodesAssay)
                {
                    try
                    {
                        // The assay name is resolved here only for the log: the
                        // RefineryAssayName/Value child is used first, then the Name attribute.
                        // CreateAssayWithXml repeats the same lookup to name the assay.
                        string strAssayname = string.Empty;
                        var node = xmlAssay.SelectSingleNode("RefineryAssayName/Value");
                        if (node != null)
                        {
                            strAssayname = node.InnerText;
                        }
                        else if (xmlAssay.Attributes["Name"] != null)
                        {
                            strAssayname = xmlAssay.Attributes["Name"].Value;
                        }
                        logger.AddLine("Parse assay " + strAssayname);
                        // Each assay is built and fully registered by CreateAssayWithXml before
                        // the next node is read; a non-empty result holds that assay's error
                        // lines.
                        var s = CreateAssayWithXml(xmlAssay);
                        if (!String.IsNullOrEmpty(s))
                        {
                            logger.AddLine(strError);
                            // Each non-empty result is appended after a newline, so the returned
                            // text begins with a newline whenever anything was reported.
                            strError += '\n';
                            strError += s;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception ends only the current assay; its message goes to the log
                        // and not into the returned text, and the loop goes on with the next node.
                        logger.AddLine("Error happened " + e.Message);
                    }
                }
                System.Windows.Input.Mouse.OverrideCursor = toBefore;
            }
            else
            {
                // This branch records a format error in the log and in the returned text, and no
                // assay is created.
                logger.AddLine("Error xml format");
                strError += '\n';
                strError += "Error xml format";
            }
            // The NewAdded event is sent only when at least one assay was created; it carries all
            // their ids together, and it uses Guid.Empty as the case id when there is no current
            // case.
            if (lstNewAssays.Count > 0)
            {
                var curCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.NewAdded, lstNewAssays, curCase == null ? Guid.Empty : curCase.uuid);
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
            }
            // This line is written on every path that reaches here, even when error text is being
            // returned.
            logger.AddLine("Import successful.");
            return strError;
        }
        /// <summary>
        /// Builds one assay from a RefineryAssay node and returns its error lines; a null node
        /// returns an empty string and does nothing. The order of steps matters: groups, then bulk
        /// properties, then special values, then water, then characterization. Each later step
        /// reads the cuts or the shared collections that the earlier steps left behind.
        /// </summary>
        public string CreateAssayWithXml(XmlNode xmlAssay)
        {
            string strError = string.Empty;
            if (xmlAssay != null)
            {
                IValvariaAssay assay = null;
                var doc = UnityContainer.Resolve<IValvariaDocument>();
                var curCase = doc.GetCurrentCase();
                // The resource text is the fallback name, used when the node has neither a
                // RefineryAssayName/Value child nor a Name attribute.
                string s = VALVARIABasicScreensResource.Assay;
                var node = xmlAssay.SelectSingleNode("RefineryAssayName/Value");
                if (node != null)
                {
                    s = node.InnerText;
                }
                else if (xmlAssay.Attributes["Name"] != null)
                {
                    s = xmlAssay.Attributes["Name"].Value;
                }
                // Tries the plain name first, then "name - 2", "name - 3" and so on, until
                // CreateAssay returns an assay. For example, if it returns null for "Crude" and
                // for "Crude - 2", the assay is named "Crude - 3". The loop has no upper bound and
                // ends only when an assay is returned.
                for (int i = 1; ; i++)
                {
                    if (i == 1)
                    {
                        assay = VALVARIACreateAssayService.CreateAssay(curCase, s);
                    }
                    else
                    {
                        assay = VALVARIACreateAssayService.CreateAssay(curCase, s + " - " + i.ToString());
                    }
                    if (assay != null)
                    {
                        break;
                    }
                }

                // Reuses the raw-data table named "Input" if the assay already has one, otherwise
                // creates it. Input-group, bulk and special values go into this table, while
                // pure-component and water values go into assay.ComponentData.
                IValvariaPropertiesForCutsTable table = null;
                if (!assay.namedRawDataCuts.ContainsKey("Input"))
                {
                    table = assay.CreateRawDataTable("Input");
                }
                else
                {
                    table = assay.namedRawDataCuts["Input"];
                }

                // Both collections are per-assay state and must be emptied before the groups are
                // parsed, or nodes from the previous assay would be written into this one.
                lstBulkPureComNodes.Clear();
                specialNaphthaPropertyNodes.Clear();
                var nodeGroups = xmlAssay.SelectNodes("PlantDataGroups/PlantDataGroup");
                if (nodeGroups != null)
                {
                    // The index counts groups from 1 and appears only in the "ignored child"
                    // message.
                    int index = 0;
                    foreach (XmlNode xmlGroup in nodeGroups)
                    {
                        index++;
                        var strGroupName = string.Empty;
                        var nodeGroupName = xmlGroup.SelectSingleNode("PlantDataGroupName/Value");
                        if (nodeGroupName != null)
                        {
                            strGroupName = nodeGroupName.InnerText;
                        }
                        else if (xmlGroup.Attributes["Name"] != null)
                        {
                            strGroupName = xmlGroup.Attributes["Name"].Value;
                        }
                        // Groups are routed by exact name. Group2Table entries 0 and 2 both feed
                        // the component data, so the second such group reuses the first cut that
                        // the first one used or created. Entry 1 feeds the Input table, and any
                        // other name is only reported.
                        if (strGroupName == RefSpiralMapValvariaHelper.Group2Table[0] ||
                            strGroupName == RefSpiralMapValvariaHelper.Group2Table[2])
                        {
                            strError += CreatePureComponentTable(assay.ComponentData, xmlGroup, strGroupName);
                        }
                        else if (strGroupName == RefSpiralMapValvariaHelper.Group2Table[1])
                        {
                            strError += CreateInputTable(table, xmlGroup, strGroupName);
                        }
                        else
                        {
                            strError += '\n';
                            strError += string.Format("Ingored child {0} in PlantDataGroups", index);
                        }
                    }
                }

                // Bulk properties are read from BulkProperties/BulkProperty directly under the
                // assay node, not from a group. This runs after the groups, so the whole-crude cut
                // it adds comes after any cuts that CreateInputTable created.
                strError += CreateBulkPropertyInstances(xmlAssay, table);
                // Special values are written only after the bulk step, so the whole-crude cut
                // found by bounds here can already hold bulk values for the same cut.
                AddSpecialPropertyValues(specialNaphthaPropertyNodes, table);

                // Runs after all groups are parsed because lstBulkPureComNodes is filled by
                // CreateBulkPropertyInstances above.
                CreateBulkExceptionProperties(lstBulkPureComNodes, assay.ComponentData);

                // A SourceType child sets the assay's source text; without it, the resource text
                // for conversion from Refsys is used.
                var nodeType = xmlAssay.SelectSingleNode("SourceType");
                if (nodeType != null)
                {
                    assay.Description.FromSource = nodeType.InnerText;
                }
                else
                {
                    assay.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_ConvertedFromRefsys;
                }

                // Only in RefSys run mode: fluid-package data built from the assay is published,
                // and the handler may write a package name back into fpArgs.FpName, which is read
                // after Publish returns. That name wins; otherwise the case's DefaultRefsysFP is
                // used if set. No package is attached when the case has none.
                if (UnityContainer.Resolve<IValvariaOptions>().RunMode == VALVARIARunMode.RefSys)
                {
                    var data = VALVARIAComponentmapUtility.GetFpInfosForHysysFromAssay(assay, UnityContainer, EventAggregator);
                    RefsysCreateNewFPEventArgs fpArgs = new RefsysCreateNewFPEventArgs { FpName = null, FpXmlData = data };
                    EventAggregator.GetEvent<RefsysCreateNewFPEvent>().Publish(fpArgs);
                    if (curCase.FluidPackages != null && curCase.FluidPackages.Count > 0)
                    {
                        if (!String.IsNullOrEmpty(fpArgs.FpName))
                        {
                            assay.RefsysFluidPkg = curCase.FindFluidPackage(fpArgs.FpName);
                        }
                        else if (!String.IsNullOrEmpty(curCase.DefaultRefsysFP))
                        {
                            assay.RefsysFluidPkg = curCase.FindFluidPackage(curCase.DefaultRefsysFP);
                        }

                    }
                }
                // A view model resolved by name is bound to the assay and attached under the first
                // child of the current case model. The add-node event updates that tree node, and
                // the navigator event then selects the new node by its DataId.
                var vm = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
                vm.Name = assay.Name;
                vm.SetDataObject(assay);
                var caseModel = doc.GetCurrentCaseModel();
                caseModel.Children[0].Children.Add(vm);
                vm.Parent = caseModel.Children[0];
                EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
                {
                    Updatenode = caseModel.Children[0],
                    SubModels = new List<IValvariaViewModel>() { vm }
                });
                VALVARIANavigatorToEventArgs newArgs = new VALVARIANavigatorToEventArgs();
                newArgs.Path.Add(vm.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(newArgs);

                // The id is recorded for the NewAdded event that CreateAssaysFromSpiralXml
                // publishes after all assays.
                lstNewAssays.Add(assay.uuid);

                // Characterize and the property-table calculation run last, once every input
                // value, cut and fluid package is in place; OverWriteType is set just before them.
                assay.OverWriteType = 1;
                assay.Characterize();

                HYSYSUtility.CalculatePropertyTable(UnityContainer, assay);
            }

            return strError;
        }
        /// <summary>
        /// Writes the deferred exception bulk properties into the given table, which is
        /// assay.ComponentData when called from CreateAssayWithXml. Only names containing "WATER"
        /// (in any case) are handled, and every other name adds a "Not supported BulkProp" line. A
        /// null list or table returns an empty string.
        /// </summary>
        public string CreateBulkExceptionProperties(List<XmlNode> bulkPropNodes, IValvariaPropertiesForCutsTable table)
        {
            string strError = string.Empty;
            if (bulkPropNodes != null && table != null)
            {
                var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                // The target cut is the first cut with IBP–FBP bounds, or a new whole-crude cut
                // when none exists, so repeated water entries share one cut.
                var wholeCrudeCut = GetWholeCrudeCut(table, unitTable);

                foreach (var node in bulkPropNodes)
                {
                    var nameNode = node.SelectSingleNode("Name/Value");
                    var methodNode = node.SelectSingleNode("BlendingMethod/Value");
                    var valueNode = node.SelectSingleNode("Value/Value");
                    var unitNode = node.SelectSingleNode("Value/Unit");
                    var basisNode = node.SelectSingleNode("NumericType/Value");
                    var bName = string.Empty;
                    if (nameNode != null)
                    {
                        bName = nameNode.InnerText;
                    }
                    else if (node.Attributes["Name"] != null)
                    {
                        bName = node.Attributes["Name"].Value;
                    }
                    // The match is by substring after upper-casing, so for example "Water content"
                    // and "Free water" both count as water.
                    if (!string.IsNullOrEmpty(bName) && bName.ToUpperInvariant().Contains("WATER"))
                    {
                        // "WATER" is passed as the discrete parameter, so an existing composition
                        // instance is reused only when its discrete parameter equals "WATER". The
                        // parameter is then set, which also labels a newly created instance.
                        var massProp = CreateSpiralPropInstance(table, "MassComposition", "WATER");
                        var molProp = CreateSpiralPropInstance(table, "MoleComposition", "WATER");
                        var volProp = CreateSpiralPropInstance(table, "VolumeComposition", "WATER");
                        massProp.Parameter.StringValue = "WATER";
                        molProp.Parameter.StringValue = "WATER";
                        volProp.Parameter.StringValue = "WATER";
                        // All three composition values are created at the cut. Assigning null
                        // through the table indexer then clears the mole value, and later one of
                        // mass or volume, so only the value holding the number remains.
                        var volVal = table.CreateAt(wholeCrudeCut, volProp);
                        var molVal = table.CreateAt(wholeCrudeCut, molProp);
                        var massVal = table.CreateAt(wholeCrudeCut, massProp);
                        table[wholeCrudeCut, molProp] = null;
                        double dValue = 0;
                        // When the text does not parse, no value is written and neither mass nor
                        // volume is cleared, so both remain created and empty.
                        if (double.TryParse(valueNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dValue))
                        {
                            // The "%" unit comes from the mass property's dimension and is used
                            // for the volume value too.
                            var defUnit = unitTable.FindDimension(massProp.Property.UnitDimensionName).FindValue("%");
                            // The test is case-sensitive: a unit such as "vol%" stores the number
                            // as volume composition, while "Vol%", "wt%" or an empty unit store it
                            // as mass composition.
                            if (!string.IsNullOrEmpty(unitNode.InnerText) && unitNode.InnerText.StartsWith("vol"))
                            {
                                volVal.SetValueInUnits(dValue, defUnit);
                                table[wholeCrudeCut, massProp] = null;
                            }
                            else
                            {
                                massVal.SetValueInUnits(dValue, defUnit);
                                table[wholeCrudeCut, volProp] = null;
                            }

                        }
                    }
                    else
                    {
                        strError += '\n';
                        strError += string.Format("Not supported BulkProp \"{0}\" ", bName);
                    }
                }
            }

            return strError;
        }
        /// <summary>
        /// Writes each stored special node into the table's whole-crude cut. The key is mapped with
        /// MapPropertyKey2ValvariaPropName, and keys without a mapping are skipped silently, as are
        /// nodes without a parseable InputValue/Value. An existing value at the cut is overwritten
        /// rather than duplicated.
        /// </summary>
        private void AddSpecialPropertyValues(Dictionary<string, XmlNode> specialNaphthaPropertyNodes, IValvariaPropertiesForCutsTable table)
        {
            // From CreateAssayWithXml the parameter is the field dictionary itself, so with no
            // special nodes for this assay the whole-crude cut is not looked up or created.
            if (specialNaphthaPropertyNodes == null || specialNaphthaPropertyNodes.Count == 0 || table == null)
            {
                return;
            }

            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            var wholeCrudeCut = GetWholeCrudeCut(table, unitTable);

            foreach (var strFieldName in specialNaphthaPropertyNodes.Keys)
            {
                string strPropName = RefSpiralMapValvariaHelper.MapPropertyKey2ValvariaPropName(strFieldName);
                if (!string.IsNullOrEmpty(strPropName))
                {
                    var node = specialNaphthaPropertyNodes[strFieldName];
                    double dValue = 0;
                    var inputNode = node.SelectSingleNode("InputValue/Value");
                    if (inputNode != null)
                    {
                        if (double.TryParse(inputNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dValue))
                        {
                            // No parameter or method is passed, so an existing instance with a
                            // defined parameter does not match and a plain instance is created
                            // instead.
                            var propInstance = CreateSpiralPropInstance(table, strPropName);
                            var propValue = table[wholeCrudeCut, propInstance];
                            if (propValue == null)
                            {
                                propValue = table.CreateAt(wholeCrudeCut, propInstance);
                            }

                            // The number is taken to be in the dimension's default unit; when
                            // GetDefaultUnitValue has no entry for the dimension, the number is
                            // stored as the SI value.
                            var unitValue = GetDefaultUnitValue(propInstance.Property.UnitDimensionName);
                            if (unitValue == null)
                            {
                                propValue.ValueSI = dValue;
                            }
                            else
                            {
                                propValue.SetValueInUnits(dValue, unitValue);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds a cut whose bounds match IBP and FBP within TOL in degrees C, or creates one;
        /// the created cut's bounds are set in degrees C.
        /// </summary>
        private static IValvariaCutDescription GetWholeCrudeCut(IValvariaPropertiesForCutsTable table, IValvariaUnitTable unitTable)
        {
            IValvariaUnitValue unitController = unitTable.FindDimension("Temperature").FindValue("C");
            // Cuts are checked in table order and the first match wins.
            // CreateBulkPropertyInstances adds a whole-crude cut on each call, so when several
            // cuts have IBP–FBP bounds, the earliest one is returned.
            foreach (var cut in table.Cuts.Cuts)
            {
                // Compared in C, the unit the whole-crude cuts are created in.
                if (Math.Abs(cut.LowerTemperature.GetValueInUnits(unitController) - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
                {
                    continue;
                }
                if (Math.Abs(cut.UpperTemperature.GetValueInUnits(unitController) - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
                {
                    continue;
                }
                return cut;
            }
            // A cut is created only when no bounds pair matches within TOL, so calling this twice
            // on the same table returns the cut created by the first call.
            var retVal = table.Cuts.CreateCut();
            retVal.Name = VALVARIABasicScreensResource.TextCutNameWholeCrude;
            retVal.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, unitController);
            retVal.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, unitController);
            return retVal;
        }

        /// <summary>
        /// Adds one whole-crude cut to the Input table and writes each mapped bulk property into
        /// it. Names listed as exceptions are deferred to lstBulkPureComNodes. When no density or
        /// sulfur value was stored, the assay-level BulkAPI and SulfurWeight values act as
        /// fallbacks. A null node or table returns an empty string without adding a cut.
        /// </summary>
        public string CreateBulkPropertyInstances(XmlNode xmlAssay, IValvariaPropertiesForCutsTable InputTable)
        {
            string strError = string.Empty;
            if (xmlAssay != null && InputTable != null)
            {
                var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                // Unlike GetWholeCrudeCut, this always adds a new cut, even when a cut with the
                // same IBP–FBP bounds already exists.
                var wholeCrudeCut = InputTable.Cuts.CreateCut();
                wholeCrudeCut.Name = VALVARIABasicScreensResource.TextCutNameWholeCrude;
                var celsiusUnitController = unitTable.FindDimension("Temperature").FindValue("C");
                wholeCrudeCut.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, celsiusUnitController);
                wholeCrudeCut.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, celsiusUnitController);

                // An "Exists" flag is set only after a number was parsed and stored. A
                // "NeedOverWrite" flag is set as soon as a value slot was created at the
                // whole-crude cut, even if parsing then failed. The fallbacks after the loop read
                // both kinds.
                bool bStdLiquidDensityExists = false;
                bool bNeedOverWriteStdLiquidDensity = false;
                bool bSulfurByWtExists = false;
                bool bNeedOverWriteSulfurByWt = false;

                var nodeProps = xmlAssay.SelectNodes("BulkProperties/BulkProperty");
                if (nodeProps != null)
                {
                    int index = 0;
                    foreach (XmlNode xmlProp in nodeProps)
                    {
                        // The index counts BulkProperty nodes from 1 and appears only in the
                        // "Ignored BulkProperty child" message.
                        index++;
                        var nodeName = xmlProp.SelectSingleNode("Name/Value");
                        var nodeMethod = xmlProp.SelectSingleNode("BlendingMethod/Value");
                        var nodeValue = xmlProp.SelectSingleNode("Value/Value");
                        var nodeUnit = xmlProp.SelectSingleNode("Value/Unit");
                        var nodeType = xmlProp.SelectSingleNode("NumericType/Value");
                        var strPropName = string.Empty;
                        if (nodeName != null)
                        {
                            strPropName = nodeName.InnerText;
                        }
                        else if (xmlProp.Attributes["Name"] != null)
                        {
                            strPropName = xmlProp.Attributes["Name"].Value;
                        }
                        else
                        {
                            // A node with neither a Name/Value child nor a Name attribute is
                            // reported, and its empty name makes the checks below skip it.
                            strError += '\n';
                            strError += string.Format("Ignored BulkProperty child {0}", index);
                        }
                        if (!string.IsNullOrEmpty(strPropName))
                        {
                            // Exception names are not written here; CreateBulkExceptionProperties
                            // handles them after the groups, bulk and special values are done.
                            if (RefSpiralMapValvariaHelper.BulkPropExecptions.Contains(strPropName))
                            {
                                lstBulkPureComNodes.Add(xmlProp);
                                continue;
                            }
                            double dTempValue = double.NaN;
                            // The temperature is read from the last two characters of the source
                            // name, before mapping. For example, a name ending in "40" gives 40.0
                            // C; any name ending in "20", including one ending in "120", gives
                            // 20.0; a name without such an ending keeps NaN.
                            if (strPropName.EndsWith("20"))
                            {
                                dTempValue = 20.0;
                            }
                            else if (strPropName.EndsWith("30"))
                            {
                                dTempValue = 30.0;
                            }
                            else if (strPropName.EndsWith("40"))
                            {
                                dTempValue = 40.0;
                            }

                            // Mapping to an internal property name happens after the suffix test;
                            // names with no mapping are reported as ignored.
                            strPropName = RefSpiralMapValvariaHelper.MapBulkPropertyName2Valvaria(strPropName);
                            if (!string.IsNullOrEmpty(strPropName))
                            {
                                // Properties that the filter excludes for the Sulfur display
                                // source are dropped without any error text.
                                if (UnityContainer.Resolve<IValvariaPropertyFilter>().ExcludePropertyFromSource(strPropName, VALVARIAPropertyDisplaySource.Sulfur))
                                {
                                    continue;
                                }

                                // A later StdLiquidDensity is skipped only once an earlier one was
                                // parsed and stored. If the first one failed to parse, the next
                                // one is still processed and overwrites that slot.
                                if (strPropName == "StdLiquidDensity" && bStdLiquidDensityExists == true)
                                {
                                    continue;
                                }

                                // The mapped blending method is used both to pick an existing
                                // instance in CreateSpiralPropInstance and as the method for Index
                                // and Distillation properties.
                                var mapMethod = RefSpiralMapValvariaHelper.MapBulkBlendingMethod2Valvaria(nodeMethod.InnerText);
                                IValvariaPropertyInstance newProp = null;
                                if (double.IsNaN(dTempValue))
                                {
                                    newProp = CreateSpiralPropInstance(InputTable, strPropName, null, mapMethod);
                                }
                                else
                                {
                                    // The temperature is passed as unit "C" with its text, so an
                                    // existing instance is reused only when its real parameter
                                    // equals that temperature within TOL, for example 40 C.
                                    newProp = CreateSpiralPropInstance(InputTable, strPropName, null, mapMethod, "C", dTempValue.ToString());
                                }

                                IValvariaUnitValue unitController = null;
                                if (newProp != null)
                                {
                                    // For Index and Distillation properties the method is set only
                                    // when the property lists it among its estimation methods, so
                                    // an unknown method leaves the instance unchanged.
                                    if ((String.Equals(newProp.Property.GroupName, "Index"))
                                        || (String.Equals(newProp.Property.GroupName, "Distillation")))
                                    {
                                        if (newProp.Property.EstimationMethods.Contains(mapMethod))
                                        {
                                            newProp.Method = mapMethod;
                                        }

                                    }
                                    // For kinematic viscosity the parsed suffix also becomes the
                                    // instance's parameter, in degrees C.
                                    if (String.Equals(newProp.Property.Name, "KinematicViscosity")
                                        && !double.IsNaN(dTempValue))
                                    {
                                        var tempUnitController = unitTable.FindDimension("Temperature").FindValue("C");
                                        newProp.Parameter.SetValueInUnits(dTempValue, tempUnitController);
                                    }

                                    // The density unit is chosen from the source name, upper-cased
                                    // and trimmed: "CRUDE API" gives API and "CRUDE SG" gives
                                    // SG_60/60. Any other name leaves the unit null.
                                    if (strPropName == "StdLiquidDensity")
                                    {
                                        if (String.Equals(nodeName.InnerText.ToUpperInvariant().Trim(), "CRUDE API"))
                                        {
                                            unitController = unitTable.FindDimension("Standard Density").FindValue("API");
                                        }
                                        else if (String.Equals(nodeName.InnerText.ToUpperInvariant().Trim(), "CRUDE SG"))
                                        {
                                            unitController = unitTable.FindDimension("Standard Density").FindValue("SG_60/60");
                                        }
                                    }

                                    else if (!String.IsNullOrEmpty(newProp.Property.UnitDimensionName)
                                        && nodeUnit != null)
                                    {
                                        var strMappedUnit = RefSpiralMapValvariaHelper.GetMappedVALVARIAUnit(nodeUnit.InnerText);
                                        unitController = unitTable.FindDimension(newProp.Property.UnitDimensionName).FindValue(strMappedUnit);
                                    }

                                    // The value slot is created before the number is parsed, so an
                                    // unparseable number still leaves an empty slot, which the
                                    // fallbacks below then fill in place.
                                    var addedVal = InputTable.CreateAt(wholeCrudeCut, newProp);

                                    // The SulfurByWt flags feed the SulfurWeight fallback below.
                                    if (strPropName == "SulfurByWt")
                                    {
                                        bNeedOverWriteSulfurByWt = true;
                                    }
                                    else if (strPropName == "StdLiquidDensity")
                                    {
                                        bNeedOverWriteStdLiquidDensity = true;
                                    }

                                    double dDouble = double.NaN;
                                    // Numbers are parsed with the invariant culture and thousands
                                    // separators allowed, so "1,234.5" gives 1234.5 whatever the
                                    // machine's culture.
                                    if (double.TryParse(nodeValue.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dDouble))
                                    {
                                        addedVal.SetValueInUnits(dDouble, unitController);
                                        // The Exists flags are set only here, after a successful
                                        // parse, which is what stops the fallbacks below.
                                        if (strPropName == "SulfurByWt")
                                        {
                                            bSulfurByWtExists = true;
                                        }
                                        else if (strPropName == "StdLiquidDensity")
                                        {
                                            bStdLiquidDensityExists = true;
                                        }
                                    }
                                }
                                else
                                {
                                    strError += '\n';
                                    strError += string.Format("Can't create BulkProperty instance \"{0}\"", strPropName);
                                }
                            }
                            else
                            {
                                strError += '\n';
                                strError += string.Format("Ignored BulkProperty child \"{0}\"", strPropName);
                            }
                        }
                    }
                }

                // When no StdLiquidDensity value was stored, BulkAPI/Value is used as an API
                // gravity. An empty slot left by a failed parse is reused through the indexer;
                // otherwise a new slot is created at the whole-crude cut.
                if (!bStdLiquidDensityExists)
                {
                    var nodeAPI = xmlAssay.SelectSingleNode("BulkAPI/Value");
                    if (nodeAPI != null)
                    {
                        IValvariaPropertyValue api = null;
                        // Called without parameter or method, so the instance reused here is the
                        // first plain StdLiquidDensity instance, and one is created if none
                        // exists.
                        var propDensity = CreateSpiralPropInstance(InputTable, "StdLiquidDensity");
                        if (!bNeedOverWriteStdLiquidDensity)
                        {
                            if (propDensity != null)
                            {
                                api = InputTable.CreateAt(wholeCrudeCut, propDensity);
                            }
                        }
                        else
                        {
                            api = InputTable[wholeCrudeCut, propDensity];
                        }
                        var unitController = unitTable.FindDimension("Standard Density").FindValue("API");
                        double dDouble = double.NaN;
                        if (double.TryParse(nodeAPI.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dDouble))
                        {
                            api.SetValueInUnits(dDouble, unitController);
                        }
                    }
                }
                // Same fallback for sulfur: when no SulfurByWt value was stored,
                // SulfurWeight/Value is written in percent, either into the empty slot left by a
                // failed parse or into a new one.
                if (!bSulfurByWtExists)
                {
                    var nodeSulfur = xmlAssay.SelectSingleNode("SulfurWeight/Value");
                    if (nodeSulfur != null)
                    {
                        var propSulfur = CreateSpiralPropInstance(InputTable, "SulfurByWt");
                        IValvariaPropertyValue sulfur = null;
                        if (!bNeedOverWriteSulfurByWt)
                        {
                            sulfur = InputTable.CreateAt(wholeCrudeCut, propSulfur);
                        }
                        else
                        {
                            sulfur = InputTable[wholeCrudeCut, propSulfur];
                        }
                        var unitController = unitTable.FindDimension("Percent").FindValue("%");
                        double dDouble = double.NaN;
                        if (double.TryParse(nodeSulfur.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dDouble))
                        {
                            sulfur.SetValueInUnits(dDouble, unitController);
                        }
                    }
                }
            }

            return strError;
        }
        /// <summary>
        /// Turns each named Cut of an input PlantDataGroup into a new cut in the table. Initial and
        /// final cut points set the cut's bounds in C, clamped to IBP and FBP. Every other child of
        /// the cut's Properties element becomes a value, using the group-level Property definitions
        /// for the mapping and the qualifier. Nothing happens when the table or the group node is
        /// null.
        /// </summary>
        public string CreateInputTable(IValvariaPropertiesForCutsTable table, XmlNode tableNodes, string strGroupName)
        {
            string strError = string.Empty;
            if (table != null && tableNodes != null)
            {
                var nodeProps = tableNodes.SelectNodes("Properties/Property");
                GetPropertyKeyAndNameMaps(nodeProps);
                var nodeCuts = tableNodes.SelectNodes("Cuts/Cut");
                if (nodeCuts != null && nodeProps != null)
                {
                    // The cut index counts from 1 and appears only in error text.
                    int nCutIndex = 0;
                    var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                    foreach (XmlNode xmlCut in nodeCuts)
                    {
                        nCutIndex++;
                        var strCutName = string.Empty;
                        var nodeCutname = xmlCut.SelectSingleNode("CutName/Value");
                        if (nodeCutname != null)
                        {
                            strCutName = nodeCutname.InnerText;
                        }
                        else if (xmlCut.Attributes["Name"] != null)
                        {
                            strCutName = xmlCut.Attributes["Name"].Value;
                        }
                        // Cuts without a CutName/Value child or Name attribute are reported and no
                        // cut is created for them.
                        if (!string.IsNullOrEmpty(strCutName))
                        {
                            var cut = table.Cuts.CreateCut();
                            cut.Name = strCutName;
                            // Cut-point numbers are taken to be in degrees C.
                            var unit_C = unitTable.FindDimension("Temperature").FindValue("C");
                            var nodeProperties = xmlCut.SelectSingleNode("Properties");
                            if (nodeProperties != null)
                            {
                                // Both cut-point nodes are looked up by name among the cut's
                                // Properties children before any of them is processed as a
                                // property.
                                var initialCutPointNode = FindNodeWithName("Initial cut point", nodeProperties.ChildNodes);
                                var finalCutPointNode = FindNodeWithName("Final cut point", nodeProperties.ChildNodes);
                                if (initialCutPointNode != null)
                                {
                                    var node = initialCutPointNode.SelectSingleNode("InputValue/Value");
                                    if (node != null)
                                    {
                                        var cutPoint = 0.0;
                                        if (double.TryParse(node.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cutPoint))
                                        {
                                            // Clamping keeps the bound inside the range: an
                                            // initial point at or below IBP, such as IBP minus 5,
                                            // is stored as IBP exactly; a higher value is stored
                                            // as given.
                                            if (cutPoint <= VALVARIAPreDefineValue.IBP)
                                            {
                                                cut.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, unit_C);
                                            }
                                            else
                                            {
                                                cut.LowerTemperature.SetValueInUnits(cutPoint, unit_C);
                                            }
                                        }
                                        // The cut-point node is removed from the loaded XML
                                        // document so that the property loop below does not treat
                                        // it as a property. It is removed whenever it has an
                                        // InputValue/Value child, even when the text did not
                                        // parse.
                                        nodeProperties.RemoveChild(initialCutPointNode);
                                    }
                                }
                                if (finalCutPointNode != null)
                                {
                                    var node = finalCutPointNode.SelectSingleNode("InputValue/Value");
                                    if (node != null)
                                    {
                                        var cutPoint = 0.0;
                                        if (double.TryParse(node.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cutPoint))
                                        {
                                            // Clamping at the top mirrors the bottom: a final
                                            // point at or above FBP is stored as FBP, and a lower
                                            // value as given.
                                            if (cutPoint >= VALVARIAPreDefineValue.FBP)
                                            {
                                                cut.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, unit_C);
                                            }
                                            else
                                            {
                                                cut.UpperTemperature.SetValueInUnits(cutPoint, unit_C);
                                            }
                                        }
                                        nodeProperties.RemoveChild(finalCutPointNode);
                                    }
                                }
                            }

                            int nPropIndex = 0;
                            // A cut without a Properties child keeps the created cut but gets
                            // no values.
                            if (nodeProperties == null)
                            {
                                continue;
                            }
                            foreach (XmlNode xmlProp in nodeProperties.ChildNodes)
                            {
                                nPropIndex++;
                                var strPropName = string.Empty;
                                var propNameNode = xmlProp.SelectSingleNode("PropertyName/Value");
                                // The Name attribute is read first here, then PropertyName/Value,
                                // which is the reverse of the order used for assay, group and cut
                                // names.
                                if (xmlProp.Attributes["Name"] != null)
                                {
                                    strPropName = xmlProp.Attributes["Name"].Value;
                                }
                                else if (propNameNode != null)
                                {
                                    strPropName = propNameNode.InnerText;
                                }
                                var inputNode = xmlProp.SelectSingleNode("InputValue/Value");
                                if (!string.IsNullOrEmpty(strPropName))
                                {
                                    var xmlPropInstances = FindAllCutInputsForProp(nodeCuts, strPropName);
                                    // With MapOptions.Component the name leads to the group-level
                                    // Property definition of the same name, and that definition's
                                    // PropertyKey is mapped to an internal property name.
                                    var valvariaPropName = FindSupportedValvariaPropName(strPropName, nodeProps, MapOptions.Component);
                                    if (!string.IsNullOrEmpty(valvariaPropName))
                                    {
                                        // Filtered properties are skipped without any error text.
                                        if (UnityContainer.Resolve<IValvariaPropertyFilter>().ExcludePropertyFromSource(valvariaPropName, VALVARIAPropertyDisplaySource.Sulfur))
                                        {
                                            continue;
                                        }

                                        var unitNode = xmlProp.SelectSingleNode("InputValue/Unit");

                                        // The qualifier value and unit come from the group-level
                                        // definition, not from the cut. For example, a definition
                                        // with qualifier "40" and unit "C" makes every cut share
                                        // the instance whose parameter is 40 C.
                                        var dfNode = FindNodeWithName(strPropName, nodeProps);
                                        string strUnit = null;
                                        string strQV = null;
                                        if (dfNode != null)
                                        {
                                            var unitTemp = dfNode.SelectSingleNode("PropertyQualifierValue/Unit");
                                            var nodeQualifierValue = dfNode.SelectSingleNode("PropertyQualifierValue/Value");
                                            if (unitTemp != null)
                                            {
                                                strUnit = unitTemp.InnerText;
                                            }
                                            if (nodeQualifierValue != null)
                                            {
                                                strQV = nodeQualifierValue.InnerText;
                                            }
                                        }
                                        var propInstance = CreateSpiralPropInstance(table, valvariaPropName, null, null, strUnit, strQV);
                                        if (propInstance != null)
                                        {
                                            // The parameter is set only when a unit text exists,
                                            // the property has a parameter dimension, the unit is
                                            // found in it and the qualifier parses as a number.
                                            if (!String.IsNullOrEmpty(strUnit) && !String.IsNullOrEmpty(propInstance.Property.ParameterUnitDimensionName))
                                            {
                                                var parameterUnit = unitTable.FindDimension(propInstance.Property.ParameterUnitDimensionName).FindValue(strUnit);
                                                if (parameterUnit != null)
                                                {
                                                    double t = 0.0;
                                                    if (double.TryParse(strQV, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out t))
                                                    {
                                                        propInstance.Parameter.SetValueInUnits(t, parameterUnit);
                                                    }
                                                }
                                            }
                                            // A value slot is created only when the cut's property
                                            // has an InputValue/Value child; the type is marked
                                            // Real only after the number parses.
                                            if (inputNode != null)
                                            {
                                                var addedVal = table.CreateAt(cut, propInstance);
                                                double dDouble = double.NaN;
                                                if (double.TryParse(inputNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dDouble))
                                                {
                                                    addedVal.VType = ValvariaValueType.Real;
                                                    // For StdLiquidDensity only the source name
                                                    // "specific gravity" (in any case, trimmed) stores a
                                                    // number, in SG_60/60. Other density names leave a
                                                    // Real slot with no value written.
                                                    if (String.Equals(propInstance.Property.Name, "StdLiquidDensity"))
                                                    {
                                                        if (String.Equals(strPropName.ToLowerInvariant().Trim(), "specific gravity"))
                                                        {
                                                            var sgUnit = unitTable.FindDimension(propInstance.Property.UnitDimensionName).FindValue("SG_60/60");
                                                            addedVal.SetValueInUnits(dDouble, sgUnit);
                                                        }
                                                    }
                                                    else if (!String.IsNullOrEmpty(propInstance.Property.UnitDimensionName))
                                                    {
                                                        var strMappedUnit = string.Empty;
                                                        IValvariaUnitValue unitController = null;
                                                        // With a Unit node, the mapped unit is looked up in
                                                        // the property's dimension; without one, the
                                                        // dimension's default unit is used. If either lookup
                                                        // gives null, the number is stored as SI.
                                                        if (unitNode != null)
                                                        {
                                                            strMappedUnit = RefSpiralMapValvariaHelper.GetMappedVALVARIAUnit(unitNode.InnerText);
                                                            unitController = unitTable.FindDimension(propInstance.Property.UnitDimensionName).FindValue(strMappedUnit);
                                                        }
                                                        else
                                                        {
                                                            unitController = GetDefaultUnitValue(propInstance.Property.UnitDimensionName);
                                                        }
                                                        if (unitController != null)
                                                        {
                                                            addedVal.SetValueInUnits(dDouble, unitController);
                                                        }
                                                        else
                                                        {
                                                            addedVal.ValueSI = dDouble;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Properties without a unit dimension store the
                                                        // number directly as the SI value.
                                                        addedVal.ValueSI = dDouble;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The message names the child by its 1-based position within
                                    // this cut.
                                    strError += '\n';
                                    strError += string.Format("Ignored property child {0} in cut \"{1}\" of PlantDataGroup \"{2}\"", nPropIndex, strCutName, strGroupName);
                                }
                            }
                        }
                        else
                        {
                            strError += '\n';
                            strError += string.Format("Ignored cut child {0} in PlantDataGroup \"{1}\"", nCutIndex, strGroupName);
                        }
                    }
                }
            }

            return strError;
        }
        /// <summary>
        /// Finds the first instance with the given property name, ignoring method and parameter. If
        /// there is none, it creates a user-defined property with the given maximum and minimum
        /// through HYSYSUtility, then an instance of it. A value is then created at the given cut
        /// and filled from strValue.
        /// </summary>
        private void CreateUserDefinedProperty(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cdCut, string strPropName, string strValue, double dMaxValue, double dMinValue)
        {
            IValvariaPropertyInstance pInstance = null;
            foreach (var item in table.Properties.PropertyInstances)
            {
                if (string.Equals(item.Property.Name, strPropName))
                {
                    pInstance = item;
                    break;
                }
            }
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();

            if (pInstance == null)
            {
                IValvariaProperty newProperty = HYSYSUtility.CreateUserDefinedDataProperty(UnityContainer, EventAggregator, strPropName, dMaxValue, dMinValue);
                if (newProperty != null)
                {
                    pInstance = table.Properties.CreatePropertyInstance(newProperty.Name);
                }
            }
            if (pInstance != null)
            {
                var addedVal = table.CreateAt(cdCut, pInstance);
                table[cdCut, pInstance] = null; //remove linked item in composition table
                // The unit is looked up by an empty name in the property's dimension.
                var unitController = unitTable.FindDimension(pInstance.Property.UnitDimensionName).FindValue(string.Empty);
                double dDouble = double.NaN;

                // Unlike the other parses in this class, this uses the current culture with
                // default styles, so under a comma-decimal culture "1,5" parses as 1.5. The value
                // is set only when the instance has a unit.
                if (double.TryParse(strValue, out dDouble) && pInstance.UnitValue != null)
                {
                    addedVal.SetValueInUnits(dDouble, unitController);
                }
            }
        }
        /// <summary>
        /// Collects, for one property name, the value from every cut of the group. Only the first
        /// matching child of each cut counts, and cuts without that property or with unparseable
        /// text add nothing. The list is sorted ascending, so inputs 3.2, 1.0 and 2.5 give [1.0,
        /// 2.5, 3.2].
        /// </summary>
        private List<double> FindAllCutInputsForProp(XmlNodeList cutNodes, string name)
        {
            var retVal = new List<double>();
            foreach (var item in cutNodes)
            {
                var nodeProperties = ((XmlNode)item).SelectSingleNode("Properties");
                if (nodeProperties == null)
                {
                    continue;
                }
                foreach (XmlNode xmlProp in nodeProperties.ChildNodes)
                {
                    string strPropName = string.Empty;
                    var propNameNode = xmlProp.SelectSingleNode("PropertyName/Value");
                    if (xmlProp.Attributes["Name"] != null)
                    {
                        strPropName = xmlProp.Attributes["Name"].Value;
                    }
                    else if (propNameNode != null)
                    {
                        strPropName = propNameNode.InnerText;
                    }
                    if (strPropName == name)
                    {
                        var value = double.NaN;
                        var inputNode = xmlProp.SelectSingleNode("InputValue/Value");
                        if (inputNode != null)
                        {
                            if (double.TryParse(inputNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                            {
                                retVal.Add(value);
                            }
                        }
                        // Leaves the cut after the first child with the name, even when its text
                        // did not parse.
                        break;
                    }
                }
            }
            retVal.Sort();

            return retVal;
        }
        /// <summary>
        /// Returns the first existing instance matching the name, method and parameter, or creates
        /// a new one; an empty name or a missing table gives null. An instance with a method
        /// matches only that exact method, so a null method never matches it. An undefined
        /// parameter matches anything, a discrete parameter must equal paraName, and a real
        /// parameter must parse from paraValue and match within TOL.
        /// </summary>
        private IValvariaPropertyInstance CreateSpiralPropInstance(IValvariaPropertiesForCutsTable table, string propName,
                                                string paraName = null,
                                                string method = null,
                                                string paraunit = null,
                                                string paraValue = null)
        {
            if (String.IsNullOrEmpty(propName) || table == null || table.Properties == null)
            {
                return null;
            }
            foreach (var prop in table.Properties.PropertyInstances)
            {
                if (!String.Equals(prop.Property.Name, propName))
                {
                    continue;
                }
                if (!String.IsNullOrEmpty(prop.Method) && !String.Equals(prop.Method, method))
                {
                    continue;
                }
                if (!String.IsNullOrEmpty(prop.Property.EstimationMethod)
                    && !String.IsNullOrEmpty(method)
                    && !String.Equals(prop.Property.EstimationMethod, method))
                {
                    continue;
                }
                if (prop.Parameter != null && (prop.Parameter.VType != ValvariaValueType.Undefined))
                {
                    if (prop.Parameter.VType == ValvariaValueType.Discrete && !String.Equals(prop.Parameter.StringValue, paraName))
                    {
                        continue;
                    }

                    // Example: an instance whose real parameter is 40 C matches a call with "C"
                    // and "40". A call without paraValue fails the parse, skips this instance and
                    // may end in a new instance.
                    if (prop.Parameter.VType == ValvariaValueType.Real)
                    {
                        double para = double.NaN;
                        if (!double.TryParse(paraValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out para))
                        {
                            continue;
                        }
                        // When the instance has a parameter unit, the caller's unit must be given
                        // and found in the parameter dimension, and the comparison is made in that
                        // unit; otherwise it is made against the SI value.
                        if (prop.ParameterUnitValue != null)
                        {
                            if (String.IsNullOrEmpty(paraunit))
                            {
                                continue;
                            }
                            var paraUnitvalue = UnityContainer.Resolve<IValvariaUnitTable>().FindDimension(prop.Property.ParameterUnitDimensionName).FindValue(paraunit);
                            if (paraUnitvalue == null)
                            {
                                continue;
                            }
                            if (Math.Abs(para - prop.Parameter.GetValueInUnits(paraUnitvalue)) > VALVARIAPreDefineValue.TOL)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (Math.Abs(para - prop.Parameter.ValueSI) > VALVARIAPreDefineValue.TOL)
                            {
                                continue;
                            }
                        }
                    }
                }
                return prop;
            }
            // Reached when no instance matched, so repeated calls with the same arguments reuse
            // this new instance.
            return table.Properties.CreatePropertyInstance(propName);
        }
        /// <summary>
        /// Returns the first node whose name equals the given one exactly and case-sensitively,
        /// reading the Name attribute before PropertyName/Value. A null list or no match gives
        /// null.
        /// </summary>
        public XmlNode FindNodeWithName(string name, XmlNodeList propNodes)
        {
            if (propNodes != null)
            {
                foreach (XmlNode xmlProp in propNodes)
                {
                    string strPropName = string.Empty;
                    var propNameNode = xmlProp.SelectSingleNode("PropertyName/Value");
                    if (xmlProp.Attributes["Name"] != null)
                    {
                        strPropName = xmlProp.Attributes["Name"].Value;
                    }
                    else if (propNameNode != null)
                    {
                        strPropName = propNameNode.InnerText;
                    }
                    if (strPropName == name)
                    {
                        return xmlProp;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Writes pure-component amounts from a component group into the table's first cut. Each
        /// Property with an InputValue/Value is mapped to a component name: special names are kept
        /// for AddSpecialPropertyValues, and other mapped names become mass percent compositions.
        /// Properties without InputValue/Value are skipped silently, and unmapped ones are
        /// reported.
        /// </summary>
        public string CreatePureComponentTable(IValvariaPropertiesForCutsTable table, XmlNode tableNodes, string strGroupName)
        {
            string strError = string.Empty;
            if (table != null && tableNodes != null)
            {
                var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();

                var nodeProps = tableNodes.SelectNodes("Properties/Property");
                GetPropertyKeyAndNameMaps(nodeProps);
                var nodeCuts = tableNodes.SelectNodes("Cuts/Cut");
                if (nodeCuts != null && nodeProps != null)
                {
                    IValvariaCutDescription cdWholeCrude = null;
                    // An empty table gets a new whole-crude cut with IBP–FBP bounds. Otherwise the
                    // first cut is used, whatever its bounds, unlike the bounds match in
                    // GetWholeCrudeCut.
                    if (table.Cuts.Cuts.Count() == 0)
                    {
                        cdWholeCrude = table.Cuts.CreateCut();
                        cdWholeCrude.Name = VALVARIABasicScreensResource.TextCutNameWholeCrude;
                        // Bounds are set in C, as for the other whole-crude cuts.
                        var celsiusUnitController = unitTable.FindDimension("Temperature").FindValue("C");
                        cdWholeCrude.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, celsiusUnitController);
                        cdWholeCrude.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, celsiusUnitController);
                    }
                    else
                    {
                        cdWholeCrude = table.Cuts.Cuts.First();
                    }

                    int nIndex = 0;
                    foreach (XmlNode xmlCut in nodeCuts)
                    {
                        nIndex++;

                        var nodeProperties = xmlCut.SelectNodes("Properties/Property");
                        if (nodeProperties != null)
                        {
                            int nPropIndex = 0;
                            foreach (XmlNode xmlProp in nodeProperties)
                            {
                                nPropIndex++;
                                string strPropName = string.Empty;
                                var inputNode = xmlProp.SelectSingleNode("InputValue/Value");
                                if (inputNode != null)
                                {
                                    var propNameNode = xmlProp.SelectSingleNode("PropertyName/Value");
                                    if (xmlProp.Attributes["Name"] != null)
                                    {
                                        strPropName = xmlProp.Attributes["Name"].Value;
                                    }
                                    else if (propNameNode != null)
                                    {
                                        strPropName = propNameNode.InnerText;
                                    }
                                    if (!string.IsNullOrEmpty(strPropName))
                                    {
                                        // With MapOptions.Parameter, the definition's qualifier
                                        // value is mapped to a component name first, then its key.
                                        var pureStr = FindSupportedValvariaPropName(strPropName, nodeProps, MapOptions.Parameter);
                                        if (RefSpiralMapValvariaHelper.IsSpecialProperty(pureStr))
                                        {
                                            // Keys are unique per assay; a later
                                            // pure-component property mapping to the same special
                                            // name replaces the earlier node.
                                            specialNaphthaPropertyNodes[pureStr] = xmlProp;
                                        }
                                        else if (!string.IsNullOrEmpty(pureStr))
                                        {
                                            // Mass, mole and volume composition instances are
                                            // found or created with the component name as their
                                            // discrete parameter, so each component gets its own
                                            // set of three.
                                            var massProp = CreateSpiralPropInstance(table, "MassComposition", pureStr);
                                            var molProp = CreateSpiralPropInstance(table, "MoleComposition", pureStr);
                                            var volProp = CreateSpiralPropInstance(table, "VolumeComposition", pureStr);
                                            massProp.Parameter.StringValue = pureStr;
                                            molProp.Parameter.StringValue = pureStr;
                                            volProp.Parameter.StringValue = pureStr;
                                            var massVal = table.CreateAt(cdWholeCrude, massProp);
                                            var molVal = table.CreateAt(cdWholeCrude, molProp);
                                            var volVal = table.CreateAt(cdWholeCrude, volProp);

                                            double dTDouble = 0.0;
                                            if (double.TryParse(inputNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dTDouble))
                                            {
                                                // The number is taken as a mass percentage.
                                                var dDefUnit = unitTable.FindDimension("Percent").FindValue("%");
                                                massVal.SetValueInUnits(dTDouble, dDefUnit);
                                            }
                                            else
                                            {
                                                // Unparseable text clears the mass value too, so no
                                                // value remains at the cut for this component.
                                                table[cdWholeCrude, massProp] = null;
                                            }
                                            // Mole and volume values are always cleared, leaving
                                            // mass composition as the only stored input.
                                            table[cdWholeCrude, molProp] = null;
                                            table[cdWholeCrude, volProp] = null;
                                        }
                                        else
                                        {
                                            strError += '\n';
                                            strError += string.Format("Not supported property child \"{0}\" in cut child {1} of PlantDataGroup \"{2}\"", strPropName, nPropIndex, strGroupName);
                                        }
                                    }
                                    else
                                    {
                                        strError += '\n';
                                        // The message names the property by its position and the
                                        // cut by nIndex, both counted from 1.
                                        strError += string.Format("Ignored property child {0} in cut child {1} of PlantDataGroup \"{2}\"", nPropIndex, nIndex, strGroupName);
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return strError;
        }
        /// <summary>
        /// Builds one text line per Property definition: key, qualifier value, unit, qualifier name
        /// and name, with spaces, tabs and parentheses between them. A newline separates the lines,
        /// and missing children leave their field blank. For example, key "K1", qualifier "40",
        /// unit "C" and name "Visc" give "K1   \t40   \t(C   \t)(   \t)(Visc)".
        /// </summary>
        private string GetPropertyKeyAndNameMaps(XmlNodeList nodes)
        {
            string s = string.Empty;
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        s += '\n';
                    }
                    var nodeKey = node.SelectSingleNode("PropertyKey/Value");
                    if (nodeKey != null)
                    {
                        s += nodeKey.InnerText;
                    }
                    s += "   \t";
                    var nodeQv = node.SelectSingleNode("PropertyQualifierValue/Value");
                    if (nodeQv != null)
                    {
                        s += nodeQv.InnerText;
                    }
                    s += "   \t(";
                    var nodeQvu = node.SelectSingleNode("PropertyQualifierValue/Unit");
                    if (nodeQvu != null)
                    {
                        s += nodeQvu.InnerText;
                    }
                    s += "   \t)(";
                    var nodeQn = node.SelectSingleNode("PropertyQualifierName/Value");
                    if (nodeQn != null)
                    {
                        s += nodeQn.InnerText;
                    }
                    s += "   \t)(";
                    var nodeName = node.SelectSingleNode("PropertyName/Value");
                    if (nodeName != null)
                    {
                        s += nodeName.InnerText;
                    }
                    s += ")";
                }
            }
            return s;
        }
        /// <summary>
        /// Finds the first definition whose name (Name attribute first, then PropertyName/Value)
        /// equals nameSpiral, and maps only that one. Parameter maps the qualifier value before the
        /// key to a component name; Component maps the key before the qualifier value to a property
        /// name. An empty name, a null list or no match gives null.
        /// </summary>
        public string FindSupportedValvariaPropName(string nameSpiral, XmlNodeList propNodes, MapOptions opt)
        {
            string aName = null;
            if (!string.IsNullOrEmpty(nameSpiral) && propNodes != null)
            {
                foreach (XmlNode xmlProp in propNodes)
                {
                    string strPropName = string.Empty;
                    var propNameNode = xmlProp.SelectSingleNode("PropertyName/Value");
                    if (xmlProp.Attributes["Name"] != null)
                    {
                        strPropName = xmlProp.Attributes["Name"].Value;
                    }
                    else if (propNameNode != null)
                    {
                        strPropName = propNameNode.InnerText;
                    }
                    if (strPropName == nameSpiral)
                    {
                        var nodeQualifierValue = xmlProp.SelectSingleNode("PropertyQualifierValue/Value");
                        var nodeKey = xmlProp.SelectSingleNode("PropertyKey/Value");
                        if (opt == MapOptions.Parameter)
                        {
                            if (nodeQualifierValue != null)
                            {
                                aName = RefSpiralMapValvariaHelper.MapQualifierKey2ValvariaPureCom(nodeQualifierValue.InnerText);
                            }
                            else if (nodeKey != null)
                            {
                                aName = RefSpiralMapValvariaHelper.MapQualifierKey2ValvariaPureCom(nodeKey.InnerText);
                            }
                            // When the Parameter mapping finds nothing and the key text is exactly
                            // "1526", the key text itself is returned as the name.
                            if (nodeKey != null && string.IsNullOrEmpty(aName) && string.Equals(nodeKey.InnerText, "1526"))
                            {
                                return nodeKey.InnerText;
                            }
                        }

                        if (opt == MapOptions.Component)
                        {
                            if (nodeKey != null)
                            {
                                aName = RefSpiralMapValvariaHelper.MapPropertyKey2ValvariaPropName(nodeKey.InnerText);
                            }
                            else if (nodeQualifierValue != null)
                            {
                                aName = RefSpiralMapValvariaHelper.MapPropertyKey2ValvariaPropName(nodeQualifierValue.InnerText);
                            }
                        }
                        break;
                    }
                }
            }
            return aName;
        }
        /// <summary>
        /// Maps a dimension name, matched exactly, to its default unit: Temperature to C, Percent
        /// to %, "Kinematic Visc." to cSt, and so on. Any other dimension gives null, which the
        /// callers take as a signal to store the number as SI.
        /// </summary>
        private IValvariaUnitValue GetDefaultUnitValue(string dimension)
        {
            IValvariaUnitValue unit = null;
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            switch (dimension)
            {
                case "Temperature":
                    return unitTable.FindDimension(dimension).FindValue("C");
                case "Percent":
                    return unitTable.FindDimension(dimension).FindValue("%");
                case "Kinematic Visc.":
                    return unitTable.FindDimension(dimension).FindValue("cSt");
                case "Standard Density":
                    return unitTable.FindDimension(dimension).FindValue("kg/m3");
                case "Small Length":
                    return unitTable.FindDimension(dimension).FindValue("m");
                case "Acidity":
                    return unitTable.FindDimension(dimension).FindValue("mg KOH/g");
                case "Pressure":
                    return unitTable.FindDimension(dimension).FindValue("kPa");
                // Dimensions not listed above, including a null name, give null.
                default:
                    return unit;
            }
        }
    }
}
